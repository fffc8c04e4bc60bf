using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using SydeNor.Data;
using SydeNor.Reporting;
using MelleVik.HELPERS.Reports;
using System.IO;
using System.Linq;

namespace MelleVik.HELPERS.Reports.EngineeringReport
{
    /// <summary>
    /// A class to represent Rod Buckling Check section of Engineering Report.
    /// </summary>
    /// <remarks>
    /// The RodBucklingCheck class is a type of SectionBase when is responsible for
    /// converting properties and fields defined here into tokens which can be found
    /// in templates used to build Engineering Report.
    /// </remarks>
    internal class RodBucklingCheck : SectionBase
    {
        /// <summary>
        /// Gets or sets the member compression.
        /// </summary>
        /// <value>
        /// The member compression.
        /// </value>
        [ReportToken("[member.compression]")]
        public double MemberCompression { get; set; }

        /// <summary>
        /// Gets or sets the member length.
        /// </summary>
        /// <value>
        /// The member length.
        /// </value>
        [ReportToken("[member.length]")]
        public double MemberLength { get; set; }

        /// <summary>
        /// Gets or sets the effective length factor.
        /// </summary>
        /// <value>
        /// The effective length factor.
        /// </value>
        [ReportToken("[effective.factor]")]
        public double EffectiveLengthFactor { get; set; }

        /// <summary>
        /// Gets or sets the Number of Stiffeners.
        /// </summary>
        /// <value>
        /// The Number of Stiffeners.
        /// </value>
        [ReportToken("[number.stiffeners]")]
        public int NumberStiffeners { get; set; }

        /// <summary>
        /// Gets or sets the member gross area.
        /// </summary>
        /// <value>
        /// The member gross area.
        /// </value>
        [ReportToken("[member.gross.area]")]
        public double MemberGrossArea { get; set; }


        /// <summary>
        /// Gets or sets the member net area.
        /// </summary>
        /// <value>
        /// The member net area.
        /// </value>
        [ReportToken("[member.net.area]")]
        public double MemberNetArea { get; set; }

        /// <summary>
        /// Gets or sets the least moment ofinertia.
        /// </summary>
        /// <value>
        /// The least moment ofinertia.
        /// </value>
        [ReportToken("[least.moment.inertia]")]
        public double LeastMomentofInertia { get; set; }

        /// <summary>
        /// Gets or sets the yield strength.
        /// </summary>
        /// <value>
        /// The yield strength.
        /// </value>
        [ReportToken("[yield.strength]")]
        public double YieldStrength { get; set; }

        /// <summary>
        /// Gets or sets the youngs modulus.
        /// </summary>
        /// <value>
        /// The youngs modulus.
        /// </value>
        [ReportToken("[youngs.modulus]")]
        public double YoungsModulus { get; set; }

        /// <summary>
        /// Gets or sets the distance to first stiffener.
        /// </summary>
        /// <value>
        /// The distance to first stiffener.
        /// </value>
        [ReportToken("[first.stiffener.distance]")]
        public double DistanceToFirstStiffener { get; set; }

        /// <summary>
        /// Gets or sets the radius of gyration.
        /// </summary>
        /// <value>
        /// The radius of gyration.
        /// </value>
        [ReportToken("[radius.gyration]")]
        public double RadiusOfGyration { get; set; }

        /// <summary>
        /// Gets or sets the member unbraced length.
        /// </summary>
        /// <value>
        /// The member unbraced length.
        /// </value>
        [ReportToken("[member.unbraced.length]")]
        public double MemberUnbracedLength { get; set; }

        /// <summary>
        /// Gets or sets the elastic buckling stress.
        /// </summary>
        /// <value>
        /// The elastic buckling stress.
        /// </value>
        [ReportToken("[elastic.buckling.stress]")]
        public double ElasticBucklingStress { get; set; }

        /// <summary>
        /// Gets or sets the critical stress high ratio.
        /// </summary>
        /// <value>
        /// The critical stress high ratio.
        /// </value>
        [ReportToken("[critical.stress.high]")]
        public double CriticalStressHighRatio { get; set; }

        /// <summary>
        /// Gets or sets the critical stress low ratio.
        /// </summary>
        /// <value>
        /// The critical stress low ratio.
        /// </value>
        [ReportToken("[critical.stress.low]")]
        public double CriticalStressLowRatio { get; set; }

        /// <summary>
        /// Gets or sets the nominal compressive strength.
        /// </summary>
        /// <value>
        /// The nominal compressive strength.
        /// </value>
        [ReportToken("[nominal.compressive.strength]")]
        public double NominalCompressiveStrength { get; set; }

        /// <summary>
        /// Gets or sets the allowable safety factor.
        /// </summary>
        /// <value>
        /// The allowable safety factor.
        /// </value>
        [ReportToken("[allowable.safety.factor]")]
        public double AllowableSafetyFactor { get; set; }


        /// <summary>
        /// Gets or sets the design compressive strength.
        /// </summary>
        /// <value>
        /// The design compressive strength.
        /// </value>
        [ReportToken("[design.compressive.strength]")]
        public double DesignCompressiveStrength { get; set; }

        /// <summary>
        /// Gets or sets the design proof compression ratio.
        /// </summary>
        /// <value>
        /// The design proof ratio.
        /// </value>
        [ReportToken("[design.proof.compression.ratio]")]
        public double DesignProofCompressionRatio { get; set; }
        
        /// <summary>
        /// Gets or sets the hanger side.
        /// </summary>
        /// <value>
        /// The hanger side.
        /// </value>
        [ReportToken("[hanger.side]")]
        public string HangerSide { get; set; }

        /// <summary>
        /// Build the Engineering Report section data.
        /// </summary>
        /// <returns></returns>
        public override byte[] BuildSectionData()
        {
            // This holds the finished section bytes outside the using block, so they can be
            // returned after the stream is disposed.
            byte[] mergedStream = null;

            using (MemoryStream tempStream = new MemoryStream())
            {
                // convert template into bytes stored in stream
                var data = ReadAllBytes(GlobalSettings.Instance.EngineeringReportPath.SectionMemberCheckCalculationHangerRodBuckling);

                // write bytes to stream
                tempStream.Write(data, 0, data.Length);

                // replace tokens in the resulting document
                using (var wordDocument = DocumentFormat.OpenXml.Packaging.WordprocessingDocument.Open(tempStream, true))
                {
                    Body body = wordDocument.MainDocumentPart.Document.Body;
                    // HangerSide is a string, so it goes in without formatting. A null value gives
                    // an empty entry, by whatever rule ReplaceTokenWithValue follows.
                    ReplaceTokenWithValue(body, "HangerSide", this, HangerSide);
                    ReplaceTokenWithValue(body, "MemberCompression", this, MemberCompression, decimalPlaces: 2);
                    ReplaceTokenWithValue(body, "MemberLength", this, MemberLength, decimalPlaces: 2);
                    ReplaceTokenWithValue(body, "EffectiveLengthFactor", this, EffectiveLengthFactor, decimalPlaces: 2);
                    // NumberStiffeners is an integer and is written without a decimalPlaces
                    // argument.
                    ReplaceTokenWithValue(body, "NumberStiffeners", this, NumberStiffeners);
                    // Areas keep four decimals. For example, 0.06012 appears as 0.0601.
                    ReplaceTokenWithValue(body, "MemberGrossArea", this, MemberGrossArea, decimalPlaces: 4);
                    ReplaceTokenWithValue(body, "MemberNetArea", this, MemberNetArea, decimalPlaces: 4);
                    // The least moment of inertia keeps six decimals, since rod values are small.
                    // For example, 0.00028712 appears as 0.000287.
                    ReplaceTokenWithValue(body, "LeastMomentofInertia", this, LeastMomentofInertia, decimalPlaces: 6);
                    ReplaceTokenWithValue(body, "YieldStrength", this, YieldStrength, decimalPlaces: 2);
                    ReplaceTokenWithValue(body, "YoungsModulus", this, YoungsModulus, decimalPlaces: 2);
                    ReplaceTokenWithValue(body, "DistanceToFirstStiffener", this, DistanceToFirstStiffener, decimalPlaces: 2);
                    ReplaceTokenWithValue(body, "RadiusOfGyration", this, RadiusOfGyration, decimalPlaces: 4);
                    ReplaceTokenWithValue(body, "MemberUnbracedLength", this, MemberUnbracedLength, decimalPlaces: 2);
                    ReplaceTokenWithValue(body, "ElasticBucklingStress", this, ElasticBucklingStress, decimalPlaces: 2);

                    // if stress ratio <= 2.25 use the high ratio critical stress otherwise use the low ratio one
                    if (IsHighStressRatio())
                    {
                        ReplaceTokenWithValue(body, "CriticalStressHighRatio", this, CriticalStressHighRatio, decimalPlaces: 2);
                        RemoveTableRowContainingToken(body, "CriticalStressLowRatio", this);
                    }
                    else // low ratio
                    {
                        ReplaceTokenWithValue(body, "CriticalStressLowRatio", this, CriticalStressLowRatio, decimalPlaces: 2);
                        RemoveTableRowContainingToken(body, "CriticalStressHighRatio", this);
                    }

                    ReplaceTokenWithValue(body, "NominalCompressiveStrength", this, NominalCompressiveStrength, decimalPlaces: 2);
                    ReplaceTokenWithValue(body, "AllowableSafetyFactor", this, AllowableSafetyFactor, decimalPlaces: 2);
                    ReplaceTokenWithValue(body, "DesignCompressiveStrength", this, DesignCompressiveStrength, decimalPlaces: 2);

                    // If value is too big, replace the ratio symbol before replacing the token with
                    if (DesignProofCompressionRatio > 1)
                    {
                        // The search is limited to the table holding the ratio token, so other ≤
                        // signs in the document stay as they are.
                        var resultTable = FindFirstTableContainingToken(body, "DesignProofCompressionRatio", this);
                        if (resultTable != null)
                        {
                            // When the ratio exceeds 1, the "≤" in that table is changed to ">".
                            // For example, a ratio of 1.15 then reads "> 1". This must run before
                            // the token is replaced, because the table is located by searching for
                            // the token.
                            ReplaceTextWithValue(resultTable, "\u2264", ">", true);
                        }
                    }

                    // The ratio is filled after the symbol swap, since the swap finds its table
                    // through this token.
                    ReplaceTokenWithValue(body, "DesignProofCompressionRatio", this, DesignProofCompressionRatio, decimalPlaces: 2);

                    wordDocument.Close();
                }

                // ToArray is called after the document is closed so that the edits are included.
                mergedStream = tempStream.ToArray();
            }

            return mergedStream;
        }

        /// <summary>
        /// Determines whether [is high stress ratio].
        /// </summary>
        /// <returns></returns>
        private bool IsHighStressRatio()
        {
            double yieldStrength = YieldStrength;
            double elasticBucklingStress = ElasticBucklingStress;
            // The ratio starts at MaxValue, so a zero or negative elastic buckling stress counts
            // as a low ratio. This avoids dividing by zero and selects the low-ratio formula.
            double stressRatio = double.MaxValue;
            if (elasticBucklingStress > 0)
            {
                // For example, Fy = 36 and Fe = 20 give a ratio of 1.8. That is at most 2.25, so
                // the high-ratio critical stress applies.
                stressRatio = yieldStrength / elasticBucklingStress;
            }
            // A ratio of exactly 2.25 counts as a high ratio, so it selects the high-ratio
            // critical stress.
            return stressRatio <= 2.25;

        }
    }
}
