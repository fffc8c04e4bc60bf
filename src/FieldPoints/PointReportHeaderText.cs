/*
 * Header labels for point report coordinates: XYZ or ENH; None is zero.
 */
using System.ComponentModel;

namespace FieldPoints
{
    public enum PointReportHeaderText
    {
        [Description("None")]
        None,
        [Description("XYZ")]
        XYZ,
        [Description("ENH")]
        ENH,
    }
}
