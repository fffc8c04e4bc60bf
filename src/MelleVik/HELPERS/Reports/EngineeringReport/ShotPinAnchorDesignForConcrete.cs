/*
 * Produces the shot pin anchor design section for concrete as Word document bytes. The constructor
 * fills most text properties with label placeholders, and callers then set the design values.
 * BuildSectionData copies the configured template into an expandable MemoryStream, opens it,
 * replaces its first image part with the configured detail image, and swaps each property's
 * placeholder for its value. InteractionUtilization decides the layout: its row is filled when
 * positive and removed otherwise. The edited package is saved into the stream on close and
 * returned as bytes.
 */
using DocumentFormat.OpenXml.Packaging;
using System;
using System.IO;

namespace MelleVik.HELPERS.Reports.EngineeringReport
{
    internal class ShotPinAnchorDesignForConcrete : SectionBase
    {
        /// <summary>
        /// Each ReportToken attribute is the placeholder text replaced by that property's value;
        /// BuildSectionData looks it up by passing nameof the property, so renames stay consistent.
        /// </summary>
        [ReportToken("[prefab.id]")]
        public string PrefabId { get; set; }

        [ReportToken("[anchor.family]")]
        public string AnchorFamily { get; set; }

        [ReportToken("[anchor.sku]")]
        public string AnchorSKU { get; set; }

        [ReportToken("[nominal.size]")]
        public string NominalSize { get; set; }

        [ReportToken("[nominal.embedment]")]
        public string NominalEmbedment { get; set; }

        [ReportToken("[esr.number]")]
        public string EsrNumber { get; set; }

        /// <summary>
        /// Nullable so that an absent revision date can print as empty text, unlike EsrIssuedDate,
        /// which always prints a date.
        /// </summary>
        [ReportToken("[esr.revision.date]")]
        public DateTime? EsrRevisionDate { get; set; }

        [ReportToken("[esr.issued.date]")]
        public DateTime EsrIssuedDate { get; set; }

        [ReportToken("[concrete.type]")]
        public string ConcreteType { get; set; }

        [ReportToken("[concrete.state]")]
        public string ConcreteState { get; set; }

        [ReportToken("[concrete.strength]")]
        public double ConcreteStrength { get; set; }

        [ReportToken("[min.edge.distance]")]
        public double MinimumEdgeDistance { get; set; }

        [ReportToken("[min.spacing]")]
        public double MinimumAnchorSpacing { get; set; }

        [ReportToken("[min.concrete.member.thickness]")]
        public double MinimumConcreteMemberThickness { get; set; }

        [ReportToken("[tension.capacity]")]
        public double TensionCapacity { get; set; }

        [ReportToken("[tension.load]")]
        public double TensionLoad { get; set; }

        [ReportToken("[tension.utilization]")]
        public double TensionUtilization { get; set; }

        [ReportToken("[shear.capacity]")]
        public double ShearCapacity { get; set; }

        [ReportToken("[shear.load]")]
        public double ShearLoad { get; set; }

        [ReportToken("[shear.utilization]")]
        public double ShearUtilization { get; set; }

        [ReportToken("[interaction.utilization]")]
        public double InteractionUtilization { get; set; }

        [ReportToken("[description]")]
        public string Description { get; set; }

        [ReportToken("[deck.profile]")]
        public string DeckProfile { get; set; }

        /// <summary>
        /// Label defaults keep the template readable when a caller sets nothing. PrefabId and
        /// NominalEmbedment get no default, and a null string passed to string.Replace removes the
        /// placeholder text.
        /// </summary>
        public ShotPinAnchorDesignForConcrete()
        {
            AnchorFamily = "Family";
            AnchorSKU = "SKU";
            ConcreteType = "Concrete Type";
            ConcreteState = "Uncracked concrete";
            NominalSize = "Nom. Size";
            EsrNumber = "ESR Number";
            EsrRevisionDate = null;
            // The issued date defaults to the moment the section object is created.
            EsrIssuedDate = DateTime.Now;
            Description = "Description";
            DeckProfile = "Deck Profile";
        }

        public override byte[] BuildSectionData()
        {
            byte[] bytes = new byte[0];
            
            using (var memoryStream = new MemoryStream())
            {
                byte[] stream = ReadAllBytes(SydeNor.Data.GlobalSettings.Instance.EngineeringReportPath.SectionShotPinAnchorConcrete);

                // Add this stream to the memory stream and open as word doc
                memoryStream.Write(stream, 0, stream.Length);
                using (var wordprocessingDocument = WordprocessingDocument.Open(memoryStream, true))
                {
                    var fileBody = wordprocessingDocument.MainDocumentPart.Document.Body;

                    #region Image replacements
                    // The image is swapped before text replacement. The first image part in
                    // package order is replaced, and a missing file keeps the template picture.
                    ReplaceFirstImagePartContents(wordprocessingDocument.MainDocumentPart, GetImagePath());
                    #endregion

                    #region Text replacements
                    ReplaceTokenWithValue(fileBody, nameof(PrefabId), this, PrefabId);
                    ReplaceTokenWithValue(fileBody, nameof(AnchorFamily), this, AnchorFamily);
                    ReplaceTokenWithValue(fileBody, nameof(AnchorSKU), this, AnchorSKU);
                    ReplaceTokenWithValue(fileBody, nameof(NominalSize), this, NominalSize);
                    ReplaceTokenWithValue(fileBody, nameof(NominalEmbedment), this, NominalEmbedment);
                    ReplaceTokenWithValue(fileBody, nameof(EsrNumber), this, EsrNumber);
                    // Null prints as empty text and 1900-01-01 as NA, through the nullable date
                    // overload.
                    ReplaceTokenWithValue(fileBody, nameof(EsrRevisionDate), this, EsrRevisionDate);
                    ReplaceTokenWithValue(fileBody, nameof(EsrIssuedDate), this, EsrIssuedDate);
                    ReplaceTokenWithValue(fileBody, nameof(ConcreteType), this, ConcreteType);
                    ReplaceTokenWithValue(fileBody, nameof(ConcreteState), this, ConcreteState);
                    // Numeric values from here on print with two decimals, and double.MaxValue
                    // prints as NA.
                    ReplaceTokenWithValue(fileBody, nameof(ConcreteStrength), this, ConcreteStrength);
                    ReplaceTokenWithValue(fileBody, nameof(MinimumEdgeDistance), this, MinimumEdgeDistance);
                    ReplaceTokenWithValue(fileBody, nameof(MinimumAnchorSpacing), this, MinimumAnchorSpacing);
                    ReplaceTokenWithValue(fileBody, nameof(MinimumConcreteMemberThickness), this, MinimumConcreteMemberThickness);
                    ReplaceTokenWithValue(fileBody, nameof(TensionCapacity), this, TensionCapacity);
                    ReplaceTokenWithValue(fileBody, nameof(TensionLoad), this, TensionLoad);
                    ReplaceTokenWithValue(fileBody, nameof(TensionUtilization), this, TensionUtilization);
                    ReplaceTokenWithValue(fileBody, nameof(ShearCapacity), this, ShearCapacity);
                    ReplaceTokenWithValue(fileBody, nameof(ShearLoad), this, ShearLoad);
                    ReplaceTokenWithValue(fileBody, nameof(ShearUtilization), this, ShearUtilization);
                    ReplaceTokenWithValue(fileBody, nameof(Description), this, Description);
                    ReplaceTokenWithValue(fileBody, nameof(DeckProfile), this, DeckProfile);
                    #endregion

                    #region Formatting changes
                    // A positive interaction utilization is printed, so 0.8734 becomes 0.87; zero
                    // or a negative value removes the row holding its placeholder from the first
                    // table that has it.
                    if (InteractionUtilization > 0)
                        ReplaceTokenWithValue(fileBody, nameof(InteractionUtilization), this, InteractionUtilization);
                    else
                        RemoveTableRowContainingToken(fileBody, nameof(InteractionUtilization), this);
                    #endregion

                    // Closing writes the edits into memoryStream before its bytes are taken.
                    wordprocessingDocument.Close();
                }

                // The bytes are read after the document is disposed, so they include all saved
                // edits.
                bytes = memoryStream.ToArray();
            }

            return bytes;
        }

        /// <summary>
        /// Path of the shot-fired pin detail image, taken from the global report settings on each
        /// call.
        /// </summary>
        private string GetImagePath()
        {
            return SydeNor.Data.GlobalSettings.Instance.EngineeringReportPath.ImageShotFiredPinDetail;
        }
    }
}
