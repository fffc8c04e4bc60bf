/*
 * Fills the member-buckling section of the engineering report from a Word template. The template
 * bytes are copied into memory and opened as an editable WordprocessingDocument, and each
 * ReportToken placeholder in the body is replaced with the matching property value through the
 * SectionBase helpers. IsHighStressRatio decides which of the two critical-stress rows survives. A
 * design ratio above 1.0 flips the comparison sign in its table before that ratio's own token is
 * filled. The edited package is closed and its bytes are returned, so every property must be set
 * before BuildSectionData is called.
 */
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using SydeNor.Data;

namespace MelleVik.HELPERS.Reports.EngineeringReport
{
    internal class MemberBucklingCheck : SectionBase
    {
        [ReportToken(("[member.compression]"))]
        public double MemberCompression { get; set; }

        [ReportToken("[member.length]")]
        public double MemberLength { get; set; }

        [ReportToken("[effective.factor]")]
        public double EffectiveLengthFactor { get; set; }

        [ReportToken("[number.stiffeners]")]
        public double NumberOfStiffeners { get; set; }

        [ReportToken("[member.gross.area]")]
        public double GrossArea { get; set; }

        [ReportToken("[member.net.area]")]
        public double NetArea { get; set; }

        [ReportToken("[least.moment.inertia]")]
        public double LeastMomentOfInertia { get; set; }

        [ReportToken("[yield.strength]")]
        public double YieldStrength { get; set; }

        [ReportToken("[youngs.modulus]")]
        public double YoungsModulus { get; set; }

        [ReportToken("[first.stiffener.distance]")]
        public double DistancetoFirstStiffener { get; set; }

        [ReportToken("[radius.gyration]")]
        public double RadiusOfGyration { get; set; }

        [ReportToken("[elastic.buckling.stress]")]
        public double ElasticBucklingStress { get; set; }

        [ReportToken("[critical.stress.high]")]
        public double CriticalStressHighRatio { get; set; }

        [ReportToken("[critical.stress.low]")]
        public double CriticalStressLowRatio { get; set; }

        [ReportToken("[nominal.compressive.strength]")]
        public double NominalCompressiveStrength { get; set; }

        [ReportToken("[allowable.safety.factor]")]
        public double AllowableSafetyFactor { get; set; }

        [ReportToken("[design.compressive.strength]")]
        public double DesignCompressiveStrength { get; set; }

        [ReportToken("[design.proof.compression.ratio]")]
        public double DesignProofCompressionRatio { get; set; }


        public override byte[] BuildSectionData()
        {
            byte[] ret = null;
            using (var stream = new MemoryStream())
            {
                var templateBytes = ReadAllBytes(GlobalSettings.Instance.EngineeringReportPath.SectionMemberCheckCalculationMemberBuckling);
                // The bytes are copied into an empty MemoryStream instead of wrapping the array,
                // because a stream built over a fixed array cannot grow when the edited package is
                // saved back into it.
                stream.Write(templateBytes, 0, templateBytes.Length);

                using (var doc = WordprocessingDocument.Open(stream, true))
                {
                    var body = doc.MainDocumentPart.Document.Body;

                    // The property name and this instance together select the placeholder to fill.
                    // The last argument is 4 for the areas, the inertia and the radius of
                    // gyration, and 2 for everything else.
                    ReplaceTokenWithValue(body, nameof(MemberCompression), this, MemberCompression, 2);
                    ReplaceTokenWithValue(body, nameof(MemberLength), this, MemberLength, 2);
                    ReplaceTokenWithValue(body, nameof(EffectiveLengthFactor), this, EffectiveLengthFactor, 2);
                    ReplaceTokenWithValue(body, nameof(NumberOfStiffeners), this, NumberOfStiffeners, 2);
                    ReplaceTokenWithValue(body, nameof(GrossArea), this, GrossArea, 4);
                    ReplaceTokenWithValue(body, nameof(NetArea), this, NetArea, 4);
                    ReplaceTokenWithValue(body, nameof(LeastMomentOfInertia), this, LeastMomentOfInertia, 4);
                    ReplaceTokenWithValue(body, nameof(YieldStrength), this, YieldStrength, 2);
                    ReplaceTokenWithValue(body, nameof(YoungsModulus), this, YoungsModulus, 2);
                    ReplaceTokenWithValue(body, nameof(DistancetoFirstStiffener), this, DistancetoFirstStiffener, 2);
                    ReplaceTokenWithValue(body, nameof(RadiusOfGyration), this, RadiusOfGyration, 4);
                    ReplaceTokenWithValue(body, nameof(ElasticBucklingStress), this, ElasticBucklingStress, 2);
                    // Exactly one critical-stress row stays. Either the high-ratio value is
                    // written and the low-ratio row is removed, or the other way round.
                    if (IsHighStressRatio())
                    {
                        ReplaceTokenWithValue(body, nameof(CriticalStressHighRatio), this, CriticalStressHighRatio, 2);

                        RemoveTableRowContainingToken(body, nameof(CriticalStressLowRatio), this);
                    }
                    else
                    {
                        ReplaceTokenWithValue(body, nameof(CriticalStressLowRatio), this, CriticalStressLowRatio, 2);

                        RemoveTableRowContainingToken(body, nameof(CriticalStressHighRatio), this);
                    }
                    ReplaceTokenWithValue(body, nameof(NominalCompressiveStrength), this, NominalCompressiveStrength, 2);
                    ReplaceTokenWithValue(body, nameof(AllowableSafetyFactor), this, AllowableSafetyFactor, 2);
                    ReplaceTokenWithValue(body, nameof(DesignCompressiveStrength), this, DesignCompressiveStrength, 2);

                    // The sign flips only above 1.0, so 1.07 shows ">" while exactly 1.0 keeps
                    // "≤". The table is found by the unfilled token, so this step must come before
                    // the ratio is written below.
                    if (DesignProofCompressionRatio > 1.0)
                    {
                        var proofTensionTable = FindFirstTableContainingToken(body, nameof(DesignProofCompressionRatio), this);

                        if (proofTensionTable != null)
                        {
                            ReplaceTextWithValue(proofTensionTable, "≤", ">", true);
                        }
                    }

                    ReplaceTokenWithValue(body, nameof(DesignProofCompressionRatio), this, DesignProofCompressionRatio, 2);

                    // Closing saves the edited parts into the stream. ToArray then copies the
                    // whole package regardless of the stream's position.
                    doc.Close();
                }

                ret = stream.ToArray();
            }

            return ret;
        }

        /// <summary>
        /// Determines whether the ratio of yield strength to elastic buckling stress is at most 2.25.
        /// </summary>
        private bool IsHighStressRatio()
        {
            var yieldStrength = YieldStrength;
            var ebs = ElasticBucklingStress;
            // Starting at double.MaxValue lets a zero or negative buckling stress skip the
            // division and count as a low ratio.
            var ratio = double.MaxValue;

            if (ebs > 0)
            {
                ratio = yieldStrength / ebs;
            }

            // Example: yield 50 over buckling stress 25 gives 2.0, which is within 2.25, so the
            // result is true; over 20 it gives 2.5, so the result is false.
            return ratio <= 2.25;
        }
    }
}
