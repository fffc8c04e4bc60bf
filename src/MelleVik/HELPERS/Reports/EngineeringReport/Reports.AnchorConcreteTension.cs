/*
 * Fills the anchor-in-concrete section of an engineering report from two Word templates.
 * BuildSectionData copies the tension template into memory and swaps its first image for one that
 * GetImagePath picks from the anchor family. It then replaces each bracketed token with the value
 * of its property and trims the seismic rows and labels. When the instance was built with
 * considerShearStresses set, a second shear template is filled the same way and merged with the
 * tension bytes. Callers set the public properties before calling BuildSectionData, which only
 * reads them.
 */
using System;
using System.IO;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using SydeNor.Data;
using SydeNor.Reporting;

namespace MelleVik.HELPERS.Reports.EngineeringReport
{
    /// <summary>
    /// Each property carries a ReportToken attribute with the bracketed text that marks its place
    /// in the templates. BuildSectionData passes the property name, this instance and the value to
    /// the replace helpers for each one.
    /// </summary>
    class AnchorDesignForConcrete : SectionBase
    {
        #region ... Properties ...

        /// <summary>
        /// Fixed at construction. It decides whether the shear template is filled and merged after
        /// the tension one.
        /// </summary>
        public bool ConsiderShearStresses { get; private set; }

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

        [ReportToken("[effective.embedment]")]
        public double EffectiveEmbedment { get; set; }

        [ReportToken("[esr.number]")]
        public string EsrNumber { get; set; }

        /// <summary>
        /// Nullable, and left null by the constructor until a caller sets it, unlike the issued
        /// date, which always holds a value.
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

        [ReportToken("[critical.edge.distance]")]
        public double CriticalEdgeDistance { get; set; }

        [ReportToken("[min.spacing]")]
        public double MinimumAnchorSpacing { get; set; }

        [ReportToken("[min.concrete.member.thickness]")]
        public double MinimumConcreteMemberThickness { get; set; }

        [ReportToken("[anchor.ductility]")]
        public string AnchorDuctility { get; set; }

        [ReportToken("[supplemental.reinforcement]")]
        public string SupplementalReinforcement { get; set; }

        [ReportToken("[edge.reinforcement]")]
        public string EdgeReinforcement { get; set; }

        [ReportToken("[reinforcement.spacing.tension]")]
        public string ReinforcementSpacingTension { get; set; }

        [ReportToken("[reinforcement.spacing.shear]")]
        public string ReinforcementSpacingShear { get; set; }

        [ReportToken("[steel.tension.capacity]")]
        public double SteelTensionCapacity { get; set; }

        [ReportToken("[steel.tension.load]")]
        public double SteelTensionLoad { get; set; }

        [ReportToken("[steel.tension.utilization]")]
        public double SteelTensionUtilization { get; set; }

        [ReportToken("[concrete.tension.capacity]")]
        public double ConcreteTensionCapacity { get; set; }

        [ReportToken("[concrete.tension.load]")]
        public double ConcreteTensionLoad { get; set; }

        [ReportToken("[concrete.tension.utilization]")]
        public double ConcreteTensionUtilization { get; set; }

        [ReportToken("[pryout.tension.capacity]")]
        public double PryoutTensionCapacity { get; set; }

        [ReportToken("[pryout.tension.load]")]
        public double PryoutTensionLoad { get; set; }

        [ReportToken("[pryout.tension.utilization]")]
        public double PryoutTensionUtilization { get; set; }

        [ReportToken("[controlling.tension.capacity]")]
        public double ControllingTensionCapacity { get; set; }

        [ReportToken("[controlling.tension.load]")]
        public double ControllingTensionLoad { get; set; }

        [ReportToken("[controlling.tension.utilization]")]
        public double ControllingTensionUtilization { get; set; }


        /// <summary>
        /// The build step compares this against the exact, case-sensitive string Yes. Any other
        /// value, including the null it starts with, strips the seismic load rows and labels from
        /// the tension part.
        /// </summary>
        [ReportToken("[has.seismic.loads]")]
        public string HasSeismicLoads { get; set; }

        [ReportToken("[steel.shear.capacity]")]
        public double SteelShearCapacity { get; set; }

        [ReportToken("[steel.shear.load]")]
        public double SteelShearLoad { get; set; }

        [ReportToken("[steel.shear.utilization]")]
        public double SteelShearUtilization { get; set; }

        [ReportToken("[concrete.shear.capacity]")]
        public double ConcreteShearCapacity { get; set; }

        [ReportToken("[concrete.shear.load]")]
        public double ConcreteShearLoad { get; set; }

        [ReportToken("[concrete.shear.utilization]")]
        public double ConcreteShearUtilization { get; set; }

        [ReportToken("[pryout.shear.capacity]")]
        public double PryoutShearCapacity { get; set; }

        [ReportToken("[pryout.shear.load]")]
        public double PryoutShearLoad { get; set; }

        [ReportToken("[pryout.shear.utilization]")]
        public double PryoutShearUtilization { get; set; }

        [ReportToken("[controlling.shear.capacity]")]
        public double ControllingShearCapacity { get; set; }

        [ReportToken("[controlling.shear.load]")]
        public double ControllingShearLoad { get; set; }

        [ReportToken("[controlling.shear.utilization]")]
        public double ControllingShearUtilization { get; set; }

        /// <summary>
        /// Only the shear template receives this value, so it reaches the output only when
        /// ConsiderShearStresses is true.
        /// </summary>
        [ReportToken("[normalized.interaction.utilization]")]
        public double InteractionUtilization { get; set; }

        #endregion ... Properties ...

        #region ... Constructors ...

        /// <summary>
        /// Gives default text to the family, SKU, ductility, concrete, size and ESR fields.
        /// PrefabId, NominalEmbedment, HasSeismicLoads and the reinforcement strings stay null, and
        /// every numeric result stays 0, until a caller sets them.
        /// </summary>
        public AnchorDesignForConcrete(bool considerShearStresses)
        {
            ConsiderShearStresses = considerShearStresses;
            AnchorFamily = "Family";
            AnchorSKU = "SKU";
            AnchorDuctility = "Yes";
            ConcreteType = "Concrete Type";
            ConcreteState = "Uncracked concrete";
            NominalSize = "Nom. Size";
            EsrNumber = "ESR Number";
            EsrRevisionDate = null;
            // The issued date defaults to the current local time at construction.
            EsrIssuedDate = DateTime.Now;
        }

        #endregion ... Constructors ...

        #region ... Processors ...

        /// <summary>
        /// Returns the finished section as docx bytes: the tension part alone, or the merge of the
        /// shear part with it when ConsiderShearStresses is true. The empty array it starts with is
        /// overwritten on both paths before returning.
        /// </summary>
        public override byte[] BuildSectionData()
        {
            byte[] returnValue = new byte[0];

            // Generate tension report first
            using (var tensionStream = new MemoryStream())
            {
                // The template bytes go into a new expandable MemoryStream that is opened for
                // editing. The file on disk is only read, and the in-memory package can grow as
                // text is replaced.
                byte[] templateBytes = ReadAllBytes(GlobalSettings.Instance.EngineeringReportPath.SectionAnchorConcreteSeismicTension);
                tensionStream.Write(templateBytes, 0, templateBytes.Length);
                using (WordprocessingDocument doc = WordprocessingDocument.Open(tensionStream, true))
                {
                    Body body = doc.MainDocumentPart.Document.Body;

                    // Runs before any token replacement. The image path depends on AnchorFamily
                    // and AnchorSKU as they stand when this method is called.
                    ReplaceFirstImagePartContents(doc.MainDocumentPart, GetImagePath());

                    ReplaceTokenWithValue(body, nameof(PrefabId), this, PrefabId);
                    ReplaceTokenWithValue(body, nameof(AnchorFamily), this, AnchorFamily);
                    ReplaceTokenWithValue(body, nameof(AnchorSKU), this, AnchorSKU);
                    ReplaceTokenWithValue(body, nameof(NominalSize), this, NominalSize);
                    ReplaceTokenWithValue(body, nameof(NominalEmbedment), this, NominalEmbedment);
                    // Doubles go through the same helper as strings and dates, but carry an extra
                    // argument of 2 that the string and date calls don't pass.
                    ReplaceTokenWithValue(body, nameof(EffectiveEmbedment), this, EffectiveEmbedment, 2);
                    ReplaceTokenWithValue(body, nameof(EsrNumber), this, EsrNumber);
                    ReplaceTokenWithValue(body, nameof(EsrRevisionDate), this, EsrRevisionDate);
                    ReplaceTokenWithValue(body, nameof(EsrIssuedDate), this, EsrIssuedDate);
                    ReplaceTokenWithValue(body, nameof(ConcreteType), this, ConcreteType);
                    ReplaceTokenWithValue(body, nameof(ConcreteState), this, ConcreteState);
                    ReplaceTokenWithValue(body, nameof(ConcreteStrength), this, ConcreteStrength, 2);
                    ReplaceTokenWithValue(body, nameof(MinimumEdgeDistance), this, MinimumEdgeDistance, 2);
                    ReplaceTokenWithValue(body, nameof(CriticalEdgeDistance), this, CriticalEdgeDistance, 2);
                    ReplaceTokenWithValue(body, nameof(MinimumAnchorSpacing), this, MinimumAnchorSpacing, 2);
                    ReplaceTokenWithValue(body, nameof(MinimumConcreteMemberThickness), this, MinimumConcreteMemberThickness, 2);
                    ReplaceTokenWithValue(body, nameof(AnchorDuctility), this, AnchorDuctility);
                    ReplaceTokenWithValue(body, nameof(SupplementalReinforcement), this, SupplementalReinforcement);
                    ReplaceTokenWithValue(body, nameof(EdgeReinforcement), this, EdgeReinforcement);
                    ReplaceTokenWithValue(body, nameof(ReinforcementSpacingTension), this, ReinforcementSpacingTension);
                    ReplaceTokenWithValue(body, nameof(ReinforcementSpacingShear), this, ReinforcementSpacingShear);
                    ReplaceTokenWithValue(body, nameof(SteelTensionCapacity), this, SteelTensionCapacity, 2);
                    ReplaceTokenWithValue(body, nameof(SteelTensionLoad), this, SteelTensionLoad, 2);
                    ReplaceTokenWithValue(body, nameof(SteelTensionUtilization), this, SteelTensionUtilization, 2);
                    ReplaceTokenWithValue(body, nameof(ConcreteTensionCapacity), this, ConcreteTensionCapacity, 2);
                    ReplaceTokenWithValue(body, nameof(ConcreteTensionLoad), this, ConcreteTensionLoad, 2);
                    ReplaceTokenWithValue(body, nameof(ConcreteTensionUtilization), this, ConcreteTensionUtilization, 2);
                    ReplaceTokenWithValue(body, nameof(PryoutTensionCapacity), this, PryoutTensionCapacity, 2);
                    ReplaceTokenWithValue(body, nameof(PryoutTensionLoad), this, PryoutTensionLoad, 2);
                    ReplaceTokenWithValue(body, nameof(PryoutTensionUtilization), this, PryoutTensionUtilization, 2);
                    ReplaceTokenWithValue(body, nameof(ControllingTensionCapacity), this, ControllingTensionCapacity, 2);
                    ReplaceTokenWithValue(body, nameof(ControllingTensionLoad), this, ControllingTensionLoad, 2);
                    ReplaceTokenWithValue(body, nameof(ControllingTensionUtilization), this, ControllingTensionUtilization, 2);
                    // This token is filled before the check below, which reads the same
                    // HasSeismicLoads value.
                    ReplaceTokenWithValue(body, nameof(HasSeismicLoads), this, HasSeismicLoads);

                    // Without seismic loads, the row holding the Tension Load label is removed,
                    // and the Shear Load label and the clause note are blanked. These literal
                    // strings are matched against the template text.
                    if (HasSeismicLoads != "Yes")
                    {
                        RemoveTableRowContainingText(body, "Tension Load:");
                        ReplaceTextWithValue(body, "Shear Load:", "", true);
                        ReplaceTextWithValue(body, "Yes (17.2.3.5.3.(b))", "", true);
                    }

                    // ConsiderSeismic is separate from HasSeismicLoads. It only decides whether
                    // the two seismic word tokens get text or are blanked, and each token keeps
                    // its own last argument (true for the first, false for the second) in both
                    // branches.
                    if (ConsiderSeismic)
                    {
                        ReplaceTextWithValue(body, "[seismic.word]", "seis", true);
                        ReplaceTextWithValue(body, "[seismic.tension.word]", "Tension", false);
                    }
                    else
                    {
                        ReplaceTextWithValue(body, "[seismic.word]", "", true);
                        ReplaceTextWithValue(body, "[seismic.tension.word]", "", false);
                    }

                    // Closing writes the edited parts back into tensionStream. ToArray runs only
                    // after the using block, so the bytes include every replacement made above.
                    doc.Close();
                }

                returnValue = tensionStream.ToArray();
            }
            
            // The tension bytes are final at this point, and the shear block only combines them
            // with a second document.
            if (ConsiderShearStresses)
            {
                // get array of bytes from shear report, merge with tension report
                using (var shearStream = new MemoryStream())
                {
                    // The shear template gets the same copy-into-memory treatment as the tension
                    // template, but its image part is left as it is.
                    byte[] templateBytes = ReadAllBytes(GlobalSettings.Instance.EngineeringReportPath.SectionAnchorConcreteSeismicShear);
                    shearStream.Write(templateBytes, 0, templateBytes.Length);
                    using (WordprocessingDocument doc = WordprocessingDocument.Open(shearStream, true))
                    {
                        Body body = doc.MainDocumentPart.Document.Body;

                        ReplaceTokenWithValue(body, nameof(SteelShearCapacity), this, SteelShearCapacity, 2);
                        ReplaceTokenWithValue(body, nameof(SteelShearLoad), this, SteelShearLoad, 2);
                        ReplaceTokenWithValue(body, nameof(SteelShearUtilization), this, SteelShearUtilization, 2);

                        // A capacity of exactly 0 removes the table row holding this token instead
                        // of printing a zero. Any nonzero value, however small, is printed with
                        // the same argument of 2.
                        if (ConcreteShearCapacity.Equals(0))
                        {
                            RemoveTableRowContainingToken(body, nameof(ConcreteShearCapacity), this);
                        }
                        else
                        {
                            ReplaceTokenWithValue(body, nameof(ConcreteShearCapacity), this, ConcreteShearCapacity, 2);
                        }

                        ReplaceTokenWithValue(body, nameof(ConcreteShearLoad), this, ConcreteShearLoad, 2);
                        ReplaceTokenWithValue(body, nameof(ConcreteShearUtilization), this, ConcreteShearUtilization, 2);

                        // Same rule as for concrete shear: a pryout capacity of exactly 0 drops
                        // its row, and anything else is printed.
                        if (PryoutShearCapacity.Equals(0))
                        {
                            RemoveTableRowContainingToken(body, nameof(PryoutShearCapacity), this);
                        }
                        else
                        {
                            ReplaceTokenWithValue(body, nameof(PryoutShearCapacity), this, PryoutShearCapacity, 2);
                        }

                        ReplaceTokenWithValue(body, nameof(PryoutShearLoad), this, PryoutShearLoad, 2);
                        ReplaceTokenWithValue(body, nameof(PryoutShearUtilization), this, PryoutShearUtilization, 2);
                        ReplaceTokenWithValue(body, nameof(ControllingShearCapacity), this, ControllingShearCapacity, 2);
                        ReplaceTokenWithValue(body, nameof(ControllingShearLoad), this, ControllingShearLoad, 2);
                        ReplaceTokenWithValue(body, nameof(ControllingShearUtilization), this, ControllingShearUtilization, 2);
                        // The shear template repeats the controlling tension tokens next to the
                        // interaction value, so they are filled again here from the same
                        // properties used in the tension part.
                        ReplaceTokenWithValue(body, nameof(ControllingTensionCapacity), this, ControllingTensionCapacity, 2);
                        ReplaceTokenWithValue(body, nameof(ControllingTensionLoad), this, ControllingTensionLoad, 2);
                        ReplaceTokenWithValue(body, nameof(ControllingTensionUtilization), this, ControllingTensionUtilization, 2);
                        ReplaceTokenWithValue(body, nameof(InteractionUtilization), this, InteractionUtilization, 2);

                        doc.Close();
                    }

                    // The shear bytes are the first argument and the tension bytes built above are
                    // the second. The merged result replaces returnValue.
                    returnValue = MergeTool.MergeWordDocuments(shearStream.ToArray(), returnValue);
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Maps AnchorFamily to a configured detail image path by exact, case-sensitive match. Four
        /// related families share one image, and one family picks between an exterior and an
        /// interior image by SKU. A null or unlisted family reaches the default case and yields an
        /// empty string.
        /// </summary>
        private string GetImagePath()
        {
            switch (AnchorFamily)
            {
                case "BANG-IT":
                    return GlobalSettings.Instance.EngineeringReportPath.ImageAnchorBangItDetail;
                case "DDI+":
                    return GlobalSettings.Instance.EngineeringReportPath.ImageAnchorDdiDetail;
                case "HANGERMATE+":

                    // special circumstances for the exterior HangerMATE
                    if (AnchorSKU == "PFM1421000")
                    {
                        // Only this single SKU takes the exterior image. Every other SKU in the
                        // family falls through to the interior image below.
                        return GlobalSettings.Instance.EngineeringReportPath.ImageAnchorHangermateExteriorDetail;
                    }
                    return GlobalSettings.Instance.EngineeringReportPath.ImageAnchorHangermateInteriorDetail;
                case "MINI-UNDERCUT+":
                    return GlobalSettings.Instance.EngineeringReportPath.ImageAnchorMiniUndercutDetail;
                case "POWER-STUD+ SD1":
                case "POWER-STUD+ SD2":
                case "POWER-STUD+ SD4":
                case "POWER-STUD+ SD6":
                    return GlobalSettings.Instance.EngineeringReportPath.ImageAnchorPowerStudDetail;
                case "SCREW-BOLT+":
                    return GlobalSettings.Instance.EngineeringReportPath.ImageAnchorScrewBoltDetail;
                case "SNAKE+":
                    return GlobalSettings.Instance.EngineeringReportPath.ImageAnchorSnakeDetail;
                case "VERTIGO +":
                    return GlobalSettings.Instance.EngineeringReportPath.ImageAnchorVertigoDetail;
                case "WOOD-KNOCKER II+":
                    return GlobalSettings.Instance.EngineeringReportPath.ImageAnchorWoodKnockerIIDetail;
                default:
                    return string.Empty;
            }
        }

        #endregion ... Processors ...
    }
}
