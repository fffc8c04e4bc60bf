/*
 * Fills the strut calculation section of the engineering report from values a caller sets on a
 * StrutCalculation object. BuildSectionData copies the template into memory, writes each scalar
 * property into its placeholder, and uses IsSeismic and ConsiderSeismic to decide which
 * moment-ratio and seismic rows stay. SetTrapezeLoadTable then grows a one-row template table into
 * one row per StrutLoadDistribution in LoadDistributionList, or removes that row when the list is
 * empty. The edited document is closed and returned as bytes.
 */
using System.Collections.Generic;
using System.Linq;

using DocumentFormat.OpenXml.Wordprocessing;
using SydeNor.Data;

using K = SydeNor.Data.GlobalSettings;

namespace MelleVik.HELPERS.Reports.EngineeringReport {
    /// <summary>
    /// The constructor only creates the load list; every other property has to be set by the caller
    /// before BuildSectionData runs.
    /// </summary>
    internal class StrutCalculation : SectionBase {
		
	#region Properties	
        [ReportToken("[prefab.id]")]
        public string PrefabId { get; set; }

        [ReportToken("[strut.length]")]
        public double Length { get; set; }

        [ReportToken("[strut.youngs.modulus]")]
        public double YoungsModulus { get; set; }

        [ReportToken("[strut.moment.of.inertia]")]
        public double MomentofInertia { get; set; }

        /// <summary>
        /// Has no ReportToken of its own: its entries are written row by row by
        /// SetTrapezeLoadTable, and the private setter keeps the list created in the constructor,
        /// so callers add to it rather than replace it.
        /// </summary>
        public List<StrutLoadDistribution> LoadDistributionList { get; private set; }

        [ReportToken("[mmnt.allowed]")]
        public double AllowableMomentCapacity { get; set; }

        [ReportToken("[defl.ratio.allow]")]
        public double DeflectionRatioAllowed { get; set; }

        [ReportToken("[strut.tributary.weight.left]")]
        public double TributaryWeightLeft { get; set; }

        [ReportToken("[strut.tributary.weight.right]")]
        public double TributaryWeightRight { get; set; }

        [ReportToken("[strut.tributary.weight.seismic.left]")]
        public double TributaryWeightSeismicLeft { get; set; }

        [ReportToken("[strut.tributary.weight.seismic.right]")]
        public double TributaryWeightSeismicRight { get; set; }

        [ReportToken("[mmnt.max]")]
        public double MaxMoment { get; set; }

        [ReportToken("[mmnt.ratio]")]
        public double MomentRatio { get; set; }

        [ReportToken("[mmnt.seis.max]")]
        public double MaxSeismicMoment { get; set; }

        [ReportToken("[mmnt.seis.allow]")]
        public double SeismicMomentAllowed { get; set; }

        [ReportToken("[mmnt.seis.ratio]")]
        public double MomentSeismicRatio { get; set; }

        [ReportToken("[strut.deflection.max]")]
        public double MaxDeflection { get; set; }

        [ReportToken("[defl.ratio.limit]")]
        public double MaxDeflectionRatio { get; set; }

        [ReportToken("[defl.ratio.ratio]")]
        public double DeflectionRatioDCR { get; set; }
        
        /// <summary>
        /// Decides which of the two moment-ratio rows survives: true keeps the MomentSeismicRatio
        /// row and removes the MomentRatio row, false does the reverse, so exactly one ratio row
        /// remains.
        /// </summary>
        public bool IsSeismic { get; set; }
		#endregion
		
		#region Constructor
        public StrutCalculation() {
            // Creating the list here means SetTrapezeLoadTable never receives null, and a section
            // built with no loads added falls into its empty-list branch.
            LoadDistributionList = new List<StrutLoadDistribution>(); 
          return;
        }
		#endregion


        public override byte[] BuildSectionData() {
            using (var byteStream = new System.IO.MemoryStream()) {
                // Get section template from global settings
                var sectionBytes = ReadAllBytes(K.Instance.EngineeringReportPath.SectionStrutCalculation);

                byteStream.Write(sectionBytes, 0, sectionBytes.Length);
                using (var document = DocumentFormat.OpenXml.Packaging.WordprocessingDocument.Open(byteStream, true)) {
                    var body = document.MainDocumentPart.Document.Body;
                    // PrefabId is a string, so it is written with no decimal count.
                    ReplaceTokenWithValue(body, nameof(this.PrefabId), this, PrefabId);
                    ReplaceTokenWithValue(body, nameof(this.AllowableMomentCapacity), this, AllowableMomentCapacity, 2);
                    ReplaceTokenWithValue(body, nameof(this.DeflectionRatioAllowed), this, DeflectionRatioAllowed, 2);
                    ReplaceTokenWithValue(body, nameof(this.DeflectionRatioDCR), this, DeflectionRatioDCR, 2);
                    ReplaceTokenWithValue(body, nameof(this.Length), this, Length, 2);
                    ReplaceTokenWithValue(body, nameof(this.MaxDeflection), this, MaxDeflection, 2);
                    ReplaceTokenWithValue(body, nameof(this.MaxDeflectionRatio), this, MaxDeflectionRatio, 2);
                    ReplaceTokenWithValue(body, nameof(this.MaxMoment), this, MaxMoment, 2);
                    // Moment of inertia is written with four decimals rather than the two used for
                    // the other values.
                    ReplaceTokenWithValue(body, nameof(this.MomentofInertia), this, MomentofInertia, 4);
                    // SeismicMomentAllowed is written whatever IsSeismic and ConsiderSeismic hold,
                    // so its row is never removed.
                    ReplaceTokenWithValue(body, nameof(this.SeismicMomentAllowed), this, SeismicMomentAllowed, 2);
                    ReplaceTokenWithValue(body, nameof(this.TributaryWeightLeft), this, TributaryWeightLeft, 2);
                    ReplaceTokenWithValue(body, nameof(this.TributaryWeightRight), this, TributaryWeightRight, 2);
                    ReplaceTokenWithValue(body, nameof(this.YoungsModulus), this, YoungsModulus, 2);

                    if (IsSeismic) {
                        ReplaceTokenWithValue(body, nameof(this.MomentSeismicRatio), this, MomentSeismicRatio, 2);
                        RemoveTableRowContainingToken(body, nameof(this.MomentRatio), this);
                    } else {
                        ReplaceTokenWithValue(body, nameof(this.MomentRatio), this, MomentRatio, 2);
                        RemoveTableRowContainingToken(body, nameof(this.MomentSeismicRatio), this);
                    }

                    // Seismic Fields
                    if (ConsiderSeismic) {
                        // ConsiderSeismic is a separate flag from IsSeismic; when it is false
                        // these three rows are removed and their property values are ignored.
                        ReplaceTokenWithValue(body, nameof(this.MaxSeismicMoment), this, MaxSeismicMoment, 2);
                        ReplaceTokenWithValue(body, nameof(this.TributaryWeightSeismicLeft), this, TributaryWeightSeismicLeft, 2);
                        ReplaceTokenWithValue(body, nameof(this.TributaryWeightSeismicRight), this, TributaryWeightSeismicRight, 2);
                    } else {
                        RemoveTableRowContainingToken(body, nameof(this.MaxSeismicMoment), this);
                        RemoveTableRowContainingToken(body, nameof(this.TributaryWeightSeismicLeft), this);
                        RemoveTableRowContainingToken(body, nameof(this.TributaryWeightSeismicRight), this);
                    }

                    // Trapeze Loads
                    SetTrapezeLoadTable(body, LoadDistributionList);

                    // Closing saves the edits into byteStream before ToArray copies it out.
                    document.Close();
                    return byteStream.ToArray();
                }
            }
        }

        /// <summary>
        /// This will take a list of trapeze loads and fit them into the single row template.
        /// If the list is empty, the template row is removed.
        /// </summary>
        private void SetTrapezeLoadTable(Body body, List<StrutLoadDistribution> loadDistributionList) {
            // The first entry serves only as a sample to locate the table through its
            // TrapezeLoadNumber token; null means the list is empty.
            var sampleLoadDist = loadDistributionList.FirstOrDefault();

            if(sampleLoadDist != null) {
                // Retrieve reference table + template row
                var strutLoadDistributionTable = FindFirstTableContainingToken(body, nameof(sampleLoadDist.TrapezeLoadNumber), sampleLoadDist);
                // The row search is limited to the table found above, so the same token elsewhere
                // in the body is not picked.
                var strutLoadDistributionRow = FindFirstRowContainingToken(strutLoadDistributionTable, nameof(sampleLoadDist.TrapezeLoadNumber), sampleLoadDist);

                // The clone is taken before any token is replaced, so every copy still carries the
                // placeholders; cloning after the first row is filled would copy its values.
                var publicationPartnerCopyTemplate = (TableRow)strutLoadDistributionRow.CloneNode(true);

                foreach(var strutLoadDist in loadDistributionList) {
                    var newRow = strutLoadDistributionRow;

                    //we don't need to clone the first one it is already there.
                    if(strutLoadDist != loadDistributionList.First()) {
                        // Entries after the first get a fresh clone appended to the end of the
                        // table, so with three loads the existing row takes load 1 and two
                        // appended rows take loads 2 and 3. The check compares references, so only
                        // objects other than the first get a new row.
                        newRow = (TableRow)publicationPartnerCopyTemplate.CloneNode(true);
                        strutLoadDistributionTable.AppendChild(newRow);
                    }

                    // The replacement searches the whole body rather than newRow, so rows filled
                    // on earlier passes must no longer hold the placeholder for the values to land
                    // in the newest row; the load number is an int and gets no decimal count.
                    ReplaceTokenWithValue(body, nameof(strutLoadDist.TrapezeLoadNumber), strutLoadDist, strutLoadDist.TrapezeLoadNumber);
                    ReplaceTokenWithValue(body, nameof(strutLoadDist.TrapezeLoadLocation), strutLoadDist, strutLoadDist.TrapezeLoadLocation, 2);
                    ReplaceTokenWithValue(body, nameof(strutLoadDist.TrapezeLoadWeight), strutLoadDist, strutLoadDist.TrapezeLoadWeight, 2);
                }
            }
            //Remove the template row if there are no trapeze loads
            else {
                // A blank instance is created only so its tokens can locate the template table and
                // row.
                var loadDist = new StrutLoadDistribution();
                var strutLoadDistributionTable = FindFirstTableContainingToken(body, nameof(loadDist.TrapezeLoadNumber), loadDist);
                // Only the template row is removed; the rest of the table stays in the section.
                FindFirstRowContainingToken(strutLoadDistributionTable, nameof(loadDist.TrapezeLoadNumber), loadDist).Remove();
            }
        }
    }

    /// <summary>
    /// Holds one row of the trapeze load table; its three tokens must all sit in the single
    /// template row that SetTrapezeLoadTable clones.
    /// </summary>
    internal class StrutLoadDistribution {
        [ReportToken("[trapeze.load.number]")]
        public int TrapezeLoadNumber { get; set; }

        [ReportToken("[trapeze.load.location]")]
        public double TrapezeLoadLocation { get; set; }

        [ReportToken("[trapeze.load.weight]")]
        public double TrapezeLoadWeight { get; set; }
    }
}
