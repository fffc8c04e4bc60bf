/*
 * Lists sheet placement positions that mirror AnnotationPositionType, plus Custom, each with a
 * display Description.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;

namespace ViewFrames.Sheets
{
    public enum SheetPositionType
    {
        /// <summary>
        /// None is labelled &lt;None&gt; rather than None.
        /// </summary>
        [Description("<None>")]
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
        BottomRight,
        /// <summary>
        /// Custom is 10, so the values 0 to 9 line up with the members of AnnotationPositionType.
        /// </summary>
        [Description("Custom")]
        Custom
    }
}
