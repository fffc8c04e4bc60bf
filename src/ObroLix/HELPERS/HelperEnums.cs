/*
 * Element selection sources, internal fitting type codes, and which insulation or lining kind
 * applies to duct or pipe.
 */
using System.ComponentModel;

namespace ObroLix.HELPERS
{
    public enum ElementSelectionOptions
    {
        [Description("None")]
        None = 0,
        [Description("Elements in Selection")]
        ElementsInSelection = 1,
        [Description("Elements in View")]
        ElementsInView = 2,
        [Description("Elements in Model")]
        ElementsInModel = 3,
        [Description("Elements in Select All Like Search")]
        ElementsInSearch = 4,
    }

    /// <summary>
    /// FP_Undefined is -1, so default(FITTYPE) is FP_Elbow (0) rather than the undefined value;
    /// code must assign FP_Undefined explicitly.
    /// </summary>
    internal enum FITTYPE
    {
        FP_Undefined = -1,
        FP_Elbow = 0,
        FP_Tee = 1,
        FP_Cross = 2,
        FP_Coupling = 3,
        FP_Cap = 4,
        FP_OLetPerp = 5,
        FP_OLetAdjust = 6,
        FP_Wye = 7,
        FP_Valve = 8,
        FIT_Flange = 9,
    }

    internal enum InsulationOrLining
    {
        None = 0,
        DuctInsulation = 1,
        DuctLining = 2,
        PipeInsulation = 3,
    }
}
