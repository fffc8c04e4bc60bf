/*
 * Builds the member-tension section of the engineering report by copying a Word template into
 * memory, filling its ReportToken placeholders and returning the saved package bytes. Member
 * tension and design tensile strength are always written. The area, strength and safety-factor
 * rows are either all filled or all removed, depending on whether any of six input values is
 * negative. In the removal case, rows matching the ^Pn pattern are removed as well. A design ratio
 * above 1.0 turns "≤" into ">" in the ratio's table before that token is filled.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using DocumentFormat.OpenXml.Packaging;
using SydeNor.Data;

namespace MelleVik.HELPERS.Reports.EngineeringReport
{
    internal class MemberTensionCheck : SectionBase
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

        public override byte[] BuildSectionData()
        {
            byte[] ret = null;
            using (var stream = new MemoryStream())
            {
                var templateBytes = ReadAllBytes(GlobalSettings.Instance.EngineeringReportPath.SectionMemberCheckCalculationMemberTension);
                stream.Write(templateBytes, 0, templateBytes.Length);

                using (var doc = WordprocessingDocument.Open(stream, true))
                {
                    var body = doc.MainDocumentPart.Document.Body;

                    ReplaceTokenWithValue(body, nameof(MemberTension), this, MemberTension, 2);
                    ReplaceTokenWithValue(body, nameof(DesignTensileStrength), this, DesignTensileStrength, 2);

                    double[] values = { GrossArea, NetArea, ShearLagFactor, EffectiveNetArea, Yieldstrength, UltimateYieldstrength };
                    // Only the two areas, the shear lag factor, the effective net area and the two
                    // strengths are tested. The safety factors are not tested, yet their rows
                    // follow the same outcome. Zero counts as non-negative, so a value of 0 is
                    // printed.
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
                        RemoveTableRowContainingToken(body, nameof(AllowableSafetyFactor2), this);
                        // Besides the eight token rows, rows matched by the anchored ^Pn pattern
                        // are dropped, so the match must start with "Pn". Example: a NetArea of -1
                        // removes all of these and leaves the tension, design strength and ratio
                        // rows.
                        RemoveTableRowMatchingRegularExpression(body, new Regex(@"^Pn"));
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

                    // The sign flips strictly above 1.0. The table search needs the unreplaced
                    // token, so it has to run before the ratio is filled below.
                    if (DesignProofTensionRatio > 1.0)
                    {
                        var proofTensionTable = FindFirstTableContainingToken(body, nameof(DesignProofTensionRatio), this);

                        if (proofTensionTable != null)
                        {
                            ReplaceTextWithValue(proofTensionTable, "≤", ">", true);
                        }
                    }

                    ReplaceTokenWithValue(body, nameof(DesignProofTensionRatio), this, DesignProofTensionRatio, 2);

                    // Closing saves the edits into the stream before ToArray copies it out.
                    doc.Close();
                }

                ret = stream.ToArray();
            }

            return ret;
        }
    }
}
