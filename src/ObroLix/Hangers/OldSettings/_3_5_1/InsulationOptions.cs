/*
 * Insulation choices, including Both as 3; None is zero and the default value.
 */
using System.ComponentModel;

namespace ObroLix.Hangers.OldSettings._3_5_1
{
    public enum InsulationOptions
    {
        [Description("None")]
        None,
        [Description("Insulated")]
        Insulated,
        [Description("Non-Insulated")]
        NonInsulated,
        [Description("Both")]
        Both
    }
}
