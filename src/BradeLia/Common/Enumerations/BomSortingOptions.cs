/*
 * Names BOM sort orders; values start at 1, so a zero default matches no member.
 */
using System.ComponentModel;

namespace BradeLia.Common.Enumerations
{
    public enum BomSortingOptions
    {
        [Description("Alphabetically")]
		Alphabetically = 1,
        [Description("By Size")]
        BySize = 2,
        [Description("By Tag")]
        ByTag = 3,
    }

}
