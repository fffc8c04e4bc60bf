/*
 * Converts one set of trapeze perpendicular seismic support results into report units and writes
 * them into a Word section template. The constructor does all the value work. It copies each
 * input, turning kilogram forces into pounds-mass and radian angles into degrees, and leaves a
 * nullable property null when its input has none. BuildSectionData copies the template file into a
 * memory stream and opens it as an editable Word package. It passes every property once, by name
 * and with this instance, to a SectionBase helper, then returns the saved bytes. Each property's
 * ReportToken attribute pairs it with one bracketed template token.
 */
using DocumentFormat.OpenXml.Packaging;
using SydeNor.Data;
using MelleVik.HELPERS.Reports.Models;
using MelleVik.HELPERS.Reports.Models.EngineeringInfo;
using BradeLia.Maths.Units;
using System;
using System.Linq;

namespace MelleVik.HELPERS.Reports.EngineeringReport
{
    class TrapezePerendicularBraceLayout : SectionBase
    {
        /// <summary>
        /// Angle properties hold degrees converted by the constructor from the input's radians, and
        /// stay null when the input angle is absent.
        /// </summary>
        [ReportToken("[tpb.theta.trans.left]")]
        public double? ThetaTransLeft { get; set; }
        [ReportToken("[tpb.theta.trans.right]")]
        public double? ThetaTransRight { get; set; }
        [ReportToken("[tpb.theta.long.front.left]")]
        public double? ThetaLongFrontLeft { get; set; }
        [ReportToken("[tpb.theta.long.front.right]")]
        public double? ThetaLongFrontRight { get; set; }
        [ReportToken("[tpb.theta.long.back.left]")]
        public double? ThetaLongBackLeft { get; set; }
        [ReportToken("[tpb.theta.long.back.right]")]
        public double? ThetaLongBackRight { get; set; }
        /// <summary>
        /// Copied from the input unchanged; it is the only value the constructor assigns without a
        /// unit conversion.
        /// </summary>
        [ReportToken("[tpb.anchor.prying.factor]")]
        public double? AnchorPryingFactor { get; set; }
        /// <summary>
        /// Brace and anchor force properties from here on hold pounds-mass figures converted from
        /// kilograms, and each stays null when its input has no value.
        /// </summary>
        [ReportToken("[tpb.brace.trans.tension.left]")]
        public double? BraceTransTensionLeft { get; set; }
        [ReportToken("[tpb.brace.trans.compression.left]")]
        public double? BraceTransCompressionLeft { get; set; }
        [ReportToken("[tpb.brace.trans.tension.right]")]
        public double? BraceTransTensionRight { get; set; }
        [ReportToken("[tpb.brace.trans.compression.right]")]
        public double? BraceTransCompressionRight { get; set; }
        /// <summary>
        /// Longitudinal entries come in four front/back and left/right combinations per quantity,
        /// against two sides for the transverse entries above.
        /// </summary>
        [ReportToken("[tpb.brace.long.tension.front.left]")]
        public double? BraceLongTensionFrontLeft { get; set; }
        [ReportToken("[tpb.brace.long.compression.front.left]")]
        public double? BraceLongCompressionFrontLeft { get; set; }
        [ReportToken("[tpb.brace.long.tension.back.left]")]
        public double? BraceLongTensionBackLeft { get; set; }
        [ReportToken("[tpb.brace.long.compression.back.left]")]
        public double? BraceLongCompressionBackLeft { get; set; }
        [ReportToken("[tpb.brace.long.tension.front.right]")]
        public double? BraceLongTensionFrontRight { get; set; }
        [ReportToken("[tpb.brace.long.compression.front.right]")]
        public double? BraceLongCompressionFrontRight { get; set; }
        [ReportToken("[tpb.brace.long.tension.back.right]")]
        public double? BraceLongTensionBackRight { get; set; }
        [ReportToken("[tpb.brace.long.compression.back.right]")]
        public double? BraceLongCompressionBackRight { get; set; }
        /// <summary>
        /// Anchor entries pair tension with shear instead of compression, and the constructor sets
        /// them the same way as the brace forces.
        /// </summary>
        [ReportToken("[tpb.anchor.trans.tension.left]")]
        public double? AnchorTransTensionLeft { get; set; }
        [ReportToken("[tpb.anchor.trans.shear.left]")]
        public double? AnchorTransShearLeft { get; set; }
        [ReportToken("[tpb.anchor.trans.tension.right]")]
        public double? AnchorTransTensionRight { get; set; }
        [ReportToken("[tpb.anchor.trans.shear.right]")]
        public double? AnchorTransShearRight { get; set; }
        [ReportToken("[tpb.anchor.long.tension.front.left]")]
        public double? AnchorLongTensionFrontLeft { get; set; }
        [ReportToken("[tpb.anchor.long.shear.front.left]")]
        public double? AnchorLongShearFrontLeft { get; set; }
        [ReportToken("[tpb.anchor.long.tension.front.right]")]
        public double? AnchorLongTensionFrontRight { get; set; }
        [ReportToken("[tpb.anchor.long.shear.front.right]")]
        public double? AnchorLongShearFrontRight { get; set; }
        [ReportToken("[tpb.anchor.long.tension.back.left]")]
        public double? AnchorLongTensionBackLeft { get; set; }
        [ReportToken("[tpb.anchor.long.shear.back.left]")]
        public double? AnchorLongShearBackLeft { get; set; }
        [ReportToken("[tpb.anchor.long.tension.back.right]")]
        public double? AnchorLongTensionBackRight { get; set; }
        [ReportToken("[tpb.anchor.long.shear.back.right]")]
        public double? AnchorLongShearBackRight { get; set; }
        /// <summary>
        /// The hanger rod and hanger anchor tensions are plain doubles that the constructor always
        /// assigns. Only the two hanger rod compression values are nullable.
        /// </summary>
        [ReportToken("[tpb.hanger.rod.tension.left]")]
        public double HangerRodTensionLeft { get; set; }
        [ReportToken("[tpb.hanger.anchor.tension.left]")]
        public double HangerAnchorTensionLeft { get; set; }
        /// <summary>
        /// Nullable, unlike the hanger tensions beside it, so BuildSectionData writes it with the
        /// same call as the brace and anchor forces.
        /// </summary>
        [ReportToken("[tpb.hanger.rod.compression.left]")]
        public double? HangerRodCompressionLeft { get; set; }
        [ReportToken("[tpb.hanger.rod.tension.right]")]
        public double HangerRodTensionRight { get; set; }
        [ReportToken("[tpb.hanger.anchor.tension.right]")]
        public double HangerAnchorTensionRight { get; set; }
        [ReportToken("[tpb.hanger.rod.compression.right]")]
        public double? HangerRodCompressionRight { get; set; }
        /// <summary>
        /// All unit conversion happens here, once. Each nullable input is checked with HasValue
        /// before .Value is read, because .Value on an empty Nullable throws
        /// InvalidOperationException. Skipping the assignment leaves the property at its default of
        /// null.
        /// </summary>
        public TrapezePerendicularBraceLayout(TrapezePerpendicularSeismicSupportInfo seismicSupportInfo)
            : base()
        {
            //Anchor Electing Factors
            if (seismicSupportInfo.AnchorLongShearBackLeft.HasValue) { AnchorLongShearBackLeft = seismicSupportInfo.AnchorLongShearBackLeft.Value.AsWeight(BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass); }
            // The Kilograms argument states the unit of the input value. If the support info held
            // figures in another unit, every converted force here would be scaled wrongly without
            // any error.
            if (seismicSupportInfo.AnchorLongShearBackRight.HasValue) { AnchorLongShearBackRight = seismicSupportInfo.AnchorLongShearBackRight.Value.AsWeight(BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass); }
            if (seismicSupportInfo.AnchorLongShearFrontLeft.HasValue) { AnchorLongShearFrontLeft = seismicSupportInfo.AnchorLongShearFrontLeft.Value.AsWeight(BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass); }
            if (seismicSupportInfo.AnchorLongShearFrontRight.HasValue) { AnchorLongShearFrontRight = seismicSupportInfo.AnchorLongShearFrontRight.Value.AsWeight(BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass); }
            if (seismicSupportInfo.AnchorLongTensionBackLeft.HasValue) { AnchorLongTensionBackLeft = seismicSupportInfo.AnchorLongTensionBackLeft.Value.AsWeight(BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass); }
            if (seismicSupportInfo.AnchorLongTensionBackRight.HasValue) { AnchorLongTensionBackRight = seismicSupportInfo.AnchorLongTensionBackRight.Value.AsWeight(BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass); }
            if (seismicSupportInfo.AnchorLongTensionFrontLeft.HasValue) { AnchorLongTensionFrontLeft = seismicSupportInfo.AnchorLongTensionFrontLeft.Value.AsWeight(BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass); }
            if (seismicSupportInfo.AnchorLongTensionFrontRight.HasValue) { AnchorLongTensionFrontRight = seismicSupportInfo.AnchorLongTensionFrontRight.Value.AsWeight(BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass); }
            // Assigned directly with no HasValue check and no conversion, so the input's value
            // passes straight through.
            AnchorPryingFactor = seismicSupportInfo.AnchorPryingFactor;
            if (seismicSupportInfo.AnchorTransShearLeft.HasValue) { AnchorTransShearLeft = seismicSupportInfo.AnchorTransShearLeft.Value.AsWeight(BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass); }
            if (seismicSupportInfo.AnchorTransShearRight.HasValue) { AnchorTransShearRight = seismicSupportInfo.AnchorTransShearRight.Value.AsWeight(BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass); }
            if (seismicSupportInfo.AnchorTransTensionLeft.HasValue) { AnchorTransTensionLeft = seismicSupportInfo.AnchorTransTensionLeft.Value.AsWeight(BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass); }
            if (seismicSupportInfo.AnchorTransTensionRight.HasValue) { AnchorTransTensionRight = seismicSupportInfo.AnchorTransTensionRight.Value.AsWeight(BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass); }
            //Brace Electing Factors
            if (seismicSupportInfo.BraceLongCompressionBackLeft.HasValue) { BraceLongCompressionBackLeft = seismicSupportInfo.BraceLongCompressionBackLeft.Value.AsWeight(BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass); }
            // Brace forces follow the same kilogram-to-pounds-mass pattern. The order of these
            // assignments does not matter, since each reads one input and writes a different
            // property.
            if (seismicSupportInfo.BraceLongCompressionBackRight.HasValue) { BraceLongCompressionBackRight = seismicSupportInfo.BraceLongCompressionBackRight.Value.AsWeight(BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass); }
            if (seismicSupportInfo.BraceLongCompressionFrontLeft.HasValue) { BraceLongCompressionFrontLeft = seismicSupportInfo.BraceLongCompressionFrontLeft.Value.AsWeight(BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass); }
            if (seismicSupportInfo.BraceLongCompressionFrontRight.HasValue) { BraceLongCompressionFrontRight = seismicSupportInfo.BraceLongCompressionFrontRight.Value.AsWeight(BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass); }
            if (seismicSupportInfo.BraceLongTensionBackLeft.HasValue) { BraceLongTensionBackLeft = seismicSupportInfo.BraceLongTensionBackLeft.Value.AsWeight(BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass); }
            if (seismicSupportInfo.BraceLongTensionBackRight.HasValue) { BraceLongTensionBackRight = seismicSupportInfo.BraceLongTensionBackRight.Value.AsWeight(BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass); }
            if (seismicSupportInfo.BraceLongTensionFrontLeft.HasValue) { BraceLongTensionFrontLeft = seismicSupportInfo.BraceLongTensionFrontLeft.Value.AsWeight(BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass); }
            if (seismicSupportInfo.BraceLongTensionFrontRight.HasValue) { BraceLongTensionFrontRight = seismicSupportInfo.BraceLongTensionFrontRight.Value.AsWeight(BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass); }
            if (seismicSupportInfo.BraceTransCompressionLeft.HasValue) { BraceTransCompressionLeft = seismicSupportInfo.BraceTransCompressionLeft.Value.AsWeight(BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass); }
            if (seismicSupportInfo.BraceTransCompressionRight.HasValue) { BraceTransCompressionRight = seismicSupportInfo.BraceTransCompressionRight.Value.AsWeight(BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass); }
            if (seismicSupportInfo.BraceTransTensionLeft.HasValue) { BraceTransTensionLeft = seismicSupportInfo.BraceTransTensionLeft.Value.AsWeight(BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass); }
            if (seismicSupportInfo.BraceTransTensionRight.HasValue) { BraceTransTensionRight = seismicSupportInfo.BraceTransTensionRight.Value.AsWeight(BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass); }
            //Hanger Forces
            HangerAnchorTensionLeft = seismicSupportInfo.HangerAnchorTensionLeft.AsWeight(BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass);
            // The hanger tensions are read directly rather than through .Value, with no HasValue
            // check, so these four properties always receive a converted number.
            HangerAnchorTensionRight = seismicSupportInfo.HangerAnchorTensionRight.AsWeight(BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass);
            // Hanger rod compression goes back to the guarded pattern, so the left and right
            // values can each be present or absent independently.
            if (seismicSupportInfo.HangerRodCompressionLeft.HasValue) { HangerRodCompressionLeft = seismicSupportInfo.HangerRodCompressionLeft.Value.AsWeight(BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass); }
            if (seismicSupportInfo.HangerRodCompressionRight.HasValue) { HangerRodCompressionRight = seismicSupportInfo.HangerRodCompressionRight.Value.AsWeight(BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass); }
            HangerRodTensionLeft = seismicSupportInfo.HangerRodTensionLeft.AsWeight(BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass);
            HangerRodTensionRight = seismicSupportInfo.HangerRodTensionRight.AsWeight(BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass);
            // Radians become degrees by multiplying by 180/π. For example, an input of 0.7854
            // gives about 45.0 and 1.5708 gives about 90.0.
            if (seismicSupportInfo.ThetaLongBackLeft.HasValue) { ThetaLongBackLeft = seismicSupportInfo.ThetaLongBackLeft.Value * (180.0 / Math.PI); }
            if (seismicSupportInfo.ThetaLongBackRight.HasValue) { ThetaLongBackRight = seismicSupportInfo.ThetaLongBackRight.Value * (180.0 / Math.PI); }
            if (seismicSupportInfo.ThetaLongFrontLeft.HasValue) { ThetaLongFrontLeft = seismicSupportInfo.ThetaLongFrontLeft.Value * (180.0 / Math.PI); }
            if (seismicSupportInfo.ThetaLongFrontRight.HasValue) { ThetaLongFrontRight = seismicSupportInfo.ThetaLongFrontRight.Value * (180.0 / Math.PI); }
            if (seismicSupportInfo.ThetaTransLeft.HasValue) { ThetaTransLeft = seismicSupportInfo.ThetaTransLeft.Value * (180.0 / Math.PI); }
            if (seismicSupportInfo.ThetaTransRight.HasValue) { ThetaTransRight = seismicSupportInfo.ThetaTransRight.Value * (180.0 / Math.PI); }
        }
        /// <summary>
        /// Fills the template with the values stored by the constructor and returns the saved Word
        /// package. Nothing is converted again here, so the numbers written are exactly those the
        /// constructor produced.
        /// </summary>
        public override byte[] BuildSectionData()
        {
            // The template is opened from a growable copy of the file's bytes, and the edited package
            // is saved back into that same stream.
            byte[] templateBytes = ReadAllBytes(GlobalSettings.Instance.EngineeringReportPath.SectionThreadedRodOrCableCalculationTP);
            using (System.IO.MemoryStream memoryStream = new System.IO.MemoryStream())
            {
                memoryStream.Write(templateBytes, 0, templateBytes.Length);
                // Write leaves Position at the end of the data, so the stream is rewound for the
                // package to read the template from its first byte.
                memoryStream.Position = 0;
                // Opened for editing, so replacements made through body are saved into
                // memoryStream when the package is closed.
                using (var doc = WordprocessingDocument.Open(memoryStream, true))
                {
                    // Every call below receives the main document body, not a header or footer
                    // part.
                    var body = doc.MainDocumentPart.Document.Body;
                    // Nullable properties go to SetTextOrRemoveRowForNullValue with their name
                    // from nameof and this instance, and nameof keeps the name argument in step if
                    // a property is renamed. The calls follow the property declaration order, and
                    // every property of the class is passed exactly once, so comparing the two
                    // lists shows at once if one is missed.
                    SetTextOrRemoveRowForNullValue(body, nameof(ThetaTransLeft), this, ThetaTransLeft);
                    SetTextOrRemoveRowForNullValue(body, nameof(ThetaTransRight), this, ThetaTransRight);
                    SetTextOrRemoveRowForNullValue(body, nameof(ThetaLongFrontLeft), this, ThetaLongFrontLeft);
                    SetTextOrRemoveRowForNullValue(body, nameof(ThetaLongFrontRight), this, ThetaLongFrontRight);
                    SetTextOrRemoveRowForNullValue(body, nameof(ThetaLongBackLeft), this, ThetaLongBackLeft);
                    SetTextOrRemoveRowForNullValue(body, nameof(ThetaLongBackRight), this, ThetaLongBackRight);
                    // The prying factor takes the same call as the forces even though the
                    // constructor gave it no conversion.
                    SetTextOrRemoveRowForNullValue(body, nameof(AnchorPryingFactor), this, AnchorPryingFactor);
                    // Brace forces: transverse left and right first, then the eight longitudinal
                    // tension and compression entries for front/back and left/right.
                    SetTextOrRemoveRowForNullValue(body, nameof(BraceTransTensionLeft), this, BraceTransTensionLeft);
                    SetTextOrRemoveRowForNullValue(body, nameof(BraceTransCompressionLeft), this, BraceTransCompressionLeft);
                    SetTextOrRemoveRowForNullValue(body, nameof(BraceTransTensionRight), this, BraceTransTensionRight);
                    SetTextOrRemoveRowForNullValue(body, nameof(BraceTransCompressionRight), this, BraceTransCompressionRight);
                    SetTextOrRemoveRowForNullValue(body, nameof(BraceLongTensionFrontLeft), this, BraceLongTensionFrontLeft);
                    SetTextOrRemoveRowForNullValue(body, nameof(BraceLongCompressionFrontLeft), this, BraceLongCompressionFrontLeft);
                    SetTextOrRemoveRowForNullValue(body, nameof(BraceLongTensionBackLeft), this, BraceLongTensionBackLeft);
                    SetTextOrRemoveRowForNullValue(body, nameof(BraceLongCompressionBackLeft), this, BraceLongCompressionBackLeft);
                    SetTextOrRemoveRowForNullValue(body, nameof(BraceLongTensionFrontRight), this, BraceLongTensionFrontRight);
                    SetTextOrRemoveRowForNullValue(body, nameof(BraceLongCompressionFrontRight), this, BraceLongCompressionFrontRight);
                    SetTextOrRemoveRowForNullValue(body, nameof(BraceLongTensionBackRight), this, BraceLongTensionBackRight);
                    SetTextOrRemoveRowForNullValue(body, nameof(BraceLongCompressionBackRight), this, BraceLongCompressionBackRight);
                    // Anchor forces: twelve calls, tension and shear for each of the two
                    // transverse sides and four longitudinal positions, 2×2 + 4×2.
                    SetTextOrRemoveRowForNullValue(body, nameof(AnchorTransTensionLeft), this, AnchorTransTensionLeft);
                    SetTextOrRemoveRowForNullValue(body, nameof(AnchorTransShearLeft), this, AnchorTransShearLeft);
                    SetTextOrRemoveRowForNullValue(body, nameof(AnchorTransTensionRight), this, AnchorTransTensionRight);
                    SetTextOrRemoveRowForNullValue(body, nameof(AnchorTransShearRight), this, AnchorTransShearRight);
                    SetTextOrRemoveRowForNullValue(body, nameof(AnchorLongTensionFrontLeft), this, AnchorLongTensionFrontLeft);
                    SetTextOrRemoveRowForNullValue(body, nameof(AnchorLongShearFrontLeft), this, AnchorLongShearFrontLeft);
                    SetTextOrRemoveRowForNullValue(body, nameof(AnchorLongTensionFrontRight), this, AnchorLongTensionFrontRight);
                    SetTextOrRemoveRowForNullValue(body, nameof(AnchorLongShearFrontRight), this, AnchorLongShearFrontRight);
                    SetTextOrRemoveRowForNullValue(body, nameof(AnchorLongTensionBackLeft), this, AnchorLongTensionBackLeft);
                    SetTextOrRemoveRowForNullValue(body, nameof(AnchorLongShearBackLeft), this, AnchorLongShearBackLeft);
                    SetTextOrRemoveRowForNullValue(body, nameof(AnchorLongTensionBackRight), this, AnchorLongTensionBackRight);
                    SetTextOrRemoveRowForNullValue(body, nameof(AnchorLongShearBackRight), this, AnchorLongShearBackRight);
                    // The hanger tensions are non-nullable, so they use ReplaceTokenWithValue, and
                    // all four of these calls pass the extra argument 2. The nullable hanger
                    // compression values between them keep the other call.
                    ReplaceTokenWithValue(body, nameof(HangerRodTensionLeft), this, HangerRodTensionLeft, 2);
                    ReplaceTokenWithValue(body, nameof(HangerAnchorTensionLeft), this, HangerAnchorTensionLeft, 2);
                    SetTextOrRemoveRowForNullValue(body, nameof(HangerRodCompressionLeft), this, HangerRodCompressionLeft);
                    ReplaceTokenWithValue(body, nameof(HangerRodTensionRight), this, HangerRodTensionRight, 2);
                    ReplaceTokenWithValue(body, nameof(HangerAnchorTensionRight), this, HangerAnchorTensionRight, 2);
                    SetTextOrRemoveRowForNullValue(body, nameof(HangerRodCompressionRight), this, HangerRodCompressionRight);

                    // Close saves the edited package into memoryStream. ToArray on the next line
                    // still runs inside the using block, so without this Close it would run before
                    // disposal and return the unedited template bytes.
                    doc.Close();
                    // ToArray returns a new array copy of the stream's contents, which stays valid
                    // after the stream is disposed.
                    return memoryStream.ToArray();
                }
            }
        }
    }
}
