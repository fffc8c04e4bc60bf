/*
 * Builds the hanger-rod tension section of the engineering report from its own Word template,
 * filling ReportToken placeholders in the document body and returning the saved package bytes. If
 * any of the eight area, strength or safety-factor inputs is negative, all of their rows are
 * removed instead of filled. The hanger side text, member tension and design tensile strength are
 * written next. A design ratio above 1.0 then changes "≤" to ">" in the ratio's table before the
 * ratio itself is filled.
 */
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using SydeNor.Data;

namespace MelleVik.HELPERS.Reports.EngineeringReport
{
    internal class RodTensionCheck : SectionBase
    {
        [ReportToken("[member.tension]")]
        public double MemberTension { get; set; }

        [ReportToken("[member.gross.area]")]
        public double GrossArea { get; set; }

        [ReportToken("[member.net.area]")]
        public double NetArea { get; set; }

        [ReportToken("[shear.lag.factor]")]
        public double ShearLagFactor { get; set; }

        [ReportToken("[member.effective.net.area]")]
        public double EffectiveNetArea { get; set; }
        [ReportToken("[yield.strength]")]
        public double Yieldstrength { get; set; }

        [ReportToken("[ultimate.yield.strength]")]
        public double UltimateYieldstrength { get; set; }

        [ReportToken("[allowable.safety.factor.1]")]
        public double AllowableSafetyFactor1 { get; set; }

        [ReportToken("[allowable.safety.factor.2]")]
        public double AllowableSafetyFactor2 { get; set; }

        [ReportToken("[design.tensile.strength]")]
        public double DesignTensileStrength { get; set; }

        [ReportToken("[design.proof.tension.ratio]")]
        public double DesignProofTensionRatio { get; set; }

        [ReportToken("[hanger.side]")]
        public string HangerSide { get; set; }


        public override byte[] BuildSectionData()
        {
            byte[] ret = null;
            using (var stream = new MemoryStream())
            {
                // The template is copied into an expandable MemoryStream so that the package can
                // be opened for editing and saved back into the same stream.
                var templateBytes = ReadAllBytes(GlobalSettings.Instance.EngineeringReportPath.SectionMemberCheckCalculationHangerRodTension);
                stream.Write(templateBytes, 0, templateBytes.Length);

                using (var doc = WordprocessingDocument.Open(stream, true))
                {
                    var body = doc.MainDocumentPart.Document.Body;

                    double[] values = { GrossArea, NetArea, ShearLagFactor, EffectiveNetArea, Yieldstrength, UltimateYieldstrength, AllowableSafetyFactor1, AllowableSafetyFactor2 };
                    // Unlike the member tension check, this test includes the two safety factors.
                    // So AllowableSafetyFactor2 = -1 on its own removes all eight rows, while zero
                    // passes and is printed.
                    bool anyNegative = values.Any(field => field < 0);

                    if (anyNegative)
                    {
                        RemoveTableRowContainingToken(body, nameof(GrossArea), this);
                        RemoveTableRowContainingToken(body, nameof(NetArea), this);
                        RemoveTableRowContainingToken(body, nameof(ShearLagFactor), this);
                        RemoveTableRowContainingToken(body, nameof(EffectiveNetArea), this);
                        RemoveTableRowContainingToken(body, nameof(Yieldstrength), this);
                        RemoveTableRowContainingToken(body, nameof(UltimateYieldstrength), this);
                        RemoveTableRowContainingToken(body, nameof(AllowableSafetyFactor1), this);
                        // No rows are removed by pattern here; only the eight token rows go.
                        RemoveTableRowContainingToken(body, nameof(AllowableSafetyFactor2), this);
                    }
                    else
                    {
                        ReplaceTokenWithValue(body, nameof(GrossArea), this, GrossArea, 4);
                        ReplaceTokenWithValue(body, nameof(NetArea), this, NetArea, 4);
                        ReplaceTokenWithValue(body, nameof(ShearLagFactor), this, ShearLagFactor, 2);
                        ReplaceTokenWithValue(body, nameof(EffectiveNetArea), this, EffectiveNetArea, 4);
                        ReplaceTokenWithValue(body, nameof(Yieldstrength), this, Yieldstrength, 2);
                        ReplaceTokenWithValue(body, nameof(UltimateYieldstrength), this, UltimateYieldstrength, 2);
                        ReplaceTokenWithValue(body, nameof(AllowableSafetyFactor1), this, AllowableSafetyFactor1, 2);
                        ReplaceTokenWithValue(body, nameof(AllowableSafetyFactor2), this, AllowableSafetyFactor2, 2);
                    }

                    // HangerSide is a string and is passed without the numeric argument that the
                    // other calls take. It is written after the branch, whichever way the branch
                    // went.
                    ReplaceTokenWithValue(body, nameof(HangerSide), this, HangerSide);
                    ReplaceTokenWithValue(body, nameof(MemberTension), this, MemberTension, 2);
                    ReplaceTokenWithValue(body, nameof(DesignTensileStrength), this, DesignTensileStrength, 2);

                    // The sign flips strictly above 1.0, so exactly 1.0 keeps "≤". The table is
                    // located by the unfilled ratio token, so this step must precede the ratio
                    // replacement below.
                    if (DesignProofTensionRatio > 1.0)
                    {
                        var proofTensionTable = FindFirstTableContainingToken(body, nameof(DesignProofTensionRatio), this);

                        if (proofTensionTable != null)
                        {
                            ReplaceTextWithValue(proofTensionTable, "≤", ">", true);
                        }
                    }

                    ReplaceTokenWithValue(body, nameof(DesignProofTensionRatio), this, DesignProofTensionRatio, 2);

                    // Closing saves the edits into the stream before ToArray copies the bytes out.
                    doc.Close();
                }

                ret = stream.ToArray();
            }

            return ret;
        }
    }
}
