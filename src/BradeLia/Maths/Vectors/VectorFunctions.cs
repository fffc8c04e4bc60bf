using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using BradeLia.Maths.Geometry;
using BradeLia.Maths.Units;

namespace BradeLia.Maths.Vectors
{
    /// <summary> Functions of vectors that give vectors. </summary>
    public static class VectorFunctions
    {
        public static Vector3 CrossProduct(Vector3 a, Vector3 b) => Vector3.Cross(a, b);

        public static Vector3 Negate(this Vector3 vector) => -vector;

        /// <summary> The unit vector from point to other (zero when they coincide). </summary>
        public static Vector3 DirectionTo(this Vector3 point, Vector3 other)
        {
            Vector3 difference = other - point;
            return difference.LengthSquared() == 0 ? Vector3.Zero : Vector3.Normalize(difference);
        }

        /// <summary> direction or its opposite, whichever points the way of reference (same sense for any direction of one line). </summary>
        public static Vector3 GetNearestParallelDirection(this Vector3 reference, Vector3 direction)
            => Vector3.Dot(reference, direction) >= 0 ? direction : -direction;

        /// <summary> The point of line nearest point. </summary>
        public static Vector3 ProjectOnto(this Vector3 point, InfiniteLine line)
            => line.Origin + Vector3.Dot(point - line.Origin, line.Direction) * line.Direction;
    }

    /// <summary> Functions of vectors that give numbers. </summary>
    public static class ScalarFunctions
    {
        public static float DistanceTo(this Vector3 point, Vector3 other) => Vector3.Distance(point, other);

        /// <summary> How far apart two points are along direction, whichever comes first. </summary>
        public static float DistanceTo(this Vector3 point, Vector3 other, Vector3 direction) => Math.Abs(point.DistanceTo_Signed(other, direction));

        /// <summary> How far apart two points are once both are laid into plane. </summary>
        public static float DistanceTo(this Vector3 point, Vector3 other, System.Numerics.Plane plane)
            => Vector2.Distance(PlaneFunctions.ProjectInto(plane, point), PlaneFunctions.ProjectInto(plane, other));

        /// <summary> How far other lies from point in direction (negative when it lies the other way). </summary>
        public static float DistanceTo_Signed(this Vector3 point, Vector3 other, Vector3 direction)
            => direction.LengthSquared() == 0 ? 0 : Vector3.Dot(other - point, Vector3.Normalize(direction));

        /// <summary>
        /// The angle that turns from into to, signed by the turn: positive when the turn's axis
        /// points along the positive side of the world axis it is nearest.
        /// </summary>
        public static Angle AngleTo_Signed(Vector3 from, Vector3 to)
        {
            if (from.LengthSquared() == 0 || to.LengthSquared() == 0)
                return new Angle(0, AngleUnits.Radians);
            Vector3 a = Vector3.Normalize(from), b = Vector3.Normalize(to);
            Vector3 axis = Vector3.Cross(a, b);
            double angle = Math.Atan2(axis.Length(), Vector3.Dot(a, b));
            float dominant = new[] { axis.X, axis.Y, axis.Z }.OrderByDescending(Math.Abs).First();
            return new Angle(dominant < 0 ? -angle : angle, AngleUnits.Radians);
        }
    }

    /// <summary> Comparisons within the float tolerance (Constants.FloatPrecision) and tests of points. </summary>
    public static class LogicalFunctions
    {
        public static bool IsGreaterThan(this float value, double other) => value > other + Constants.FloatPrecision;
        public static bool IsGreaterThan(this double value, double other) => value > other + Constants.FloatPrecision;
        public static bool IsGreaterThanEqualTo(this float value, double other) => value > other - Constants.FloatPrecision;
        public static bool IsGreaterThanEqualTo(this double value, double other) => value > other - Constants.FloatPrecision;
        public static bool IsLessThanEqualTo(this float value, double other) => value < other + Constants.FloatPrecision;
        public static bool IsLessThanEqualTo(this double value, double other) => value < other + Constants.FloatPrecision;

        public static bool IsAlmostEqualTo_Point(this Vector3 point, Vector3 other, double tolerance = Constants.FloatPrecision)
            => Vector3.Distance(point, other) <= tolerance;

        /// <summary> True when point lies on the segment from start to end, its ends included. </summary>
        public static bool IsBetweenPoints(this Vector3 point, Vector3 start, Vector3 end)
            => point.IsOnLine_Segment(new LineSegment(start, end));

        public static bool IsOnLine_Segment(this Vector3 point, LineSegment segment)
            => Vector3.Distance(point, segment.ClosestPoint(point)) <= Constants.FloatPrecision;
    }

    /// <summary> Ordering of points along a direction. </summary>
    public static class VectorSorting
    {
        public static IOrderedEnumerable<Vector3> SortInDirection(this IEnumerable<Vector3> points, Vector3 direction)
            => points.SortInDirection(direction, x => x);

        /// <summary> The items in the order their points come going in direction. </summary>
        public static IOrderedEnumerable<T> SortInDirection<T>(this IEnumerable<T> items, Vector3 direction, Func<T, Vector3> point)
            => items.OrderBy(x => Vector3.Dot(point(x), direction));
    }
}

namespace BradeLia.Maths.Vectors
{
    /// <summary> Points in a plane's own two axes. </summary>
    public static class PlaneFunctions
    {
        /// <summary>
        /// Where point falls in plane: Y along the plane's up (the world Z laid into the plane, or
        /// the world Y for a level plane), X square to it, both measured from the plane's point
        /// nearest the origin.
        /// </summary>
        public static Vector2 ProjectInto(System.Numerics.Plane plane, Vector3 point)
        {
            Vector3 normal = Vector3.Normalize(plane.Normal);
            Vector3 up = Vector3.UnitZ - Vector3.Dot(Vector3.UnitZ, normal) * normal;
            if (up.Length() < Constants.FloatPrecision)
                up = Vector3.UnitY - Vector3.Dot(Vector3.UnitY, normal) * normal;
            up = Vector3.Normalize(up);
            Vector3 across = Vector3.Cross(up, normal);
            Vector3 fromOrigin = point + plane.D * normal;
            return new Vector2(Vector3.Dot(fromOrigin, across), Vector3.Dot(fromOrigin, up));
        }
    }
}
