/*
 * Decides whether a line meets an arc in 3D within a tolerance. The line is first flattened onto
 * the arc's plane, and Revit's own Arc.Intersect finds the crossing there. The distance from the
 * original, unflattened line to that crossing then decides the result. The two public overloads
 * share one private worker, and each hands back only the distance or only the point.
 */
using Autodesk.Revit.DB;
using System.Linq;
using MelleVik.Common;

namespace MelleVik.HELPERS.Extensions
{
    static class ArcExtensions
    {
        static readonly double xyzTolerance = 0.0390625 / 15;

        public static SetComparisonResult Intersect(this Arc sourceArc, Autodesk.Revit.DB.Line line, double tolerance, out double actualProximity)
        {
            XYZ IntersectionPoint = XYZ.Zero;
            return Intersect(sourceArc, line, tolerance, out actualProximity, out IntersectionPoint);
        }
        public static SetComparisonResult Intersect(this Arc sourceArc, Autodesk.Revit.DB.Line line, double tolerance, out XYZ intersectPoint)
        {
            double ActualProximity = 0;
            return Intersect(sourceArc, line, tolerance, out ActualProximity, out intersectPoint);
        }

        /// <summary>
        /// Returns Disjoint, with the point left at XYZ.Zero and the distance at 0, when the
        /// flattened line misses the arc. Otherwise the point lies on the arc and the distance is
        /// measured to the original line.
        /// </summary>
        static SetComparisonResult Intersect(this Arc sourceArc, Autodesk.Revit.DB.Line otherLine, double tolerance, out double actualProximity, out XYZ intersectPoint)
        {
            SetComparisonResult Result = SetComparisonResult.Disjoint;
            intersectPoint = XYZ.Zero;
            actualProximity = 0;
            XYZ PlaneNormal = sourceArc.Normal;
            XYZ PlaneOrigin = sourceArc.GetEndPoint(0);
            Plane CurrentPlane = Plane.CreateByNormalAndOrigin(PlaneNormal, PlaneOrigin);
            Line ProjectedLine = null;
            if (otherLine.IsBound)
            {
                ProjectedLine = GeometryHelper.CreateLineBounded(CurrentPlane.OrthoProjectOnto(otherLine.GetEndPoint(0)), CurrentPlane.OrthoProjectOnto(otherLine.GetEndPoint(1)), false);
            }
            else
            {
                // An unbound line has its direction projected into the plane as well, so the
                // projected line is parallel to the plane.
                XYZ ProjectedDirection = otherLine.Direction - PlaneNormal.Multiply(otherLine.Direction.DotProduct(PlaneNormal));
                // If the line runs along the arc normal, its projected direction has zero length
                // and cannot be normalized, so the original direction is kept.
                ProjectedLine = Line.CreateUnbound(CurrentPlane.OrthoProjectOnto(otherLine.Origin), ProjectedDirection.IsZeroLength() ? otherLine.Direction : ProjectedDirection.Normalize());
            }
            IntersectionResultArray intersectionResultArray = null;
            Result = sourceArc.Intersect(ProjectedLine, out intersectionResultArray);
            if (Result != SetComparisonResult.Disjoint)
            {
                // Only the first result is taken, so when the flattened line crosses the arc
                // twice, the second point is neither returned nor checked.
                intersectPoint = intersectionResultArray[0].XYZPoint;
                actualProximity = otherLine.ClosestDistanceTo(intersectPoint);
                // Example: a line lying 0.5 above the arc's plane that crosses the arc once
                // flattened gives a proximity of 0.5, so with a tolerance of 0.1 the result
                // becomes Disjoint.
                if (actualProximity > tolerance)
                {
                    Result = SetComparisonResult.Disjoint;
                }
            }
            return Result;
        }
    }
}
