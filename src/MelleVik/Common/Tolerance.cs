using System;
using Autodesk.Revit.DB;

namespace MelleVik.Common
{
    /// <summary>
    /// The tolerances the add-in compares lengths, vectors and angles with.
    /// </summary>
    public static class Tolerance
    {
        /// <summary>
        /// 1/384 of a foot (1/32 inch): the shortest line the add-in creates.
        /// </summary>
        public const double Length = 0.0026041666666666665;

        /// <summary>
        /// Revit's own angle tolerance, about 0.1 degree in radians.
        /// </summary>
        public const double Angle = 0.00174532925199433;

        public const double Vector = 1.0e-6;

        public static bool AreVectorsEqual(XYZ vector1, XYZ vector2)
        {
            if (vector1 == null || vector2 == null)
            {
                return vector1 == null && vector2 == null;
            }
            return vector1.IsAlmostEqualTo(vector2, Vector);
        }

        public static bool AreAnglesEqual(double angle1, double angle2)
        {
            return Math.Abs(angle1 - angle2) <= Angle;
        }

        /// <summary>
        /// Rounds up to the next multiple of the increment, e.g. 2.95 by 0.125 gives 3.0. A value
        /// already on a multiple (within floating point noise) stays as it is.
        /// </summary>
        public static double RoundUpToNearest(double value, double increment)
        {
            if (increment <= 0)
            {
                return value;
            }
            return Math.Ceiling(value / increment - 1.0e-9) * increment;
        }
    }
}
