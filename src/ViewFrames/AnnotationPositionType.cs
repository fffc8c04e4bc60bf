/*
 * Lists the nine annotation positions of a three-by-three grid, plus None, each with a Description
 * label for display.
 */
using System.ComponentModel;

namespace ViewFrames
{
    public enum AnnotationPositionType
    {
        /// <summary>
        /// None is value 0, the default for an unset field.
        /// </summary>
        [Description("None")]
        None,
        [Description("Top Left")]
        TopLeft,
        [Description("Top")]
        Top,
        [Description("Top Right")]
        TopRight,
        [Description("Left")]
        Left,
        [Description("Center")]
        Center,
        [Description("Right")]
        Right,
        [Description("Bottom Left")]
        BottomLeft,
        [Description("Bottom")]
        Bottom,
        [Description("Bottom Right")]
        BottomRight
    }
}
