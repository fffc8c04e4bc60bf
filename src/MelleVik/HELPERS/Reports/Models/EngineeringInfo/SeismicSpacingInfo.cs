/*
 * Holds one set of seismic spacing and allowable values. These include spacings for gravity
 * hangers and for longitudinal and transverse supports, an offset length, and allowable bending,
 * deflection and axial values, with the transverse ones split into cantilever and simple cases.
 * Every setter is private, so values cannot change after construction, and the parameterless
 * constructor leaves all thirteen at 0.
 */
namespace MelleVik.HELPERS.Reports.Models.EngineeringInfo
{
    internal class SeismicSpacingInfo
    {
        public double AllowableStressSafetyFactor
        {
            get;
            private set;
        }

        public double LongitudinalBraceAllowAxial
        {
            get;
            private set;
        }

        public double GravityHangerSpacing
        {
            get;
            private set;
        }

        public double LongitudinalSupportSpacing
        {
            get;
            private set;
        }

        public double OffsetLength
        {
            get;
            private set;
        }

        /// <summary>
        /// Transverse spacing comes in cantilever and simple forms. The same split applies to the
        /// transverse allowable bending and deflection values below, so each case reads the values
        /// with its own suffix.
        /// </summary>
        public double TransverseSupportSpacingCantilever
        {
            get;
            private set;
        }

        public double TransverseSupportSpacingSimple
        {
            get;
            private set;
        }

        /// <summary>
        /// Offset values have a single form with no cantilever or simple split.
        /// </summary>
        public double OffsetAllowBending
        {
            get;
            private set;
        }

        public double OffsetAllowDeflection
        {
            get;
            private set;
        }

        public double TransverseAllowBendingCantilever
        {
            get;
            private set;
        }

        public double TransverseAllowBendingSimple
        {
            get;
            private set;
        }

        public double TransverseAllowDeflectionCantilever
        {
            get;
            private set;
        }

        public double TransverseAllowDeflectionSimple
        {
            get;
            private set;
        }

        #region Constructors

        /// <summary>
        /// Thirteen doubles are assigned by position with no validation, so negative or swapped
        /// values are kept as given. The argument order matches both the property order and the
        /// ToString order; keep all three in step when adding a value.
        /// </summary>
        public SeismicSpacingInfo(double allowableStressSafetyFactor, double longitudinalBraceAllowAxial, double gravityHangerSpacing, double longitudinalSupportSpacing, double offsetLength, double transverseSupportSpacingCantilever, double transverseSupportSpacingSimple, double offsetAllowBending, double offsetAllowDeflection, double transverseAllowBendingCantilever, double transverseAllowBendingSimple, double transverseAllowDeflectionCantilever, double transverseAllowDeflectionSimple)
            : this()
        {
            AllowableStressSafetyFactor = allowableStressSafetyFactor;
            LongitudinalBraceAllowAxial = longitudinalBraceAllowAxial;
            GravityHangerSpacing = gravityHangerSpacing;
            LongitudinalSupportSpacing = longitudinalSupportSpacing;
            OffsetLength = offsetLength;
            TransverseSupportSpacingCantilever = transverseSupportSpacingCantilever;
            TransverseSupportSpacingSimple = transverseSupportSpacingSimple;
            OffsetAllowBending = offsetAllowBending;
            OffsetAllowDeflection = offsetAllowDeflection;
            TransverseAllowBendingCantilever = transverseAllowBendingCantilever;
            TransverseAllowBendingSimple = transverseAllowBendingSimple;
            TransverseAllowDeflectionCantilever = transverseAllowDeflectionCantilever;
            TransverseAllowDeflectionSimple = transverseAllowDeflectionSimple;
        }

        /// <summary>
        /// Leaves every value at 0. The full constructor also chains to it, where it does nothing.
        /// </summary>
        public SeismicSpacingInfo()
        {
        }

        #endregion Constructors

        #region Public required methods

        /// <summary>
        /// Writes the full type name and all thirteen values in declaration order, each formatted
        /// with the current culture.
        /// </summary>
        public override string ToString()
        {
            return "name: " + GetType().FullName
            + "; double AllowableStressSafetyFactor = " + AllowableStressSafetyFactor.ToString()
            + "; double LongitudinalBraceAllowAxial = " + LongitudinalBraceAllowAxial.ToString()
            + "; double GravityHangerSpacing = " + GravityHangerSpacing.ToString()
            + "; double LongitudinalSupportSpacing = " + LongitudinalSupportSpacing.ToString()
            + "; double OffsetLength = " + OffsetLength.ToString()
            + "; double TransverseSupportSpacingCantilever = " + TransverseSupportSpacingCantilever.ToString()
            + "; double TransverseSupportSpacingSimple = " + TransverseSupportSpacingSimple.ToString()
            + "; double OffsetAllowBending = " + OffsetAllowBending.ToString()
            + "; double OffsetAllowDeflection = " + OffsetAllowDeflection.ToString()
            + "; double TransverseAllowBendingCantilever = " + TransverseAllowBendingCantilever.ToString()
            + "; double TransverseAllowBendingSimple = " + TransverseAllowBendingSimple.ToString()
            + "; double TransverseAllowDeflectionCantilever = " + TransverseAllowDeflectionCantilever.ToString()
            + "; double TransverseAllowDeflectionSimple = " + TransverseAllowDeflectionSimple.ToString();
        }

        #endregion Public required methods
    }
}
