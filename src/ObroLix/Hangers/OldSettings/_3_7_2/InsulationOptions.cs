/*
 * Insulation choices in this namespace: None, Insulated, NonInsulated and Both, valued 0 through
 * 3.
 */
using System.ComponentModel;

namespace ObroLix.Hangers.OldSettings._3_7_2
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
