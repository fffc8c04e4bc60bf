using BradeLia.Net.Extensions;
using BradeLia.Net.Extensions.System_Classes;

namespace MelleVik.HELPERS
{
    /// <summary>
    /// Gravity and seismic loads, bending moments and deflection for one trapeze. The values are
    /// set only by the full constructor.
    /// </summary>
    internal class TrapezeLoadInfo
    {
        #region Public properties

        /// <summary>
        /// The highest bending moment of the trapeze.  Does not take into account the seismic bending moment.
        /// </summary>
        public double GravityBendingMoment { get; private set; }

        /// <summary>
        /// The maximum deflection of a single member based on loads.  Does not take into account the seismic bending moment.
        /// </summary>
        public double Deflection { get; private set; }

        /// <summary>
        /// The denominator used to determine this trapeze's DeflectionRatio.
        /// </summary>
        public double DeflectionRatioDenominator { get; private set; }

        public double GravityLoad1 { get; private set; }

        public double GravityLoad2 { get; private set; }

        public double SeismicLoad1 { get; private set; }

        public double SeismicLoad2 { get; private set; }

        public double SeismicBendingMoment { get; private set; }

        #endregion Public properties

        public TrapezeLoadInfo(double gravityBendingMoment, double deflection, double deflectionRatioDenominator, double gravityLoad1, double gravityLoad2, double seismicLoad1, double seismicLoad2, double seismicBendingMoment)
        {
            this.Deflection = deflection;
            this.DeflectionRatioDenominator = deflectionRatioDenominator;
            this.GravityBendingMoment = gravityBendingMoment;
            this.GravityLoad1 = gravityLoad1;
            this.GravityLoad2 = gravityLoad2;
            this.SeismicLoad1 = seismicLoad1;
            this.SeismicLoad2 = seismicLoad2;
            this.SeismicBendingMoment = seismicBendingMoment;
        }

        /// <summary>
        /// Leaves every value at 0, for a trapeze with no computed loads.
        /// </summary>
        public TrapezeLoadInfo()
        {
        }

        public override string ToString()
        {
            return "name: " + this.GetType().FullName + "; double GravityBendingMoment = " + GravityBendingMoment.ToString() + "; double Deflection = " + Deflection.ToString() + "; double DeflectionRatioDenominator = " + DeflectionRatioDenominator.ToString() + "; double GravityLoad1 = " + GravityLoad1.ToString() + "; double GravityLoad2 = " + GravityLoad2.ToString() + "; double SeismicLoad1 = " + SeismicLoad1.ToString() + "; double SeismicLoad2 = " + SeismicLoad2.ToString() + "; double SeismicBendingMoment = " + SeismicBendingMoment.ToString();
        }
    }
}
