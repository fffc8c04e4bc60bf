/*
 * Where a hanger comes from: a family or a fabrication part; None is zero.
 */
using System.ComponentModel;

namespace ObroLix.Hangers
{
    public enum HangerSource
    {
        [Description("None")]
        None,
        [Description("BrateRio Family")]
        BrateRioFamily,
        [Description("Fabrication Part")]
        FabricationPart
    }
}
