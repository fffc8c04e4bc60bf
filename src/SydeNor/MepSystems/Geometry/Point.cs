using System;
using System.Collections.Generic;
using System.Linq;

namespace SydeNor.MepSystems.Geometry
{
    /// <summary>
    /// A location in model space. Two points are equal when their coordinates are equal, so lists of
    /// points can be compared and made distinct by value.
    /// </summary>
    [Serializable]
    public class Point
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        /// <summary>
        /// The same location as a model coordinate of the host.
        /// </summary>
        public Autodesk.Revit.DB.XYZ ToPoint()
        {
            return new Autodesk.Revit.DB.XYZ(X, Y, Z);
        }

        public double DistanceTo(Point point)
        {
            return (this - point).Length;
        }

        /// <summary>
        /// Returns the point of the collection nearest to this point; on a tie the earlier one wins.
        /// </summary>
        public Point NearestPoint(List<Point> pointCollection)
        {
            return pointCollection.OrderBy(p => DistanceTo(p)).First();
        }

        public static Vector operator -(Point a, Point b)
        {
            return new Vector(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        }

        public static Point operator +(Point point, Vector vector)
        {
            return new Point { X = point.X + vector.X, Y = point.Y + vector.Y, Z = point.Z + vector.Z };
        }

        public static bool operator ==(Point a, Point b)
        {
            return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
        }

        public static bool operator !=(Point a, Point b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            var point = obj as Point;
            return !ReferenceEquals(point, null) && X == point.X && Y == point.Y && Z == point.Z;
        }

        public override int GetHashCode()
        {
            return X.GetHashCode() ^ (Y.GetHashCode() * 397) ^ (Z.GetHashCode() * 7919);
        }

        public override string ToString()
        {
            return string.Format("({0:0.0000},{1:0.0000},{2:0.0000})", X, Y, Z);
        }
    }
}
