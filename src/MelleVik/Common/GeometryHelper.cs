using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace MelleVik.Common
{
    /// <summary>
    /// Line creation and element solid measures.
    /// </summary>
    public static class GeometryHelper
    {
        /// <summary>
        /// A bound line from start to end. With returnNullIfTooShort, points closer than
        /// Tolerance.Length give null instead of the exception Revit throws for them.
        /// </summary>
        public static Line CreateLineBounded(XYZ start, XYZ end, bool returnNullIfTooShort = false)
        {
            if (returnNullIfTooShort && (start == null || end == null || start.DistanceTo(end) < Tolerance.Length))
            {
                return null;
            }
            return Line.CreateBound(start, end);
        }

        /// <summary>
        /// The total face area of the element's solids, in square feet.
        /// </summary>
        public static double GetSurfaceArea(Element element)
        {
            return GetSolids(element).Sum(s => s.Faces.Cast<Face>().Sum(f => f.Area));
        }

        /// <summary>
        /// The total volume of the element's solids, in cubic feet.
        /// </summary>
        public static double GetVolume(Element element)
        {
            return GetSolids(element).Sum(s => s.Volume);
        }

        static IEnumerable<Solid> GetSolids(Element element)
        {
            var geometry = element?.get_Geometry(new Options());
            return geometry == null ? Enumerable.Empty<Solid>() : GetSolids(geometry);
        }

        static IEnumerable<Solid> GetSolids(IEnumerable<GeometryObject> geometry)
        {
            foreach (var geometryObject in geometry)
            {
                if (geometryObject is Solid solid && solid.Volume > 0)
                {
                    yield return solid;
                }
                else if (geometryObject is GeometryInstance instance)
                {
                    foreach (var nested in GetSolids(instance.GetInstanceGeometry()))
                    {
                        yield return nested;
                    }
                }
            }
        }
    }
}
