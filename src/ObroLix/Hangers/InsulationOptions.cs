/*
 * Insulation choices: Insulated or NonInsulated, with None as zero.
 */
using System.ComponentModel;

namespace ObroLix.Hangers
{
    public enum InsulationOptions
    {
        [Description("None")]
        None,
        [Description("Insulated")]
        Insulated,
        [Description("Non-Insulated")]
        NonInsulated,
    }
}
