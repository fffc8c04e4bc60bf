/*
 * Projects a point onto a plane by removing its displacement along the plane's normal, measured
 * from the plane origin.
 */
using Autodesk.Revit.DB;

namespace MelleVik.HELPERS.Extensions
{
    internal static class PlaneExtensions
    {
        public static XYZ OrthoProjectOnto(this Plane plane, XYZ point)
        {
            return point - plane.Normal.DotProduct(point - plane.Origin) * plane.Normal;
        }
    }
}
