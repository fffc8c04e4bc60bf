/*
 * Annotation placement modes, element selection by group or name, and the edges of an overlap;
 * OverlapEdge alone carries no Description labels, so its names serve as text.
 */
using System.ComponentModel;

namespace ObroLix.HELPERS.Annotations
{
    public enum AnnotationPlacementType
    {
        [Description("None")]
        None = 0,
        [Description("Avoid Overlaps")]
        AvoidOverlaps = 1,
        [Description("Relative To Element")]
        RelativeToElement = 2,
    }

    public enum ElementSelectionType
    {
        [Description("None")]
        None = 0,
        [Description("By Group")]
        ByGroup = 1,
        [Description("By Name")]
        ByName = 2,
    }

    public enum OverlapEdge
    {
        None = 0,
        Top = 1,
        Left = 2,
        Right = 3,
        Bottom = 4,
        Encompass = 5,
    }
}
