using System;

namespace SydeNor.MepSystems.Geometry
{
    /// <summary>
    /// A direction and length in model space, the difference of two points.
    /// </summary>
    [Serializable]
    public class Vector
    {
        public static Vector XAxis { get { return new Vector(1, 0, 0); } }
        public static Vector YAxis { get { return new Vector(0, 1, 0); } }
        public static Vector ZAxis { get { return new Vector(0, 0, 1); } }

        public Vector(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; private set; }
        public double Y { get; private set; }
        public double Z { get; private set; }

        public double Length
        {
            get { return Math.Sqrt(X * X + Y * Y + Z * Z); }
        }

        /// <summary>
        /// The unit vector of the same direction; a zero vector stays zero.
        /// </summary>
        public Vector Normal
        {
            get { return Length == 0 ? new Vector(0, 0, 0) : this * (1.0 / Length); }
        }

        public double DotProduct(Vector vector)
        {
            return X * vector.X + Y * vector.Y + Z * vector.Z;
        }

        public Vector CrossProduct(Vector vector)
        {
            return new Vector(Y * vector.Z - Z * vector.Y, Z * vector.X - X * vector.Z, X * vector.Y - Y * vector.X);
        }

        /// <summary>
        /// True when 1 - |cos| of the angle between the two directions is below the tolerance,
        /// whether they point the same way or opposite ways.
        /// </summary>
        public bool IsParallelTo(Vector vector, double tolerance)
        {
            return 1.0 - Math.Abs(Normal.DotProduct(vector.Normal)) < tolerance;
        }

        public static Vector operator *(Vector vector, double factor)
        {
            return new Vector(vector.X * factor, vector.Y * factor, vector.Z * factor);
        }
    }
}
