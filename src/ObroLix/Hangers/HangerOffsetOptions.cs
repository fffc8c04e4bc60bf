/*
 * Hanger offset choices: None as zero, then Run or Straight.
 */
using System.ComponentModel;

namespace ObroLix.Hangers
{
    public enum HangerOffsetOptions
    {
        [Description("None")]
        None,
        [Description("Run")]
        Run,
        [Description("Straight")]
        Straight
    }
}
