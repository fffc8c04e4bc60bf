using MelleVik.HELPERS.Reports;
using MelleVik.HELPERS.Reports.EngineeringReport;

namespace MelleVik.HELPERS.Reports.EngineeringReport
{
    /// <summary>
    /// A class to represent Hanger Summary properties that will be converted
    /// to tokens to insert in Engineering Report.
    /// </summary>
    internal class HangerSummaryItem
    {
        // the hanger summary
        /// <summary>
        /// The hanger pre fab identifier
        /// </summary>
        [ReportToken("[hanger.summary.prefabid]")]
        public string HangerPrefabId { get; set; }


        /// <summary>
        /// The hanger count
        /// </summary>
        [ReportToken("[hanger.summary.count]")]
        public int HangerCount { get; set; }

        /// <summary>
        /// The hanger type
        /// </summary>
        [ReportToken("[hanger.summary.type]")]
        public string HangerType { get; set; }

        /// <summary>
        /// The clamp/Strap maximum DCR
        /// </summary>
        [ReportToken("[hanger.summary.clampstrap.dcr]")]
        public double ClampOrStraMaxDCR { get; set; }

        /// <summary>
        /// The Strut maximum DCR
        /// </summary>
        [ReportToken("[hanger.summary.strut.dcr]")]
        public double TrapezeStrutMaxDCR { get; set; }

        /// <summary>
        /// The Rod Tension maximum DCR
        /// </summary>
        [ReportToken("[hanger.summary.rod.tension.dcr]")]
        public double RodTensionMaxDCR { get; set; }

        /// <summary>
        /// The Rod Compression maximum DCR
        /// </summary>
        [ReportToken("[hanger.summary.rod.compression.dcr]")]
        public double RodCompressionMaxDCR { get; set; }

        /// <summary>
        /// The hanger pass or fail
        /// </summary>
        [ReportToken("[hanger.summary.passfail]")]
        public string HangerPassOrFail { get; set; }
    }
}
