/*
 * Component codes, each tagged with a general component class in its Description.
 */
using System.ComponentModel;

namespace ObroLix.HELPERS.PCF
{
    /// <summary>
    /// Several codes share one Description: EL and EB are both Elbow, PB and BE both Bend, TE and
    /// TY both Tee, and RC, CPBW and CSBW all ReducerConc. Looking a value up by its Description
    /// therefore cannot return a single member.
    /// </summary>
    enum SKEYComponentType
    {
        [Description("None")]
        None = 0,
        [Description("Elbow")]
        EL = 1,
        [Description("Elbow")]
        EB = 2,
        [Description("ElbowReducing")]
        ER = 3,
        [Description("Bend")]
        PB = 4,
        [Description("Bend")]
        BE = 5,
        [Description("BendMitre")]
        MI = 6,
        [Description("Elbow-180return")]
        EU = 7,
        [Description("Bend-180return")]
        BU = 8,
        [Description("Tee")]
        TE = 9,
        [Description("Tee")]
        TY = 10,
        [Description("TeedBend")]
        BT = 11,
        [Description("ReducerConc")]
        RC = 12,
        [Description("ReducerConc")]
        CPBW = 13,
        [Description("ReducerConc")]
        CSBW = 14,
        [Description("ReducerEcc")]
        ESBW = 15,
    }
}
