using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using Autodesk.Revit.DB;
using Plane = Autodesk.Revit.DB.Plane;

namespace BradeLia.Revit.VectorMath
{
    /// <summary> Revit points and vectors to and from System.Numerics, and the vector helpers on them. </summary>
    public static class XyzExtensions
    {
        /// <summary> The point as a Vector3, each coordinate rounded to digits decimal places. </summary>
        public static Vector3 AsVector3(this XYZ xyz, int digits = 9)
            => new Vector3((float)Math.Round(xyz.X, digits), (float)Math.Round(xyz.Y, digits), (float)Math.Round(xyz.Z, digits));

        public static XYZ AsXYZ(this Vector3 vector) => new XYZ(vector.X, vector.Y, vector.Z);

        /// <summary> The unit vector from point to other (zero when they coincide). </summary>
        public static XYZ DirectionTo(this XYZ point, XYZ other) => (other - point).Normalize();

        /// <summary> direction or its opposite, whichever points the way of reference. </summary>
        public static XYZ GetNearestParallelDirection(this XYZ reference, XYZ direction)
            => reference.DotProduct(direction) >= 0 ? direction : direction.Negate();

        /// <summary> True when the two directions are within angleTolerance (radians) of the same or opposite way. </summary>
        public static bool IsParallelTo(this XYZ direction, XYZ other, double angleTolerance = 1e-9)
        {
            double angle = direction.AngleTo(other);
            return angle <= angleTolerance || Math.PI - angle <= angleTolerance;
        }

        /// <summary> How far apart two points are along direction. </summary>
        public static double DistanceTo(this XYZ point, XYZ other, XYZ direction)
            => Math.Abs((other - point).DotProduct(direction.Normalize()));

        /// <summary> How far apart two elements (their location points, or the middles of their location curves) are along direction. </summary>
        public static double DistanceTo(this Element element, Element other, XYZ direction)
            => locationOf(element).DistanceTo(locationOf(other), direction);

        /// <summary> The point of plane nearest point. </summary>
        public static XYZ ProjectOnto(this XYZ point, Plane plane)
            => point - plane.Normal * (point - plane.Origin).DotProduct(plane.Normal);

        /// <summary> The plane through origin square to normal; null when normal is zero. </summary>
        public static Plane CreateByNormalAndOrigin_Safe(this XYZ normal, XYZ origin)
            => normal == null || origin == null || normal.IsZeroLength() ? null : Plane.CreateByNormalAndOrigin(normal, origin);

        /// <summary> The elements in the order they come along line (by their location point, or the middle of their location curve). </summary>
        public static IEnumerable<T> SortAlongLine<T>(this IEnumerable<T> elements, Line line) where T : Element
            => elements.OrderBy(x => (locationOf(x) - line.Origin).DotProduct(line.Direction));

        private static XYZ locationOf(Element element)
        {
            switch (element.Location)
            {
                case LocationPoint point: return point.Point;
                case LocationCurve curve: return curve.Curve.Evaluate(0.5, true);
                default:
                    BoundingBoxXYZ box = element.get_BoundingBox(null);
                    return box == null ? XYZ.Zero : (box.Min + box.Max) / 2;
            }
        }
    }

    public static class PlaneExtensions
    {
        /// <summary> The plane as System.Numerics gives it (normal and distance from the origin). </summary>
        public static System.Numerics.Plane AsNumericsPlane(Plane plane)
        {
            Vector3 normal = Vector3.Normalize(plane.Normal.AsVector3());
            return new System.Numerics.Plane(normal, -Vector3.Dot(normal, plane.Origin.AsVector3()));
        }
    }
}
