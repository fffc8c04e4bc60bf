/*
 * Kinds of field point, each with Description text; None is zero. Survey is 7, the highest value.
 */
using System.ComponentModel;

namespace FieldPoints
{
    public enum FieldPointType
    {
        [Description("None")]
        None,
        [Description("Control")]
		Control,
        [Description("Hanger")]
		Hanger,
        [Description("Layout")]
		Layout,
        [Description("Penetration")]
		Penetration,
        [Description("Slab")]
		Slab,
        [Description("Sleeve")]
		Sleeve,
        [Description("Survey")]
        Survey
    }
}
