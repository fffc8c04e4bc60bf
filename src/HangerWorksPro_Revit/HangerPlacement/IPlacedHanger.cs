/*
 * A placed Revit hanger element and its position as an XYZ.
 */
using Autodesk.Revit.DB;

namespace HangerWorksPro_Revit.HangerPlacement
{
    internal interface IPlacedHanger
    {
        Element Hanger { get; }
        XYZ HangerPosition { get; }
    }
}
