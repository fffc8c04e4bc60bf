/*
 * Turns one seismic support calculation result into a filled-in Word section for the engineering
 * report. The constructor copies values from the source info object, converting each force from
 * kilograms to pounds mass and each angle by 180/π into degrees. Any optional value the source
 * lacks is left as null. BuildSectionData then loads a Word template from the configured path,
 * writes each stored value into it through helpers inherited from SectionBase, and returns the
 * edited document as bytes. Optional values and required ones use different helper calls, so a
 * value that changes between nullable and required must change in both methods.
 */
using BradeLia.Maths.Units;

using SydeNor.Data;

using MelleVik.HELPERS.Reports.Models.EngineeringInfo;

using System.IO;
using System.Linq;

namespace MelleVik.HELPERS.Reports.EngineeringReport
{
    /// <summary>
    /// Holds the converted figures as properties, each tagged with a ReportToken text in the shpb
    /// family; the constructor fills them from the source info before BuildSectionData reads them.
    /// </summary>
    internal class SinglePerpendicularBraceLayout : SectionBase
    {
        /// <summary>
        /// Brace angles, one per side, stored in degrees; each stays null when the source had no
        /// value for that side, because the constructor only assigns present values.
        /// </summary>
        [ReportToken("[shpb.theta.trans.left]")]
        public double? ThetaTransLeft { get; set; }

        [ReportToken("[shpb.theta.trans.right]")]
        public double? ThetaTransRight { get; set; }

        [ReportToken("[shpb.theta.long.front]")]
        public double? ThetaLongFront { get; set; }

        [ReportToken("[shpb.theta.long.back]")]
        public double? ThetaLongBack { get; set; }

        /// <summary>
        /// Required and copied as-is with no unit conversion, so it always has a value; it is
        /// written to the template with 2 as the digit argument.
        /// </summary>
        [ReportToken("[shpb.anchor.prying.factor]")]
        public double AnchorPryingFactor { get; set; }

        /// <summary>
        /// Brace forces in pounds mass after conversion, split by direction, tension or
        /// compression, and side; any that the source left empty stays null.
        /// </summary>
        [ReportToken("[shpb.brace.trans.tension.left]")]
        public double? BraceTransTensionLeft { get; set; }

        [ReportToken("[shpb.brace.trans.compression.left]")]
        public double? BraceTransCompressionLeft { get; set; }

        [ReportToken("[shpb.brace.trans.tension.right]")]
        public double? BraceTransTensionRight { get; set; }

        [ReportToken("[shpb.brace.trans.compression.right]")]
        public double? BraceTransCompressionRight { get; set; }

        [ReportToken("[shpb.brace.long.tension.front]")]
        public double? BraceLongTensionFront { get; set; }

        [ReportToken("[shpb.brace.long.compression.front]")]
        public double? BraceLongCompressionFront { get; set; }

        [ReportToken("[shpb.brace.long.tension.back]")]
        public double? BraceLongTensionBack { get; set; }

        [ReportToken("[shpb.brace.long.compression.back]")]
        public double? BraceLongCompressionBack { get; set; }

        /// <summary>
        /// Anchor forces in pounds mass, one tension and one shear value per side; these follow the
        /// same null rule as the brace forces.
        /// </summary>
        [ReportToken("[shpb.anchor.tension.left]")]
        public double? AnchorTensionLeft { get; set; }

        [ReportToken("[shpb.anchor.shear.left]")]
        public double? AnchorShearLeft { get; set; }

        [ReportToken("[shpb.anchor.tension.right]")]
        public double? AnchorTensionRight { get; set; }

        [ReportToken("[shpb.anchor.shear.right]")]
        public double? AnchorShearRight { get; set; }

        [ReportToken("[shpb.anchor.tension.front]")]
        public double? AnchorTensionFront { get; set; }

        [ReportToken("[shpb.anchor.shear.front]")]
        public double? AnchorShearFront { get; set; }

        [ReportToken("[shpb.anchor.tension.back]")]
        public double? AnchorTensionBack { get; set; }

        [ReportToken("[shpb.anchor.shear.back]")]
        public double? AnchorShearBack { get; set; }

        /// <summary>
        /// HangerRodTension and HangerAnchorTension are non-nullable and always converted, while
        /// HangerRodCompression is optional like the brace and anchor values.
        /// </summary>
        [ReportToken("[shpb.hanger.rod.tension]")]
        public double HangerRodTension { get; set; }

        [ReportToken("[shpb.hanger.anchor.tension]")]
        public double HangerAnchorTension { get; set; }

        [ReportToken("[shpb.hanger.rod.compression]")]
        public double? HangerRodCompression { get; set; }

        /// <summary>
        /// Reads every value from seismicSupportInfo once, so the object must not be null; its
        /// members are dereferenced directly, with no check.
        /// </summary>
        public SinglePerpendicularBraceLayout(SinglePerpendicularSeismicSupportInfo seismicSupportInfo)
        {
            // The prying factor is the only value copied without any conversion.
            this.AnchorPryingFactor = seismicSupportInfo.AnchorPryingFactor;
            // Each optional force follows the same pattern: only a present value is converted, so
            // 10 kg becomes about 22.05 lbm. An absent one leaves the property at its default
            // null, which BuildSectionData then passes on as null.
            if (seismicSupportInfo.AnchorShearBack.HasValue)
            {
                this.AnchorShearBack = seismicSupportInfo.AnchorShearBack.Value.AsWeight(BRADELIA_WeightUnits.Kilograms, BRADELIA_WeightUnits.None).ConvertTo(BRADELIA_WeightUnits.PoundsMass);
            }
            if (seismicSupportInfo.AnchorShearFront.HasValue)
            {
                this.AnchorShearFront = seismicSupportInfo.AnchorShearFront.Value.AsWeight(BRADELIA_WeightUnits.Kilograms, BRADELIA_WeightUnits.None).ConvertTo(BRADELIA_WeightUnits.PoundsMass);
            }
            if (seismicSupportInfo.AnchorShearLeft.HasValue)
            {
                this.AnchorShearLeft = seismicSupportInfo.AnchorShearLeft.Value.AsWeight(BRADELIA_WeightUnits.Kilograms, BRADELIA_WeightUnits.None).ConvertTo(BRADELIA_WeightUnits.PoundsMass);
            }
            if (seismicSupportInfo.AnchorShearRight.HasValue)
            {
                this.AnchorShearRight = seismicSupportInfo.AnchorShearRight.Value.AsWeight(BRADELIA_WeightUnits.Kilograms, BRADELIA_WeightUnits.None).ConvertTo(BRADELIA_WeightUnits.PoundsMass);
            }
            if (seismicSupportInfo.AnchorTensionBack.HasValue)
            {
                this.AnchorTensionBack = seismicSupportInfo.AnchorTensionBack.Value.AsWeight(BRADELIA_WeightUnits.Kilograms, BRADELIA_WeightUnits.None).ConvertTo(BRADELIA_WeightUnits.PoundsMass);
            }
            if (seismicSupportInfo.AnchorTensionFront.HasValue)
            {
                this.AnchorTensionFront = seismicSupportInfo.AnchorTensionFront.Value.AsWeight(BRADELIA_WeightUnits.Kilograms, BRADELIA_WeightUnits.None).ConvertTo(BRADELIA_WeightUnits.PoundsMass);
            }
            if (seismicSupportInfo.AnchorTensionLeft.HasValue)
            {
                this.AnchorTensionLeft = seismicSupportInfo.AnchorTensionLeft.Value.AsWeight(BRADELIA_WeightUnits.Kilograms, BRADELIA_WeightUnits.None).ConvertTo(BRADELIA_WeightUnits.PoundsMass);
            }
            if (seismicSupportInfo.AnchorTensionRight.HasValue)
            {
                this.AnchorTensionRight = seismicSupportInfo.AnchorTensionRight.Value.AsWeight(BRADELIA_WeightUnits.Kilograms, BRADELIA_WeightUnits.None).ConvertTo(BRADELIA_WeightUnits.PoundsMass);
            }
            if (seismicSupportInfo.BraceLongCompressionBack.HasValue)
            {
                this.BraceLongCompressionBack = seismicSupportInfo.BraceLongCompressionBack.Value.AsWeight(BRADELIA_WeightUnits.Kilograms, BRADELIA_WeightUnits.None).ConvertTo(BRADELIA_WeightUnits.PoundsMass);
            }
            if (seismicSupportInfo.BraceLongCompressionFront.HasValue)
            {
                this.BraceLongCompressionFront = seismicSupportInfo.BraceLongCompressionFront.Value.AsWeight(BRADELIA_WeightUnits.Kilograms, BRADELIA_WeightUnits.None).ConvertTo(BRADELIA_WeightUnits.PoundsMass);
            }
            if (seismicSupportInfo.BraceLongTensionBack.HasValue)
            {
                this.BraceLongTensionBack = seismicSupportInfo.BraceLongTensionBack.Value.AsWeight(BRADELIA_WeightUnits.Kilograms, BRADELIA_WeightUnits.None).ConvertTo(BRADELIA_WeightUnits.PoundsMass);
            }
            if (seismicSupportInfo.BraceLongTensionFront.HasValue)
            {
                this.BraceLongTensionFront = seismicSupportInfo.BraceLongTensionFront.Value.AsWeight(BRADELIA_WeightUnits.Kilograms, BRADELIA_WeightUnits.None).ConvertTo(BRADELIA_WeightUnits.PoundsMass);
            }
            if (seismicSupportInfo.BraceTransCompressionLeft.HasValue)
            {
                this.BraceTransCompressionLeft = seismicSupportInfo.BraceTransCompressionLeft.Value.AsWeight(BRADELIA_WeightUnits.Kilograms, BRADELIA_WeightUnits.None).ConvertTo(BRADELIA_WeightUnits.PoundsMass);
            }
            if (seismicSupportInfo.BraceTransCompressionRight.HasValue)
            {
                this.BraceTransCompressionRight = seismicSupportInfo.BraceTransCompressionRight.Value.AsWeight(BRADELIA_WeightUnits.Kilograms, BRADELIA_WeightUnits.None).ConvertTo(BRADELIA_WeightUnits.PoundsMass);
            }
            if (seismicSupportInfo.BraceTransTensionLeft.HasValue)
            {
                this.BraceTransTensionLeft = seismicSupportInfo.BraceTransTensionLeft.Value.AsWeight(BRADELIA_WeightUnits.Kilograms, BRADELIA_WeightUnits.None).ConvertTo(BRADELIA_WeightUnits.PoundsMass);
            }
            if (seismicSupportInfo.BraceTransTensionRight.HasValue)
            {
                this.BraceTransTensionRight = seismicSupportInfo.BraceTransTensionRight.Value.AsWeight(BRADELIA_WeightUnits.Kilograms, BRADELIA_WeightUnits.None).ConvertTo(BRADELIA_WeightUnits.PoundsMass);
            }
            // The required hanger forces skip the HasValue check because their source members are
            // not nullable, so these properties are always set.
            this.HangerAnchorTension = seismicSupportInfo.HangerAnchorTension.AsWeight(BRADELIA_WeightUnits.Kilograms, BRADELIA_WeightUnits.None).ConvertTo(BRADELIA_WeightUnits.PoundsMass);
            if (seismicSupportInfo.HangerRodCompression.HasValue)
            {
                this.HangerRodCompression = seismicSupportInfo.HangerRodCompression.Value.AsWeight(BRADELIA_WeightUnits.Kilograms, BRADELIA_WeightUnits.None).ConvertTo(BRADELIA_WeightUnits.PoundsMass);
            }
            this.HangerRodTension = seismicSupportInfo.HangerRodTension.AsWeight(BRADELIA_WeightUnits.Kilograms, BRADELIA_WeightUnits.None).ConvertTo(BRADELIA_WeightUnits.PoundsMass);
            // Multiplying by 180/π turns a radian angle into degrees, so 0.5236 becomes about
            // 30.0. Absent angles stay null, like the optional forces.
            if (seismicSupportInfo.ThetaLongBack.HasValue)
            {
                this.ThetaLongBack = seismicSupportInfo.ThetaLongBack.Value * 57.29577951308232;
            }
            if (seismicSupportInfo.ThetaLongFront.HasValue)
            {
                this.ThetaLongFront = seismicSupportInfo.ThetaLongFront.Value * 57.29577951308232;
            }
            if (seismicSupportInfo.ThetaTransLeft.HasValue)
            {
                this.ThetaTransLeft = seismicSupportInfo.ThetaTransLeft.Value * 57.29577951308232;
            }
            if (seismicSupportInfo.ThetaTransRight.HasValue)
            {
                this.ThetaTransRight = seismicSupportInfo.ThetaTransRight.Value * 57.29577951308232;
            }
        }

        /// <summary>
        /// Produces the section as a complete Word document in bytes; it does not change the
        /// template file on disk, because all edits happen on an in-memory copy.
        /// </summary>
        public override byte[] BuildSectionData()
        {
            // The template path comes from GlobalSettings.Instance, so that setting must point at
            // a readable file before this runs.
            var templateBytes = this.ReadAllBytes(GlobalSettings.Instance.EngineeringReportPath.SectionThreadedRodOrCableCalculationSHP);
            // A MemoryStream built with the default constructor can grow as the edited package is
            // saved. One wrapped directly around templateBytes would be fixed in size.
            using (var templateStream = new MemoryStream())
            {
                templateStream.Write(templateBytes, 0, templateBytes.Length);
                // Write leaves the position at the end of the copied bytes, so it is reset to let
                // the package be read from the start.
                templateStream.Position = 0;
                // The document is opened editable so the token replacements can be saved back into
                // templateStream rather than only changed in memory.
                using (var wordDoc = DocumentFormat.OpenXml.Packaging.WordprocessingDocument.Open(templateStream, true))
                {
                    var body = wordDoc.MainDocumentPart.Document.Body;

                    // Optional values go through SetTextOrRemoveRowForNullValue with no digit
                    // count, and each name string is spelled exactly as the property passed beside
                    // it.
                    this.SetTextOrRemoveRowForNullValue(body, "ThetaTransLeft", this, this.ThetaTransLeft);
                    this.SetTextOrRemoveRowForNullValue(body, "ThetaTransRight", this, this.ThetaTransRight);
                    this.SetTextOrRemoveRowForNullValue(body, "ThetaLongBack", this, this.ThetaLongBack);
                    this.SetTextOrRemoveRowForNullValue(body, "ThetaLongFront", this, this.ThetaLongFront);
                    // Required values use ReplaceTokenWithValue with 2 as the last argument
                    // instead, matching the non-nullable properties.
                    this.ReplaceTokenWithValue(body, "AnchorPryingFactor", this, this.AnchorPryingFactor, 2);
                    this.SetTextOrRemoveRowForNullValue(body, "BraceTransTensionLeft", this, this.BraceTransTensionLeft);
                    this.SetTextOrRemoveRowForNullValue(body, "BraceTransCompressionLeft", this, this.BraceTransCompressionLeft);
                    this.SetTextOrRemoveRowForNullValue(body, "BraceTransTensionRight", this, this.BraceTransTensionRight);
                    this.SetTextOrRemoveRowForNullValue(body, "BraceTransCompressionRight", this, this.BraceTransCompressionRight);
                    this.SetTextOrRemoveRowForNullValue(body, "BraceLongTensionFront", this, this.BraceLongTensionFront);
                    this.SetTextOrRemoveRowForNullValue(body, "BraceLongCompressionFront", this, this.BraceLongCompressionFront);
                    this.SetTextOrRemoveRowForNullValue(body, "BraceLongTensionBack", this, this.BraceLongTensionBack);
                    this.SetTextOrRemoveRowForNullValue(body, "BraceLongCompressionBack", this, this.BraceLongCompressionBack);
                    this.SetTextOrRemoveRowForNullValue(body, "AnchorTensionLeft", this, this.AnchorTensionLeft);
                    this.SetTextOrRemoveRowForNullValue(body, "AnchorShearLeft", this, this.AnchorShearLeft);
                    this.SetTextOrRemoveRowForNullValue(body, "AnchorTensionRight", this, this.AnchorTensionRight);
                    this.SetTextOrRemoveRowForNullValue(body, "AnchorShearRight", this, this.AnchorShearRight);
                    this.SetTextOrRemoveRowForNullValue(body, "AnchorTensionFront", this, this.AnchorTensionFront);
                    this.SetTextOrRemoveRowForNullValue(body, "AnchorShearFront", this, this.AnchorShearFront);
                    this.SetTextOrRemoveRowForNullValue(body, "AnchorTensionBack", this, this.AnchorTensionBack);
                    this.SetTextOrRemoveRowForNullValue(body, "AnchorShearBack", this, this.AnchorShearBack);
                    this.ReplaceTokenWithValue(body, "HangerRodTension", this, this.HangerRodTension, 2);
                    this.ReplaceTokenWithValue(body, "HangerAnchorTension", this, this.HangerAnchorTension, 2);
                    this.SetTextOrRemoveRowForNullValue(body, "HangerRodCompression", this, this.HangerRodCompression);

                    // Closing the package before ToArray makes it save its changes into
                    // templateStream; reading the bytes earlier could return the unedited
                    // template.
                    wordDoc.Close();
                    // ToArray copies the whole stream regardless of its position, so the returned
                    // bytes hold the full edited document.
                    return templateStream.ToArray();
                }
            }
        }
    }
}
