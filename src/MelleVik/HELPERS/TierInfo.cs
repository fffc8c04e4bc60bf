/*
 * Holds two lookup maps for a tier: seismic loads keyed by string and seismic support info keyed
 * by support type. Both are created empty, so callers can add entries without a null check.
 */
using BradeLia.Net.Extensions.System_Classes;
using System.Collections.Generic;

namespace MelleVik.HELPERS
{
    internal class TierInfo
    {
        #region Public properties

        public Dictionary<string, double> SeismicLoadsMap { get; set; }

        public Dictionary<MepSystems.SeismicSupport.SupportTypes, SeismicSupportInfo> SeismicSupportInfoMap { get; set; }

        #endregion Public properties

        public TierInfo()
        {
            this.SeismicLoadsMap = new Dictionary<string, double>();
            this.SeismicSupportInfoMap = new Dictionary<MepSystems.SeismicSupport.SupportTypes, SeismicSupportInfo>();
        }

        public override string ToString()
        {
            // The debug text gives the full type name, then each map's contents through
            // GetDebugString.
            return "name: " + this.GetType().FullName + "; Dictionary<string, double> SeismicLoadsMap = " + SeismicLoadsMap.GetDebugString() + "; Dictionary<SeismicSupport.SupportTypes, SeismicSupportInfo> SeismicSupportInfoMap = " + SeismicSupportInfoMap.GetDebugString();
        }
    }
}
