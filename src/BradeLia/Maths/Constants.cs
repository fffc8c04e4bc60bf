namespace BradeLia.Maths
{
    internal static class Constants
    {
        /// <summary> 1/32" converted to Revit's internal units of Decimal Feet. </summary>
        public const double OneThirtySecondInch_DecimalFeet = 1 / (12.0 * 32);

        /// <summary>
        /// PI / 180 ≈ 0.0174533 radians.
        /// </summary>
        public const double OneDegree_Radians = System.Math.PI / 180.0;

        public const double NinetyDegrees_Radians = System.Math.PI / 2.0;

        /// <summary>
        /// A looser tolerance for float-sized values such as System.Numerics.Vector3 components.
        /// </summary>
        public const double FloatPrecision = 0.001;

        /// <summary>
        /// A tolerance of 1e-6 for comparing double values.
        /// </summary>
        public const double DoublePrecision = 0.000001;
    }
}
