/*
 * What measurements are taken from: nothing, grids, control points or inner walls, each labelled
 * by Description.
 */
using System.ComponentModel;

namespace Dimensions.Common.Enumerations
{
    public enum MeasurementReferenceOptions
    {
        [Description("None")]
        None = 0,
        [Description("Grids")]
        Grids = 1,
        [Description("Control Points")]
        ControlPoints = 2,
        [Description("Inner Walls")]
        InnerWalls = 3,
    }
}
