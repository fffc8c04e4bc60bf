/*
 * Holds one set of seismic acceleration values that cannot change after construction, because
 * every property has a private setter. Only the eight-argument constructor sets them; the
 * parameterless one leaves all values at 0. HangerInfo reads HorizontalAccelerationMinMaxLimit to
 * scale hanger loads into forces.
 */
namespace MelleVik.HELPERS.Reports.Models.EngineeringInfo
{
    internal class SeismicAccelerationInfo
    {
        public double AnchorHorizontalAcceleration
        {
            get;
            private set;
        }

        public double AsdHorizontalAcceleration
        {
            get;
            private set;
        }

        public double AsdVerticalAcceleration
        {
            get;
            private set;
        }

        public double HorizontalAcceleration
        {
            get;
            private set;
        }

        /// <summary>
        /// HangerInfo picks the system with the largest value of this property and multiplies it by
        /// 0.7 and by the load.
        /// </summary>
        public double HorizontalAccelerationMinMaxLimit
        {
            get;
            private set;
        }

        public double MaximumHorizontalAcceleration
        {
            get;
            private set;
        }

        public double MinimumHorizontalAcceleration
        {
            get;
            private set;
        }

        public double VerticalAcceleration
        {
            get;
            private set;
        }

        #region Constructors

        /// <summary>
        /// All eight arguments are doubles passed by position, so swapping two of them compiles
        /// without error; keep the argument order in step with the assignments. The chained
        /// parameterless constructor does nothing.
        /// </summary>
        public SeismicAccelerationInfo(double anchorHorizontalAcceleration, double asdHorizontalAcceleration, double asdVerticalAcceleration, double horizontalAcceleration, double horizontalAccelerationMinMaxLimit, double maximumHorizontalAcceleration, double minimumHorizontalAcceleration, double verticalAcceleration)
            : this()
        {
            AnchorHorizontalAcceleration = anchorHorizontalAcceleration;
            AsdHorizontalAcceleration = asdHorizontalAcceleration;
            AsdVerticalAcceleration = asdVerticalAcceleration;
            HorizontalAcceleration = horizontalAcceleration;
            HorizontalAccelerationMinMaxLimit = horizontalAccelerationMinMaxLimit;
            MaximumHorizontalAcceleration = maximumHorizontalAcceleration;
            MinimumHorizontalAcceleration = minimumHorizontalAcceleration;
            VerticalAcceleration = verticalAcceleration;
        }

        public SeismicAccelerationInfo()
        {
        }

        #endregion Constructors

        #region Public required methods

        /// <summary>
        /// Lists the full type name and each value for diagnostics. double.ToString uses the
        /// current culture, so the decimal separator may differ between machines.
        /// </summary>
        public override string ToString()
        {
            return "name: " + GetType().FullName
            + "; double AnchorHorizontalAcceleration = " + AnchorHorizontalAcceleration.ToString()
            + "; double AsdHorizontalAcceleration = " + AsdHorizontalAcceleration.ToString()
            + "; double AsdVerticalAcceleration = " + AsdVerticalAcceleration.ToString()
            + "; double HorizontalAcceleration = " + HorizontalAcceleration.ToString()
            + "; double HorizontalAccelerationMinMaxLimit = " + HorizontalAccelerationMinMaxLimit.ToString()
            + "; double MaximumHorizontalAcceleration = " + MaximumHorizontalAcceleration.ToString()
            + "; double MinimumHorizontalAcceleration = " + MinimumHorizontalAcceleration.ToString()
            + "; double VerticalAcceleration = " + VerticalAcceleration.ToString();
        }

        #endregion Public required methods
    }
}
