using Autodesk.Revit.DB;
using BradeLia.Net.Extensions.System_Classes;
using System.Collections.Generic;

namespace MelleVik.HELPERS
{
    /// <summary>
    /// The loads of one hanger configuration, as EngineeringCalculations gives them, and the
    /// family type the sizing chose for it.
    /// </summary>
    internal class HangerAssembly
    {
        #region Public properties

        public Dictionary<string, double> HangerLoadsMap { get; set; }

        public bool IsValidBracePattern { get; set; }

        public double SeismicLongitudinalLoad { get; set; }

        public double SeismicTransverseLoad { get; set; }

        /// <summary>
        /// Keyed by tier, from 1. It starts empty, so tiers can be added by index.
        /// </summary>
        public Dictionary<int, TierInfo> TierInfoMap { get; set; } = new Dictionary<int, TierInfo>();

        public Element HangerSymbol { get; set; }

        #endregion Public properties

        public override string ToString()
        {
            return "name: " + this.GetType().FullName + "; Dictionary<string, double> HangerLoadsMap = " + HangerLoadsMap?.GetDebugString() + "; bool IsValidBracePattern = " + IsValidBracePattern + "; double SeismicLongitudinalLoad = " + SeismicLongitudinalLoad + "; double SeismicTransverseLoad = " + SeismicTransverseLoad + "; Dictionary<int, TierInfo> TierInfoMap = " + TierInfoMap?.GetDebugString() + "; Element HangerSymbol = " + HangerSymbol?.Name;
        }
    }
}
