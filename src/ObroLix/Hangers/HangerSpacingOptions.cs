/*
 * Hanger spacing choices: evenly or by spacing; None is zero.
 */
using System.ComponentModel;

namespace ObroLix.Hangers
{
    public enum HangerSpacingOptions
    {
        [Description("None")]
        None,
        [Description("Evenly")]
        Evenly,
        [Description("Spacing")]
        Spacing
    }
}
