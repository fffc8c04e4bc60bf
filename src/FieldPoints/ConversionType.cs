/*
 * Conversion choices: None as zero, then two named targets.
 */
using System.ComponentModel;

namespace FieldPoints
{
    public enum ConversionType
    {
        [Description("None")]
        None,
        [Description("BIMPro")]
        BIMPro,
        [Description("APL")]
        APL
    }
}
