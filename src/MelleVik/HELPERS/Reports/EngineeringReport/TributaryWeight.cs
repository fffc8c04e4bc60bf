/*
 * Fills the tributary-weight section of the report from a Word template. Each of the four weights
 * that is positive is written in, and the table row of each one that is not is removed. The
 * constructor sets nothing, so values arrive only through the public setters before
 * BuildSectionData runs. Any weight left unset stays 0 and loses its row, and no unit conversion
 * is applied here.
 */
using MelleVik.HELPERS.Reports.Models.EngineeringInfo;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using System.IO;

namespace MelleVik.HELPERS.Reports.EngineeringReport
{
    internal class TributaryWeight : SectionBase
    {
        /// <summary>
        /// All four weights default to 0, which BuildSectionData treats as absent.
        /// </summary>
        [ReportToken("[tributary.weight.trans]")]
        public double TributaryWeightTransverse { get; set; }

        [ReportToken("[tributary.weight.long]")]
        public double TributaryWeightLongitudinal { get; set; }

        [ReportToken("[tributary.weight.long.left]")]
        public double TributaryWeightLongitudinalLeft { get; set; }

        [ReportToken("[tributary.weight.long.right]")]
        public double TributaryWeightLongitudinalRight { get; set; }

        public TributaryWeight()
        {
        }

        public override byte[] BuildSectionData()
        {
            // The template bytes are copied into a new, growable MemoryStream so the package can
            // be saved back at a larger size.
            using (MemoryStream memoryStreamOutput = new MemoryStream())
            {
                byte[] sourceDocument = ReadAllBytes(SydeNor.Data.GlobalSettings.Instance.EngineeringReportPath.SectionTributaryWeightForEachHangerOrBrace);
                memoryStreamOutput.Write(sourceDocument, 0, sourceDocument.Length);
                using (WordprocessingDocument documentSection = WordprocessingDocument.Open(memoryStreamOutput, true))
                {
                    Body body = documentSection.MainDocumentPart.Document.Body;
                    // Only strictly positive values are printed; 0, negatives and NaN all fail
                    // this test. For example, a transverse weight of 0 drops its row, while 12.5
                    // replaces the token.
                    if (TributaryWeightTransverse > 0)
                    {
                        ReplaceTokenWithValue(body, nameof(TributaryWeightTransverse), this, TributaryWeightTransverse);
                    }
                    else
                    {
                        RemoveTableRowContainingToken(body, nameof(TributaryWeightTransverse), this);
                    }

                    if (TributaryWeightLongitudinal > 0)
                    {
                        ReplaceTokenWithValue(body, nameof(TributaryWeightLongitudinal), this, TributaryWeightLongitudinal);
                    }
                    else
                    {
                        RemoveTableRowContainingToken(body, nameof(TributaryWeightLongitudinal), this);
                    }

                    if (TributaryWeightLongitudinalLeft > 0)
                    {
                        ReplaceTokenWithValue(body, nameof(TributaryWeightLongitudinalLeft), this, TributaryWeightLongitudinalLeft);
                    }
                    else
                    {
                        RemoveTableRowContainingToken(body, nameof(TributaryWeightLongitudinalLeft), this);
                    }

                    if (TributaryWeightLongitudinalRight > 0)
                    {
                        ReplaceTokenWithValue(body, nameof(TributaryWeightLongitudinalRight), this, TributaryWeightLongitudinalRight);
                    }
                    else
                    {
                        RemoveTableRowContainingToken(body, nameof(TributaryWeightLongitudinalRight), this);
                    }

                    // Close saves the edits into the stream, which must happen before ToArray
                    // copies it out.
                    documentSection.Close();
                }

                return memoryStreamOutput.ToArray();
            }
        }
    }
}
