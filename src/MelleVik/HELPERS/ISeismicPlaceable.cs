/*
 * What seismic support placement reads from an object: location, direction, tier lines, elevation
 * offset, span, two diameters, and flags for longitudinal, transverse and single-hanger placement.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace MelleVik.HELPERS
{
    internal interface ISeismicPlaceable
    {
        XYZ Location { get; }
        List<Autodesk.Revit.DB.Line> TierList { get; }
        bool IsPlaceLongitudinalSeismicSupport { get; }
        bool IsPlaceTransverseSeismicSupport { get; }
        double SupportElevationOffset { get; }
        double SupportSpan { get; }
        XYZ Direction { get; }
        double SupportDiameter1 { get; }
        double SupportDiameter2 { get; }
        bool IsSingleHanger { get; }
    }
}
