/*
 * Extra file formats a point report can export: DXF, DWG or IFC; None is zero.
 */
using System.ComponentModel;

namespace FieldPoints
{
    public enum PointReportAdditionalExport
    {
        [Description("None")]
        None,
        [Description("DXF")]
        DXF,
        [Description("DWG")]
        DWG,
        [Description("IFC")]
        IFC,
    }
}
