/*
 * Turns one trapeze splayed-brace seismic support result into a report section. The constructor
 * copies the source info into token-tagged properties, converting weights from kilograms to
 * pounds-mass and angles from radians to degrees. BuildSectionData then loads a Word template and
 * writes each property into it. Nullable quantities stay null when the source has no value, and
 * that null is passed on to SetTextOrRemoveRowForNullValue. The non-nullable prying factor and
 * hanger tensions always go through ReplaceTokenWithValue. The build step only reads the
 * properties and never looks at the source info again, so all values must be in place before it
 * runs.
 */
using MelleVik.HELPERS.Reports.Models.EngineeringInfo;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using System.IO;
using System;
using BradeLia.Maths.Units;

namespace MelleVik.HELPERS.Reports.EngineeringReport
{
    /// <summary>
    /// Each public property carries a ReportToken attribute naming its placeholder text, and
    /// BuildSectionData identifies each one to the helpers by its property name together with this
    /// instance.
    /// </summary>
    internal class TrapezeSplayedBraceLayout : SectionBase
    {
        /// <summary>
        /// Multiplier from radians to degrees, 180/π ≈ 57.2958; for example 0.5 rad becomes about
        /// 28.65° and π/4 becomes 45° up to floating-point rounding.
        /// </summary>
        private const double radiansToDegrees = 180.0 / Math.PI;

        /// <summary>
        /// Sway angles in degrees after construction, one per front/back and left/right corner;
        /// each stays null when the source supplies none, and that null is what BuildSectionData
        /// passes to SetTextOrRemoveRowForNullValue.
        /// </summary>
        [ReportToken("[tsb.theta.horz.front.left]")]
        public double? ThetaHorzFrontLeft { get; set; }

        [ReportToken("[tsb.theta.horz.front.right]")]
        public double? ThetaHorzFrontRight { get; set; }

        [ReportToken("[tsb.theta.horz.back.left]")]
        public double? ThetaHorzBackLeft { get; set; }

        [ReportToken("[tsb.theta.horz.back.right]")]
        public double? ThetaHorzBackRight { get; set; }

        [ReportToken("[tsb.theta.vert.front.left]")]
        public double? ThetaVertFrontLeft { get; set; }

        [ReportToken("[tsb.theta.vert.front.right]")]
        public double? ThetaVertFrontRight { get; set; }

        [ReportToken("[tsb.theta.vert.back.left]")]
        public double? ThetaVertBackLeft { get; set; }

        [ReportToken("[tsb.theta.vert.back.right]")]
        public double? ThetaVertBackRight { get; set; }

        /// <summary>
        /// Copied unchanged from the source with no unit conversion, and always written as a value
        /// because it is not nullable.
        /// </summary>
        [ReportToken("[tsb.anchor.prying.factor]")]
        public double AnchorPryingFactor { get; set; }

        /// <summary>
        /// Brace diagonal tension and compression in pounds-mass, paired per corner; each stays
        /// null when the matching source value is absent.
        /// </summary>
        [ReportToken("[tsb.brace.diag.tension.front.left]")]
        public double? BraceDiagTensionFrontLeft { get; set; }

        [ReportToken("[tsb.brace.diag.compression.front.left]")]
        public double? BraceDiagCompressionFrontLeft { get; set; }

        [ReportToken("[tsb.brace.diag.tension.front.right]")]
        public double? BraceDiagTensionFrontRight { get; set; }

        [ReportToken("[tsb.brace.diag.compression.front.right]")]
        public double? BraceDiagCompressionFrontRight { get; set; }

        [ReportToken("[tsb.brace.diag.tension.back.left]")]
        public double? BraceDiagTensionBackLeft { get; set; }

        [ReportToken("[tsb.brace.diag.compression.back.left]")]
        public double? BraceDiagCompressionBackLeft { get; set; }

        [ReportToken("[tsb.brace.diag.tension.back.right]")]
        public double? BraceDiagTensionBackRight { get; set; }

        [ReportToken("[tsb.brace.diag.compression.back.right]")]
        public double? BraceDiagCompressionBackRight { get; set; }

        /// <summary>
        /// Anchor diagonal tension and shear in pounds-mass, paired per corner, with the same
        /// conversion and null rule as the brace forces above.
        /// </summary>
        [ReportToken("[tsb.anchor.diag.tension.front.left]")]
        public double? AnchorDiagTensionFrontLeft { get; set; }

        [ReportToken("[tsb.anchor.diag.shear.front.left]")]
        public double? AnchorDiagShearFrontLeft { get; set; }

        [ReportToken("[tsb.anchor.diag.tension.front.right]")]
        public double? AnchorDiagTensionFrontRight { get; set; }

        [ReportToken("[tsb.anchor.diag.shear.front.right]")]
        public double? AnchorDiagShearFrontRight { get; set; }

        [ReportToken("[tsb.anchor.diag.tension.back.left]")]
        public double? AnchorDiagTensionBackLeft { get; set; }

        [ReportToken("[tsb.anchor.diag.shear.back.left]")]
        public double? AnchorDiagShearBackLeft { get; set; }

        [ReportToken("[tsb.anchor.diag.tension.back.right]")]
        public double? AnchorDiagTensionBackRight { get; set; }

        [ReportToken("[tsb.anchor.diag.shear.back.right]")]
        public double? AnchorDiagShearBackRight { get; set; }

        /// <summary>
        /// Non-nullable, so it is always converted and always replaced in the template; a source
        /// value of zero is still printed as zero rather than removing a row.
        /// </summary>
        [ReportToken("[tsb.hanger.rod.tension.left]")]
        public double HangerRodTensionLeft { get; set; }

        [ReportToken("[tsb.hanger.anchor.tension.left]")]
        public double HangerAnchorTensionLeft { get; set; }

        /// <summary>
        /// Nullable, unlike the two tensions beside it, so this row can disappear from the report
        /// when the source has no compression value.
        /// </summary>
        [ReportToken("[tsb.hanger.rod.compression.left]")]
        public double? HangerRodCompressionLeft { get; set; }

        [ReportToken("[tsb.hanger.rod.tension.right]")]
        public double HangerRodTensionRight { get; set; }

        [ReportToken("[tsb.hanger.anchor.tension.right]")]
        public double HangerAnchorTensionRight { get; set; }

        [ReportToken("[tsb.hanger.rod.compression.right]")]
        public double? HangerRodCompressionRight { get; set; }

        /// <summary>
        /// Each nullable source value is read only inside its HasValue guard, so a missing value
        /// leaves the property at its default null instead of throwing on .Value. The info argument
        /// is dereferenced in the first statement, so a null argument fails there before any
        /// property is set.
        /// </summary>
        public TrapezeSplayedBraceLayout(TrapezeSplayedSeismicSupportInfo trapezeSplayedSeismicSupportInfo) : base()
        {
            AnchorPryingFactor = trapezeSplayedSeismicSupportInfo.AnchorPryingFactor;

            // Weights arrive in kilograms, are wrapped as a weight and converted to pounds-mass;
            // 10 kg becomes about 22.05 lbm at roughly 2.20462 lbm per kg.
            if (trapezeSplayedSeismicSupportInfo.BraceDiagTensionFrontLeft.HasValue)
                BraceDiagTensionFrontLeft = trapezeSplayedSeismicSupportInfo.BraceDiagTensionFrontLeft.Value.AsWeight(BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass);

            if (trapezeSplayedSeismicSupportInfo.BraceDiagCompressionFrontLeft.HasValue)
                BraceDiagCompressionFrontLeft = trapezeSplayedSeismicSupportInfo.BraceDiagCompressionFrontLeft.Value.AsWeight(BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass);

            if (trapezeSplayedSeismicSupportInfo.BraceDiagTensionFrontRight.HasValue)
                BraceDiagTensionFrontRight = trapezeSplayedSeismicSupportInfo.BraceDiagTensionFrontRight.Value.AsWeight(BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass);

            if (trapezeSplayedSeismicSupportInfo.BraceDiagCompressionFrontRight.HasValue)
                BraceDiagCompressionFrontRight = trapezeSplayedSeismicSupportInfo.BraceDiagCompressionFrontRight.Value.AsWeight(BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass);

            if (trapezeSplayedSeismicSupportInfo.BraceDiagTensionBackLeft.HasValue)
                BraceDiagTensionBackLeft = trapezeSplayedSeismicSupportInfo.BraceDiagTensionBackLeft.Value.AsWeight(BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass);

            if (trapezeSplayedSeismicSupportInfo.BraceDiagCompressionBackLeft.HasValue)
                BraceDiagCompressionBackLeft = trapezeSplayedSeismicSupportInfo.BraceDiagCompressionBackLeft.Value.AsWeight(BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass);

            if (trapezeSplayedSeismicSupportInfo.BraceDiagTensionBackRight.HasValue)
                BraceDiagTensionBackRight = trapezeSplayedSeismicSupportInfo.BraceDiagTensionBackRight.Value.AsWeight(BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass);

            if (trapezeSplayedSeismicSupportInfo.BraceDiagCompressionBackRight.HasValue)
                BraceDiagCompressionBackRight = trapezeSplayedSeismicSupportInfo.BraceDiagCompressionBackRight.Value.AsWeight(BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass);

            if (trapezeSplayedSeismicSupportInfo.AnchorDiagTensionFrontLeft.HasValue)
                AnchorDiagTensionFrontLeft = trapezeSplayedSeismicSupportInfo.AnchorDiagTensionFrontLeft.Value.AsWeight(BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass);

            if (trapezeSplayedSeismicSupportInfo.AnchorDiagShearFrontLeft.HasValue)
                AnchorDiagShearFrontLeft = trapezeSplayedSeismicSupportInfo.AnchorDiagShearFrontLeft.Value.AsWeight(BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass);

            if (trapezeSplayedSeismicSupportInfo.AnchorDiagTensionFrontRight.HasValue)
                AnchorDiagTensionFrontRight = trapezeSplayedSeismicSupportInfo.AnchorDiagTensionFrontRight.Value.AsWeight(BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass);

            if (trapezeSplayedSeismicSupportInfo.AnchorDiagShearFrontRight.HasValue)
                AnchorDiagShearFrontRight = trapezeSplayedSeismicSupportInfo.AnchorDiagShearFrontRight.Value.AsWeight(BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass);

            if (trapezeSplayedSeismicSupportInfo.AnchorDiagTensionBackLeft.HasValue)
                AnchorDiagTensionBackLeft = trapezeSplayedSeismicSupportInfo.AnchorDiagTensionBackLeft.Value.AsWeight(BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass);

            if (trapezeSplayedSeismicSupportInfo.AnchorDiagShearBackLeft.HasValue)
                AnchorDiagShearBackLeft = trapezeSplayedSeismicSupportInfo.AnchorDiagShearBackLeft.Value.AsWeight(BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass);

            if (trapezeSplayedSeismicSupportInfo.AnchorDiagTensionBackRight.HasValue)
                AnchorDiagTensionBackRight = trapezeSplayedSeismicSupportInfo.AnchorDiagTensionBackRight.Value.AsWeight(BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass);

            if (trapezeSplayedSeismicSupportInfo.AnchorDiagShearBackRight.HasValue)
                AnchorDiagShearBackRight = trapezeSplayedSeismicSupportInfo.AnchorDiagShearBackRight.Value.AsWeight(BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass);

            // The hanger tensions are plain doubles in the source, so they are converted without a
            // null check and always end up with a number.
            HangerRodTensionLeft = trapezeSplayedSeismicSupportInfo.HangerRodTensionLeft.AsWeight(BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass);
            HangerAnchorTensionLeft = trapezeSplayedSeismicSupportInfo.HangerAnchorTensionLeft.AsWeight(BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass);

            HangerRodTensionRight = trapezeSplayedSeismicSupportInfo.HangerRodTensionRight.AsWeight(BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass);
            HangerAnchorTensionRight = trapezeSplayedSeismicSupportInfo.HangerAnchorTensionRight.AsWeight(BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass);

            // Hanger compressions are optional in the source and keep that optionality here,
            // converted only when present.
            if (trapezeSplayedSeismicSupportInfo.HangerRodCompressionLeft.HasValue)
                HangerRodCompressionLeft = trapezeSplayedSeismicSupportInfo.HangerRodCompressionLeft.Value.AsWeight(BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass);

            if (trapezeSplayedSeismicSupportInfo.HangerRodCompressionRight.HasValue)
                HangerRodCompressionRight = trapezeSplayedSeismicSupportInfo.HangerRodCompressionRight.Value.AsWeight(BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass);

            // The source holds angles in radians; multiplying by radiansToDegrees gives the
            // degrees shown in the report, so a value of 0.7854 rad becomes about 45.0°.
            if (trapezeSplayedSeismicSupportInfo.ThetaHorzFrontLeft.HasValue)
                ThetaHorzFrontLeft = trapezeSplayedSeismicSupportInfo.ThetaHorzFrontLeft.Value * radiansToDegrees;

            if (trapezeSplayedSeismicSupportInfo.ThetaHorzFrontRight.HasValue)
                ThetaHorzFrontRight = trapezeSplayedSeismicSupportInfo.ThetaHorzFrontRight.Value * radiansToDegrees;

            if (trapezeSplayedSeismicSupportInfo.ThetaHorzBackLeft.HasValue)
                ThetaHorzBackLeft = trapezeSplayedSeismicSupportInfo.ThetaHorzBackLeft.Value * radiansToDegrees;

            if (trapezeSplayedSeismicSupportInfo.ThetaHorzBackRight.HasValue)
                ThetaHorzBackRight = trapezeSplayedSeismicSupportInfo.ThetaHorzBackRight.Value * radiansToDegrees;

            if (trapezeSplayedSeismicSupportInfo.ThetaVertFrontLeft.HasValue)
                ThetaVertFrontLeft = trapezeSplayedSeismicSupportInfo.ThetaVertFrontLeft.Value * radiansToDegrees;

            if (trapezeSplayedSeismicSupportInfo.ThetaVertFrontRight.HasValue)
                ThetaVertFrontRight = trapezeSplayedSeismicSupportInfo.ThetaVertFrontRight.Value * radiansToDegrees;

            if (trapezeSplayedSeismicSupportInfo.ThetaVertBackLeft.HasValue)
                ThetaVertBackLeft = trapezeSplayedSeismicSupportInfo.ThetaVertBackLeft.Value * radiansToDegrees;

            if (trapezeSplayedSeismicSupportInfo.ThetaVertBackRight.HasValue)
                ThetaVertBackRight = trapezeSplayedSeismicSupportInfo.ThetaVertBackRight.Value * radiansToDegrees;



        }

        /// <summary>
        /// Reads the template bytes, opens them as an editable Word package in memory, fills in or
        /// removes each field, then returns the saved package bytes. Every call rereads the
        /// template, so repeated calls do not build on earlier output.
        /// </summary>
        public override byte[] BuildSectionData()
        {
            // The template is read into memory, and all edits happen on that in-memory copy.
            byte[] sourceDocument = ReadAllBytes(SydeNor.Data.GlobalSettings.Instance.EngineeringReportPath.SectionThreadedRodOrCableCalculationTS);

            // using statements unwind in reverse order, so the package is disposed before its
            // backing stream.
            using (MemoryStream memoryStreamOutput = CreateExpandableStream(sourceDocument))
            using (WordprocessingDocument documentSection = WordprocessingDocument.Open(memoryStreamOutput, true))
            {
                // The helpers receive only the main body, so these calls do not reach tokens in
                // other parts of the package.
                Body body = documentSection.MainDocumentPart.Document.Body;

                #region Angles
                // Horizontal Sway Angle
                SetTextOrRemoveRowForNullValue(body, nameof(ThetaHorzFrontLeft), this, ThetaHorzFrontLeft);
                // The angle rows go through the null-aware helper, so a corner without an angle is
                // handled by that helper's null branch rather than by a numeric replacement.
                SetTextOrRemoveRowForNullValue(body, nameof(ThetaHorzFrontRight), this, ThetaHorzFrontRight);
                SetTextOrRemoveRowForNullValue(body, nameof(ThetaHorzBackLeft), this, ThetaHorzBackLeft);
                SetTextOrRemoveRowForNullValue(body, nameof(ThetaHorzBackRight), this, ThetaHorzBackRight);


                // Vertical Sway Angle
                SetTextOrRemoveRowForNullValue(body, nameof(ThetaVertFrontLeft), this, ThetaVertFrontLeft);
                SetTextOrRemoveRowForNullValue(body, nameof(ThetaVertFrontRight), this, ThetaVertFrontRight);
                SetTextOrRemoveRowForNullValue(body, nameof(ThetaVertBackLeft), this, ThetaVertBackLeft);
                SetTextOrRemoveRowForNullValue(body, nameof(ThetaVertBackRight), this, ThetaVertBackRight);
                #endregion

                //Anchor
                ReplaceTokenWithValue(body, nameof(AnchorPryingFactor), this, AnchorPryingFactor);

                #region Brace and Anchor Tension Values
                // Brace and anchor forces are handled in front/back and left/right pairs, each
                // pair matching the property pairs declared above.
                SetTextOrRemoveRowForNullValue(body, nameof(BraceDiagTensionFrontLeft), this, BraceDiagTensionFrontLeft);
                SetTextOrRemoveRowForNullValue(body, nameof(BraceDiagCompressionFrontLeft), this, BraceDiagCompressionFrontLeft);

                SetTextOrRemoveRowForNullValue(body, nameof(BraceDiagTensionFrontRight), this, BraceDiagTensionFrontRight);
                SetTextOrRemoveRowForNullValue(body, nameof(BraceDiagCompressionFrontRight), this, BraceDiagCompressionFrontRight);

                SetTextOrRemoveRowForNullValue(body, nameof(BraceDiagTensionBackLeft), this, BraceDiagTensionBackLeft);
                SetTextOrRemoveRowForNullValue(body, nameof(BraceDiagCompressionBackLeft), this, BraceDiagCompressionBackLeft);

                SetTextOrRemoveRowForNullValue(body, nameof(BraceDiagTensionBackRight), this, BraceDiagTensionBackRight);
                SetTextOrRemoveRowForNullValue(body, nameof(BraceDiagCompressionBackRight), this, BraceDiagCompressionBackRight);

                SetTextOrRemoveRowForNullValue(body, nameof(AnchorDiagTensionFrontLeft), this, AnchorDiagTensionFrontLeft);
                SetTextOrRemoveRowForNullValue(body, nameof(AnchorDiagShearFrontLeft), this, AnchorDiagShearFrontLeft);

                SetTextOrRemoveRowForNullValue(body, nameof(AnchorDiagTensionFrontRight), this, AnchorDiagTensionFrontRight);
                SetTextOrRemoveRowForNullValue(body, nameof(AnchorDiagShearFrontRight), this, AnchorDiagShearFrontRight);

                SetTextOrRemoveRowForNullValue(body, nameof(AnchorDiagTensionBackLeft), this, AnchorDiagTensionBackLeft);
                SetTextOrRemoveRowForNullValue(body, nameof(AnchorDiagShearBackLeft), this, AnchorDiagShearBackLeft);

                SetTextOrRemoveRowForNullValue(body, nameof(AnchorDiagTensionBackRight), this, AnchorDiagTensionBackRight);
                SetTextOrRemoveRowForNullValue(body, nameof(AnchorDiagShearBackRight), this, AnchorDiagShearBackRight);

                // Hanger tensions are non-nullable and use ReplaceTokenWithValue, while the
                // compression next to each is nullable and goes through the null-aware helper.
                ReplaceTokenWithValue(body, nameof(HangerRodTensionLeft), this, HangerRodTensionLeft);
                ReplaceTokenWithValue(body, nameof(HangerAnchorTensionLeft), this, HangerAnchorTensionLeft);
                SetTextOrRemoveRowForNullValue(body, nameof(HangerRodCompressionLeft), this, HangerRodCompressionLeft);

                ReplaceTokenWithValue(body, nameof(HangerRodTensionRight), this, HangerRodTensionRight);
                ReplaceTokenWithValue(body, nameof(HangerAnchorTensionRight), this, HangerAnchorTensionRight);
                SetTextOrRemoveRowForNullValue(body, nameof(HangerRodCompressionRight), this, HangerRodCompressionRight);


                #endregion

                // Close writes the edited parts back into memoryStreamOutput; taking the array
                // before this would give the unedited template.
                documentSection.Close();

                // ToArray copies the whole stream contents regardless of the current Position.
                return memoryStreamOutput.ToArray();
            }
        }

        /// <summary>
        /// A MemoryStream built directly over a byte array has a fixed capacity and cannot grow, so
        /// saving a larger document into it would fail. Writing the bytes into an empty stream
        /// gives one that can expand.
        /// </summary>
        private static MemoryStream CreateExpandableStream(byte[] source)
        {
            MemoryStream stream = new MemoryStream();
            stream.Write(source, 0, source.Length);
            // Rewinds to the start so the package reader sees the template from its first byte
            // instead of the end left by Write.
            stream.Position = 0;
            return stream;
        }
    }
}
