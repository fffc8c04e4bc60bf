/*
 * How an anchor connects; None is zero and, unlike the others, has no Description.
 */
using System.ComponentModel;

namespace HangerWorksPro.AnchorPlacement
{
    public enum AnchorConnectionType
    {
		None,
		[Description("Internally Threaded")]
		InternallyThreaded,
		[Description("Externally Threaded")]
		ExternallyThreaded,
		[Description("Shallow Embedment")]
		ShallowEmbedment
    }
}
