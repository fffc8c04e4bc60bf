using MelleVik.HELPERS.Reports;
using MelleVik.HELPERS.Reports.EngineeringReport;

namespace MelleVik.HELPERS.Reports.EngineeringReport
{
    /// <summary>
    /// A class to represent Anchor Summary properties that will be converted
    /// to tokens to insert in Engineering Report.
    /// </summary>
    internal class AnchorSummaryItem
    {
        /// <summary>
        /// The anchor pre fab identifier
        /// </summary>
        [ReportToken("[anchor.summary.prefabid]")]
        public string AnchorPrefabId { get; set; }

        /// <summary>
        /// The anchor description
        /// </summary>
        [ReportToken("[anchor.summary.description]")]
        public string AnchorDescription { get; set; }

        /// <summary>
        /// The anchor count
        /// </summary>
        [ReportToken("[anchor.summary.count]")]
        public int AnchorCount { get; set; }

        /// <summary>
        /// The anchor type
        /// </summary>
        [ReportToken("[anchor.summary.type]")]
        public string AnchorType { get; set; }

        /// <summary>
        /// The tension maximum DCR
        /// </summary>
        [ReportToken("[anchor.summary.tension.dcr]")]
        public double TensionMaxDCR { get; set; }

        /// <summary>
        /// The shear maximum DCR
        /// </summary>
        [ReportToken("[anchor.summary.shear.dcr]")]
        public double ShearMaxDCR { get; set; }

        /// <summary>
        /// The interaction maximum DCR
        /// </summary>
        [ReportToken("[anchor.summary.interaction.dcr]")]
        public double InteractionMaxDCR { get; set; }

        /// <summary>
        /// The anchor pass or fail
        /// </summary>
        [ReportToken("[anchor.summary.passfail]")]
        public string AnchorPassOrFail { get; set; }
    }
}
