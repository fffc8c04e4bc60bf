/*
 * Order of coordinate columns in a point report; None is zero.
 */
using System.ComponentModel;

namespace FieldPoints
{
    public enum PointReportColumnOrder
    {
        [Description("None")]
        None,
        [Description("YXZ")]
        YXZ,
        [Description("XYZ")]
        XYZ,
    }
}
