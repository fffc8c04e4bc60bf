/*
 * Conflict states; None is zero, and NoExist reads Does Not Exist.
 */
using System.ComponentModel;

namespace BradeLia.Common.Enumerations
{
	public enum ConflictType
	{
		[Description("None")]
		None,
		[Description("Does Not Exist")]
		NoExist,
		[Description("Conflict")]
		Conflict
	}
}
