/*
 * Tests whether two Revit lines cross within a distance tolerance in 3D. The other line is
 * projected onto a plane spanned by the source direction and a perpendicular vector, the two
 * coplanar lines are intersected with Revit's Line.Intersect, and the hit is kept only if the
 * unprojected other line passes within the tolerance. The public overloads forward to one private
 * method that also returns the distance and the point. ClosestDistanceTo and IsOn give
 * point-to-line distance and on-line tests, and OrthoProjectOnto does the projection.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using MelleVik.Common;
using MelleVik.MepSystems;
using BradeLia.Revit.VectorMath;

namespace MelleVik.HELPERS.Extensions
{
    internal static class LineExtensions
    {
        /// <summary>
        /// Revit lengths are in feet, so this is 1/32 inch.
        /// </summary>
        private static readonly double xyzTolerance = 1.0 / (12.0 * 32.0);

        public static SetComparisonResult Intersect(this Line sourceLine, Line otherLine, double tolerance)
        {
            double actualProximity = 0.0;
            XYZ intersectionPoint = XYZ.Zero;
            return Intersect(sourceLine, otherLine, tolerance, out actualProximity, out intersectionPoint);
        }

        public static SetComparisonResult Intersect(this Line sourceLine, Line otherLine, double tolerance, out double actualProximity)
        {
            XYZ intersectionPoint = XYZ.Zero;
            return Intersect(sourceLine, otherLine, tolerance, out actualProximity, out intersectionPoint);
        }

        public static SetComparisonResult Intersect(this Line sourceLine, Line otherLine, double tolerance, out XYZ intersectPoint)
        {
            double actualProximity = 0.0;
            return Intersect(sourceLine, otherLine, tolerance, out actualProximity, out intersectPoint);
        }

        /// <summary>
        /// If the source direction is parallel to Z, no test is attempted and the result is
        /// Disjoint with both outputs at zero.
        /// </summary>
        private static SetComparisonResult Intersect(this Line sourceLine, Line otherLine, double tolerance, out double actualProximity, out XYZ intersectPoint)
        {
            var result = SetComparisonResult.Disjoint;
            intersectPoint = XYZ.Zero;
            actualProximity = 0.0;

            XYZ originPt = XYZ.Zero;
            XYZ normVec = XYZ.Zero;
            if (sourceLine.IsBound)
            {
                originPt = sourceLine.GetEndPoint(0);
                normVec = (sourceLine.GetEndPoint(1) - originPt).Normalize();
            }
            else
            {
                originPt = sourceLine.Origin;
                normVec = sourceLine.Direction.Normalize();
            }

            if (!normVec.IsParallelTo(XYZ.BasisZ, xyzTolerance))
            {
                var normUp = normVec.PerpVector(XYZ.BasisZ).Normalize(); //unit vector
                var plane = Plane.CreateByOriginAndBasis(originPt, normVec, normUp);
                Line projectedLine = null;
                if (otherLine.IsBound)
                {
                    // A bound line is projected through its two endpoints; an unbound line is
                    // projected through its origin, with its direction's normal component removed.
                    projectedLine = GeometryHelper.CreateLineBounded(plane.OrthoProjectOnto(otherLine.GetEndPoint(0)), plane.OrthoProjectOnto(otherLine.GetEndPoint(1)), false);
                }
                else
                {
                    projectedLine = Line.CreateUnbound(plane.OrthoProjectOnto(otherLine.Origin), otherLine.Direction - otherLine.Direction.DotProduct(plane.Normal) * plane.Normal);
                }

                IntersectionResultArray resultArray = null;
                result = sourceLine.Intersect(projectedLine, out resultArray);

                if (result != SetComparisonResult.Disjoint)
                {
                    // Only the first intersection is used. The distance is measured to the real,
                    // unprojected line, so lines that cross in projection but are, say, 0.5 ft
                    // apart out of the plane become Disjoint with a tolerance of 0.01.
                    intersectPoint = resultArray[0].XYZPoint;
                    actualProximity = otherLine.ClosestDistanceTo(intersectPoint);
                    if (actualProximity > tolerance)
                    {
                        result = SetComparisonResult.Disjoint;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Drops the point onto the infinite line through Origin. For a bound line whose foot falls
        /// off the segment, the nearer endpoint is used instead. For example, with a segment from
        /// (0,0,0) to (10,0,0) and the point (12,3,0), the foot (12,0,0) is off the segment, so the
        /// distance is to (10,0,0), about 3.606.
        /// </summary>
        public static double ClosestDistanceTo(this Line sourceLine, XYZ point)
        {
            XYZ direction = sourceLine.Direction.Normalize();
            XYZ v = point - sourceLine.Origin;
            XYZ newPoint = sourceLine.Origin + v.DotProduct(direction) * direction;
            if (sourceLine.IsBound)
            {
                if (!sourceLine.IsOn(newPoint, 0.0001))
                {
                    newPoint = sourceLine.GetEndPoint(0);
                    XYZ endPoint = sourceLine.GetEndPoint(1);
                    if (endPoint.DistanceTo(point) < newPoint.DistanceTo(point))
                    {
                        newPoint = endPoint;
                    }
                }
            }

            return point.DistanceTo(newPoint);
        }

        /// <summary>
        /// The tolerance is used both as a distance to the endpoints or origin and as the tolerance
        /// for comparing vectors.
        /// </summary>
        public static bool IsOn(this Line sourceLine, XYZ point, double tolerance)
        {
            bool isOn = false;
            if (sourceLine.IsBound)
            {
                var endPt0 = sourceLine.GetEndPoint(0);
                var endPt1 = sourceLine.GetEndPoint(1);
                if (point.DistanceTo(endPt0) <= tolerance)
                {
                    isOn = true;
                }
                else if (point.DistanceTo(endPt1) <= tolerance)
                {
                    isOn = true;
                }
                else
                {
                    // A point between the ends has unit vectors to them pointing in opposite
                    // directions. On the segment (0,0,0)–(10,0,0), the point (5,0,0) gives
                    // (−1,0,0) and (1,0,0), so it is on; the point (12,0,0) gives (−1,0,0) twice,
                    // so it is off.
                    XYZ v0 = (endPt0 - point).Normalize();
                    XYZ v1 = (endPt1 - point).Normalize();
                    isOn = v0.IsAlmostEqualTo(-v1, tolerance);
                }
            }
            else
            {
                var origin = sourceLine.Origin;
                var direction = sourceLine.Direction;

                if (point.DistanceTo(origin) <= tolerance)
                {
                    isOn = true;
                }
                else
                {
                    // An unbound line has no ends, so a point is on it if its direction to the
                    // origin is parallel to the line, either way.
                    var v = (origin - point).Normalize();
                    isOn = v.IsParallelTo(direction, tolerance) || v.IsParallelTo(-direction, tolerance);
                }
            }

            return isOn;
        }

    }
}
