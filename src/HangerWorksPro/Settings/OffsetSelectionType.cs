/*
 * Where hanger offsets are measured from; None shows as No Offsets and is zero.
 */
using System.ComponentModel;

namespace HangerWorksPro.Settings
{
    public enum OffsetSelectionType
    {
        [Description("No Offsets")]
        None,
        [Description("From Start/End of Run")]
        StartEndOfRun,
        [Description("From Joints")]
        Joints,
        [Description("Custom")]
        Custom
    }
}
