/*
 * Turns one single-splayed seismic support result into a filled-in Word section for the
 * engineering report. The constructor copies values from SingleSplayedSeismicSupportInfo,
 * converting each force from kilograms to pounds mass and each angle from radians to degrees.
 * Whenever a source value has no value, the matching nullable property is left null.
 * BuildSectionData then opens an in-memory copy of the template, writes every property into its
 * placeholder and returns the edited document bytes. Nullable values go through
 * SetTextOrRemoveRowForNullValue, while the prying factor, rod tension and anchor tension always
 * go through ReplaceTokenWithValue with two decimals; BuildSectionData only reads properties, so
 * the constructor is what fills them.
 */
using System.Linq;

using K = SydeNor.Data.GlobalSettings;
using BradeLia.Maths.Units;
using MelleVik.HELPERS.Reports.Models.EngineeringInfo;

namespace MelleVik.HELPERS.Reports.EngineeringReport {
    /// <summary>
    /// Each public property carries a ReportToken attribute naming the bracketed template
    /// placeholder it fills, and every placeholder here shares the [shsb. prefix, so a new property
    /// needs both a token and a matching call in BuildSectionData.
    /// </summary>
    internal class SingleSplayedBraceLayout : SectionBase {
		
        /// <summary>
        /// The eight angle properties hold degrees once the constructor has run; null means the
        /// source gave no angle for that corner, and that null is what BuildSectionData passes on
        /// for the corner's row.
        /// </summary>
        [ReportToken("[shsb.theta.horz.front.left]")]
        public double? ThetaHorzFrontLeft { get; set; }

        [ReportToken("[shsb.theta.horz.front.right]")]
        public double? ThetaHorzFrontRight { get; set; }

        [ReportToken("[shsb.theta.horz.back.left]")]
        public double? ThetaHorzBackLeft { get; set; }

        [ReportToken("[shsb.theta.horz.back.right]")]
        public double? ThetaHorzBackRight { get; set; }

        [ReportToken("[shsb.theta.vert.front.left]")]
        public double? ThetaVertFrontLeft { get; set; }

        [ReportToken("[shsb.theta.vert.front.right]")]
        public double? ThetaVertFrontRight { get; set; }

        [ReportToken("[shsb.theta.vert.back.left]")]
        public double? ThetaVertBackLeft { get; set; }
        
        [ReportToken("[shsb.theta.vert.back.right]")]
        public double? ThetaVertBackRight { get; set; }

        /// <summary>
        /// Non-nullable and copied as is with no unit conversion, so it is always written to the
        /// report, even when the source value is zero.
        /// </summary>
        [ReportToken("[shsb.anchor.prying.factor]")]
        public double AnchorPryingFactor { get; set; }

        /// <summary>
        /// Brace diagonal forces are kept per corner, with tension and compression as separate
        /// values, all in pounds mass after construction and null when the source has none.
        /// </summary>
        [ReportToken("[shsb.brace.diag.tension.front.left]")]
        public double? BraceDiagTensionFrontLeft { get; set; }

        [ReportToken("[shsb.brace.diag.compression.front.left]")]
        public double? BraceDiagCompressionFrontLeft { get; set; }

        [ReportToken("[shsb.brace.diag.tension.front.right]")]
        public double? BraceDiagTensionFrontRight { get; set; }

        [ReportToken("[shsb.brace.diag.compression.front.right]")]
        public double? BraceDiagCompressionFrontRight { get; set; }

        [ReportToken("[shsb.brace.diag.tension.back.left]")]
        public double? BraceDiagTensionBackLeft { get; set; }

        [ReportToken("[shsb.brace.diag.compression.back.left]")]
        public double? BraceDiagCompressionBackLeft { get; set; }

        [ReportToken("[shsb.brace.diag.tension.back.right]")]
        public double? BraceDiagTensionBackRight { get; set; }

        [ReportToken("[shsb.brace.diag.compression.back.right]")]
        public double? BraceDiagCompressionBackRight { get; set; }

        /// <summary>
        /// Anchor diagonal forces follow the same per-corner layout as the brace forces, split into
        /// tension and shear instead of tension and compression.
        /// </summary>
        [ReportToken("[shsb.anchor.diag.tension.front.left]")]
        public double? AnchorDiagTensionFrontLeft { get; set; }

        [ReportToken("[shsb.anchor.diag.shear.front.left]")]
        public double? AnchorDiagShearFrontLeft { get; set; }

        [ReportToken("[shsb.anchor.diag.tension.front.right]")]
        public double? AnchorDiagTensionFrontRight { get; set; }

        [ReportToken("[shsb.anchor.diag.shear.front.right]")]
        public double? AnchorDiagShearFrontRight { get; set; }

        [ReportToken("[shsb.anchor.diag.tension.back.left]")]
        public double? AnchorDiagTensionBackLeft { get; set; }

        [ReportToken("[shsb.anchor.diag.shear.back.left]")]
        public double? AnchorDiagShearBackLeft { get; set; }

        [ReportToken("[shsb.anchor.diag.tension.back.right]")]
        public double? AnchorDiagTensionBackRight { get; set; }

        [ReportToken("[shsb.anchor.diag.shear.back.right]")]
        public double? AnchorDiagShearBackRight { get; set; }

        /// <summary>
        /// The two hanger tensions are non-nullable and therefore always appear in the section,
        /// while HangerRodCompression below may be null.
        /// </summary>
        [ReportToken("[shsb.hanger.rod.tension]")]
        public double HangerRodTension { get; set; }

        [ReportToken("[shsb.hanger.anchor.tension]")]
        public double HangerAnchorTension { get; set; }

        [ReportToken("[shsb.hanger.rod.compression]")]
        public double? HangerRodCompression { get; set; }

        /// <summary>
        /// Every source field is read exactly once here; a null argument throws
        /// NullReferenceException on the first property access.
        /// </summary>
        public SingleSplayedBraceLayout(SingleSplayedSeismicSupportInfo singleSplayedSeismicSupportInfo) {
            // A factor rather than a force, so unlike every other value in this constructor it
            // gets no unit conversion.
            AnchorPryingFactor = singleSplayedSeismicSupportInfo.AnchorPryingFactor;
            

            // Brace Diag
            if (singleSplayedSeismicSupportInfo.BraceDiagTensionFrontLeft.HasValue) {
                // Each force is wrapped as a kilogram weight and converted to pounds mass, so 10
                // kg becomes about 22.05 lbm; the HasValue guard leaves the property null instead
                // of zero so a missing value stays distinguishable from a real zero.
                BraceDiagTensionFrontLeft = singleSplayedSeismicSupportInfo.BraceDiagTensionFrontLeft.Value
                    .AsWeight(BRADELIA_WeightUnits.Kilograms)
                    .ConvertTo(BRADELIA_WeightUnits.PoundsMass);
            }

            if (singleSplayedSeismicSupportInfo.BraceDiagCompressionFrontLeft.HasValue) {
                BraceDiagCompressionFrontLeft = singleSplayedSeismicSupportInfo.BraceDiagCompressionFrontLeft.Value
                    .AsWeight(BRADELIA_WeightUnits.Kilograms)
                    .ConvertTo(BRADELIA_WeightUnits.PoundsMass);
            }

            if (singleSplayedSeismicSupportInfo.BraceDiagTensionFrontRight.HasValue) {
                BraceDiagTensionFrontRight = singleSplayedSeismicSupportInfo.BraceDiagTensionFrontRight.Value
                    .AsWeight(BRADELIA_WeightUnits.Kilograms)
                    .ConvertTo(BRADELIA_WeightUnits.PoundsMass);
            }

            if (singleSplayedSeismicSupportInfo.BraceDiagCompressionFrontRight.HasValue) {
                BraceDiagCompressionFrontRight = singleSplayedSeismicSupportInfo.BraceDiagCompressionFrontRight.Value
                    .AsWeight(BRADELIA_WeightUnits.Kilograms)
                    .ConvertTo(BRADELIA_WeightUnits.PoundsMass);
            }

            if (singleSplayedSeismicSupportInfo.BraceDiagTensionBackLeft.HasValue) {
                BraceDiagTensionBackLeft = singleSplayedSeismicSupportInfo.BraceDiagTensionBackLeft.Value
                    .AsWeight(BRADELIA_WeightUnits.Kilograms)
                    .ConvertTo(BRADELIA_WeightUnits.PoundsMass);
            }

            if (singleSplayedSeismicSupportInfo.BraceDiagCompressionBackLeft.HasValue) {
                BraceDiagCompressionBackLeft = singleSplayedSeismicSupportInfo.BraceDiagCompressionBackLeft.Value
                    .AsWeight(BRADELIA_WeightUnits.Kilograms)
                    .ConvertTo(BRADELIA_WeightUnits.PoundsMass);
            }

            if (singleSplayedSeismicSupportInfo.BraceDiagTensionBackRight.HasValue) {
                BraceDiagTensionBackRight = singleSplayedSeismicSupportInfo.BraceDiagTensionBackRight.Value
                    .AsWeight(BRADELIA_WeightUnits.Kilograms)
                    .ConvertTo(BRADELIA_WeightUnits.PoundsMass);
            }

            // Last brace corner; adding a corner means adding a property with its token, a guarded
            // conversion like this one, and a call in BuildSectionData.
            if (singleSplayedSeismicSupportInfo.BraceDiagCompressionBackRight.HasValue) {
                BraceDiagCompressionBackRight = singleSplayedSeismicSupportInfo.BraceDiagCompressionBackRight.Value
                    .AsWeight(BRADELIA_WeightUnits.Kilograms)
                    .ConvertTo(BRADELIA_WeightUnits.PoundsMass);
            }
            
            // Anchor Diag
            if (singleSplayedSeismicSupportInfo.AnchorDiagTensionFrontLeft.HasValue) {
                // Anchor forces use the same guarded kilogram-to-pounds-mass conversion as the
                // brace forces, keeping every force in the section in one unit.
                AnchorDiagTensionFrontLeft = singleSplayedSeismicSupportInfo.AnchorDiagTensionFrontLeft.Value
                    .AsWeight(BRADELIA_WeightUnits.Kilograms)
                    .ConvertTo(BRADELIA_WeightUnits.PoundsMass);
            }

            if (singleSplayedSeismicSupportInfo.AnchorDiagShearFrontLeft.HasValue) {
                AnchorDiagShearFrontLeft = singleSplayedSeismicSupportInfo.AnchorDiagShearFrontLeft.Value
                    .AsWeight(BRADELIA_WeightUnits.Kilograms)
                    .ConvertTo(BRADELIA_WeightUnits.PoundsMass);
            }

            if (singleSplayedSeismicSupportInfo.AnchorDiagTensionFrontRight.HasValue) {
                AnchorDiagTensionFrontRight = singleSplayedSeismicSupportInfo.AnchorDiagTensionFrontRight.Value
                    .AsWeight(BRADELIA_WeightUnits.Kilograms)
                    .ConvertTo(BRADELIA_WeightUnits.PoundsMass);
            }

            if (singleSplayedSeismicSupportInfo.AnchorDiagShearFrontRight.HasValue) {
                AnchorDiagShearFrontRight = singleSplayedSeismicSupportInfo.AnchorDiagShearFrontRight.Value
                    .AsWeight(BRADELIA_WeightUnits.Kilograms)
                    .ConvertTo(BRADELIA_WeightUnits.PoundsMass);
            }

            if (singleSplayedSeismicSupportInfo.AnchorDiagTensionBackLeft.HasValue) {
                AnchorDiagTensionBackLeft = singleSplayedSeismicSupportInfo.AnchorDiagTensionBackLeft.Value
                    .AsWeight(BRADELIA_WeightUnits.Kilograms)
                    .ConvertTo(BRADELIA_WeightUnits.PoundsMass);
            }

            if (singleSplayedSeismicSupportInfo.AnchorDiagShearBackLeft.HasValue) {
                AnchorDiagShearBackLeft = singleSplayedSeismicSupportInfo.AnchorDiagShearBackLeft.Value
                    .AsWeight(BRADELIA_WeightUnits.Kilograms)
                    .ConvertTo(BRADELIA_WeightUnits.PoundsMass);
            }

            if (singleSplayedSeismicSupportInfo.AnchorDiagTensionBackRight.HasValue) {
                AnchorDiagTensionBackRight = singleSplayedSeismicSupportInfo.AnchorDiagTensionBackRight.Value
                    .AsWeight(BRADELIA_WeightUnits.Kilograms)
                    .ConvertTo(BRADELIA_WeightUnits.PoundsMass);
            }

            // Last anchor corner; any corner whose source value is absent stays null here.
            if (singleSplayedSeismicSupportInfo.AnchorDiagShearBackRight.HasValue) {
                AnchorDiagShearBackRight = singleSplayedSeismicSupportInfo.AnchorDiagShearBackRight.Value
                    .AsWeight(BRADELIA_WeightUnits.Kilograms)
                    .ConvertTo(BRADELIA_WeightUnits.PoundsMass);
            }

            // Rod / Anchor
            HangerRodTension = singleSplayedSeismicSupportInfo.HangerRodTension
                .AsWeight(BRADELIA_WeightUnits.Kilograms)
                .ConvertTo(BRADELIA_WeightUnits.PoundsMass);
            
            // Both hanger tensions are converted without a HasValue check, matching their
            // non-nullable properties, so they are always set.
            HangerAnchorTension = singleSplayedSeismicSupportInfo.HangerAnchorTension
                .AsWeight(BRADELIA_WeightUnits.Kilograms)
                .ConvertTo(BRADELIA_WeightUnits.PoundsMass);

            // Rod compression is optional, so it keeps the same null-preserving guard as the
            // diagonal forces.
            if (singleSplayedSeismicSupportInfo.HangerRodCompression.HasValue) {
                HangerRodCompression = singleSplayedSeismicSupportInfo.HangerRodCompression.Value
                    .AsWeight(BRADELIA_WeightUnits.Kilograms)
                    .ConvertTo(BRADELIA_WeightUnits.PoundsMass);
            }
            
            // angles converted from radians to degrees
            if(singleSplayedSeismicSupportInfo.ThetaHorzFrontLeft.HasValue) {
                // The factor is 180/π, so 0.7854 rad (π/4) becomes 45.0 degrees; each angle is
                // converted only when present, so an absent angle stays null rather than 0
                // degrees.
                ThetaHorzFrontLeft = singleSplayedSeismicSupportInfo.ThetaHorzFrontLeft.Value *
                    57.29577951308232;
            }

            if(singleSplayedSeismicSupportInfo.ThetaHorzFrontRight.HasValue) {
                ThetaHorzFrontRight = singleSplayedSeismicSupportInfo.ThetaHorzFrontRight.Value *
                    57.29577951308232;
            }

            if(singleSplayedSeismicSupportInfo.ThetaHorzBackLeft.HasValue) {
                ThetaHorzBackLeft = singleSplayedSeismicSupportInfo.ThetaHorzBackLeft.Value *
                    57.29577951308232;
            }

            if(singleSplayedSeismicSupportInfo.ThetaHorzBackRight.HasValue){
                ThetaHorzBackRight = singleSplayedSeismicSupportInfo.ThetaHorzBackRight.Value *
                    57.29577951308232;
            }

            // Vertical angles use the same radian-to-degree factor as the horizontal ones.
            if(singleSplayedSeismicSupportInfo.ThetaVertFrontLeft.HasValue) {
                ThetaVertFrontLeft = singleSplayedSeismicSupportInfo.ThetaVertFrontLeft.Value *
                    57.29577951308232;
            }

            if(singleSplayedSeismicSupportInfo.ThetaVertFrontRight.HasValue) {
                ThetaVertFrontRight = singleSplayedSeismicSupportInfo.ThetaVertFrontRight.Value *
                    57.29577951308232;
            }

            if(singleSplayedSeismicSupportInfo.ThetaVertBackLeft.HasValue) {
                ThetaVertBackLeft = singleSplayedSeismicSupportInfo.ThetaVertBackLeft.Value *
                    57.29577951308232;
            }

            if(singleSplayedSeismicSupportInfo.ThetaVertBackRight.HasValue) {
                ThetaVertBackRight = singleSplayedSeismicSupportInfo.ThetaVertBackRight.Value *
                    57.29577951308232;
            }
            return;
        }

        /// <summary>
        /// Each call builds a fresh document from the template path held on the settings singleton;
        /// the template file itself is never edited because all changes happen on a copy in memory.
        /// </summary>
        public override byte[] BuildSectionData() {
            var templateBytes = ReadAllBytes(K.Instance.EngineeringReportPath.SectionThreadedRodOrCableCalculationSHS);
            using (var byteStream = new System.IO.MemoryStream()) {
                // Writing the template into an expandable MemoryStream lets the package grow while
                // it is edited; a stream built directly over the byte array would be fixed-size.
                byteStream.Write(templateBytes, 0, templateBytes.Length);
                // Rewinds after the write so the package is read from the start of the copied
                // bytes, not from the end where writing left the position.
                byteStream.Position = 0;
                // Opened as editable so the placeholder replacements can be saved back into
                // byteStream.
                using (var document = DocumentFormat.OpenXml.Packaging.WordprocessingDocument.Open(byteStream, true)) {
                    var body = document.MainDocumentPart.Document.Body;
                    
                    // Every nullable value is passed as is to SetTextOrRemoveRowForNullValue with
                    // its property name and this object, so a corner the constructor left unset
                    // arrives as null.
                    SetTextOrRemoveRowForNullValue(body, nameof(ThetaHorzFrontLeft), this, ThetaHorzFrontLeft);
                    SetTextOrRemoveRowForNullValue(body, nameof(ThetaHorzFrontRight), this, ThetaHorzFrontRight);
                    SetTextOrRemoveRowForNullValue(body, nameof(ThetaHorzBackLeft), this, ThetaHorzBackLeft);
                    SetTextOrRemoveRowForNullValue(body, nameof(ThetaHorzBackRight), this, ThetaHorzBackRight);

                    // Vertical angles follow the same per-corner pattern as the horizontal ones
                    // above.
                    SetTextOrRemoveRowForNullValue(body, nameof(ThetaVertFrontLeft), this, ThetaVertFrontLeft);
                    SetTextOrRemoveRowForNullValue(body, nameof(ThetaVertFrontRight), this, ThetaVertFrontRight);
                    SetTextOrRemoveRowForNullValue(body, nameof(ThetaVertBackLeft), this, ThetaVertBackLeft);
                    SetTextOrRemoveRowForNullValue(body, nameof(ThetaVertBackRight), this, ThetaVertBackRight);

                    // Non-nullable values go through ReplaceTokenWithValue with two decimals
                    // requested, so their placeholder is always filled.
                    ReplaceTokenWithValue(body, nameof(AnchorPryingFactor), this, AnchorPryingFactor, 2);
                    
                    // Brace / Anchor Diag
                    SetTextOrRemoveRowForNullValue(body, nameof(BraceDiagTensionFrontLeft), this, BraceDiagTensionFrontLeft);
                    // The order of these calls does not matter, since each one addresses its own
                    // placeholder.
                    SetTextOrRemoveRowForNullValue(body, nameof(BraceDiagCompressionFrontLeft), this, BraceDiagCompressionFrontLeft);
                    SetTextOrRemoveRowForNullValue(body, nameof(BraceDiagTensionFrontRight), this, BraceDiagTensionFrontRight);
                    SetTextOrRemoveRowForNullValue(body, nameof(BraceDiagCompressionFrontRight), this, BraceDiagCompressionFrontRight);
                    SetTextOrRemoveRowForNullValue(body, nameof(BraceDiagTensionBackLeft), this, BraceDiagTensionBackLeft);
                    SetTextOrRemoveRowForNullValue(body, nameof(BraceDiagCompressionBackLeft), this, BraceDiagCompressionBackLeft);
                    SetTextOrRemoveRowForNullValue(body, nameof(BraceDiagTensionBackRight), this, BraceDiagTensionBackRight);
                    SetTextOrRemoveRowForNullValue(body, nameof(BraceDiagCompressionBackRight), this, BraceDiagCompressionBackRight);
                    // Anchor diagonal values follow the brace values, with shear taking the place
                    // of compression.
                    SetTextOrRemoveRowForNullValue(body, nameof(AnchorDiagTensionFrontLeft), this, AnchorDiagTensionFrontLeft);
                    SetTextOrRemoveRowForNullValue(body, nameof(AnchorDiagShearFrontLeft), this, AnchorDiagShearFrontLeft);
                    SetTextOrRemoveRowForNullValue(body, nameof(AnchorDiagTensionFrontRight), this, AnchorDiagTensionFrontRight);
                    SetTextOrRemoveRowForNullValue(body, nameof(AnchorDiagShearFrontRight), this, AnchorDiagShearFrontRight);
                    SetTextOrRemoveRowForNullValue(body, nameof(AnchorDiagTensionBackLeft), this, AnchorDiagTensionBackLeft);
                    SetTextOrRemoveRowForNullValue(body, nameof(AnchorDiagShearBackLeft), this, AnchorDiagShearBackLeft);
                    SetTextOrRemoveRowForNullValue(body, nameof(AnchorDiagTensionBackRight), this, AnchorDiagTensionBackRight);
                    SetTextOrRemoveRowForNullValue(body, nameof(AnchorDiagShearBackRight), this, AnchorDiagShearBackRight);

                    // Both hanger tensions are always written, because the constructor always sets
                    // them.
                    ReplaceTokenWithValue(body, nameof(HangerRodTension), this, HangerRodTension, 2);
                    ReplaceTokenWithValue(body, nameof(HangerAnchorTension), this, HangerAnchorTension, 2);
                    // Only the optional rod compression goes through the null-aware call in this
                    // group.
                    SetTextOrRemoveRowForNullValue(body, nameof(HangerRodCompression), this, HangerRodCompression);

                    // Closing saves the edited parts into byteStream; calling ToArray before this
                    // would return the unedited template bytes.
                    document.Close();
                    return byteStream.ToArray();
                }
            }
        }
    }
}
