/*
 * How elements appear on a spool map: hidden, halftone or black; None is zero.
 */
using System.ComponentModel;

namespace ObroLix.Spools
{
    public enum SpoolMapVisibilityOptions
    {
        [Description("None")]
        None,
        [Description("Hide")]
        Hide,
        [Description("Halftone")]
        Halftone,
        [Description("Black")]
        Black
    }
}
