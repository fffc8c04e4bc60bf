/*
 * Builds the threaded rod or cable calculation part of an engineering report and attaches the
 * brace layout section that matches the support type. The constructor creates at most one of four
 * layout sections, chosen by the runtime type of the support info. BuildSectionData fills the
 * prefab id and force rows of its template, keeping the combined longitudinal force row for single
 * layouts and the left and right rows for trapeze layouts. Rows whose force is not positive are
 * removed, and the section break is removed before the bytes are taken. The chosen layout section
 * then builds its own bytes and the two documents are merged.
 */
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using SydeNor.Data;
using SydeNor.Reporting;
using MelleVik.HELPERS.Reports.Models.EngineeringInfo;
using System;
using System.IO;
using System.Linq;

namespace MelleVik.HELPERS.Reports.EngineeringReport
{
    class ThreadedRodOrCable : SectionBase
    {

        BraceLayoutType braceLayoutType;

        /// <summary>
        /// Report  token for [prefab.id]
        /// </summary>
        [ReportToken("[prefab.id]")]
        public string PrefabId { get; set; }

        /// <summary>
        /// Report token for [force.trans] from engineering
        /// </summary>
        [ReportToken("[force.trans]")]
        public double ForceTransverse { get; set; }

        /// <summary>
        /// Report token for [force.long] from engineering
        /// </summary>
        [ReportToken("[force.long]")]
        public double ForceLongitudinal { get; set; }

        /// <summary>
        /// Report token for [force.long.left] from engineering
        /// </summary>
        [ReportToken("[force.long.left]")]
        public double ForceLongitudinalLeft { get; set; }

        /// <summary>
        /// Report token for [force.long.right] from engineering
        /// </summary>
        [ReportToken("[force.long.right]")]
        public double ForceLongitudinalRight { get; set; }

        /// <summary>
        /// Report section being used for Single perpendicular brace layout
        /// </summary>
        public SinglePerpendicularBraceLayout SinglePerpendicularBraceLayoutSection { get; private set; }

        /// <summary>
        /// Report section being used for Trapeze perpendicular brace layout
        /// </summary>
        public TrapezePerendicularBraceLayout TrapezePerendicularBraceLayoutSection { get; private set; }

        /// <summary>
        /// Report section being used for single splayed brace layout
        /// </summary>
        public SingleSplayedBraceLayout SingleSplayedBraceLayoutSection { get; private set; }

        /// <summary>
        /// Report section being used for trapeze splayed brace layout
        /// </summary>
        public TrapezeSplayedBraceLayout TrapezeSplayedBraceLayoutSection { get; private set; }

        /// <summary>
        /// Each as cast yields null for a non-matching type, so the if/else chain creates only the
        /// section for the first matching type in this order; a null or unrecognized support info
        /// leaves all four sections null.
        /// </summary>
        public ThreadedRodOrCable(SeismicSupportInfoBase seismicSupportInfo, BraceLayoutType braceLayoutType)
        {
            this.braceLayoutType = braceLayoutType;
            // Default prefab id until a caller assigns one; the force properties start at 0, which
            // removes their rows unless they are set.
            PrefabId = "Prefab ID";

            var seispinfo = seismicSupportInfo as SinglePerpendicularSeismicSupportInfo;
            var seissinfo = seismicSupportInfo as SingleSplayedSeismicSupportInfo;
            var seimespinfo = seismicSupportInfo as TrapezePerpendicularSeismicSupportInfo;
            var seimessinfo = seismicSupportInfo as TrapezeSplayedSeismicSupportInfo;

            if (seispinfo != null)
            {
                SinglePerpendicularBraceLayoutSection = new SinglePerpendicularBraceLayout(seispinfo);

            }
            else if (seissinfo != null) 
            {
                SingleSplayedBraceLayoutSection = new SingleSplayedBraceLayout(seissinfo);
            }
            else if (seimespinfo != null)
            {
                TrapezePerendicularBraceLayoutSection = new TrapezePerendicularBraceLayout(seimespinfo);
            }
            else if (seimessinfo != null) 
            {
                TrapezeSplayedBraceLayoutSection = new TrapezeSplayedBraceLayout(seimessinfo);
            }

        }
        /// <summary>
        /// Creates the threaded rod or cable section, combines it with the brace layout section and returns the bytes array result
        /// </summary>
        public override byte[] BuildSectionData()
        {
            #region Body
            using (var stream = new MemoryStream())
            {
                var templateSectionBytecodes =
                    ReadAllBytes(GlobalSettings.Instance.EngineeringReportPath.SectionThreadedRodOrCableCalculation);
                stream.Write(templateSectionBytecodes, 0, templateSectionBytecodes.Length);

                using (WordprocessingDocument wordDoc = WordprocessingDocument.Open(stream, true))
                {
                    Body body = wordDoc.MainDocumentPart.Document.Body;

                    ReplaceTokenWithValue(body, "PrefabId", this, PrefabId);

                    // Single line layouts use the combined longitudinal force and transverse force
                    if (SinglePerpendicularBraceLayoutSection != null || SingleSplayedBraceLayoutSection != null)
                    {
                        // The check is strictly positive: a longitudinal force of 0 or below
                        // removes the row, while a value such as 12.5 is written with the extra
                        // argument 2.
                        if (ForceLongitudinal > 0)
                        {
                            ReplaceTokenWithValue(body,"ForceLongitudinal", this, ForceLongitudinal, 2);
                        }
                        else
                        {
                            RemoveTableRowContainingToken(body, "ForceLongitudinal", this);
                        }

                        // Single layouts never show the left and right longitudinal rows, so both
                        // are removed whatever their values.
                        RemoveTableRowContainingToken(body, "ForceLongitudinalLeft", this);
                        RemoveTableRowContainingToken(body, "ForceLongitudinalRight", this);

                        if (ForceTransverse > 0)
                        {
                            ReplaceTokenWithValue(body,"ForceTransverse", this, ForceTransverse, 2);
                        }
                        else
                        {
                            RemoveTableRowContainingToken(body, "ForceTransverse", this);
                        }
                    }
                    // Trapeze layouts use left and right longitudinal force and transverse force
                    else if (TrapezePerendicularBraceLayoutSection != null || TrapezeSplayedBraceLayoutSection != null)
                    {
                        // Trapeze layouts show left and right longitudinal forces separately, and
                        // each row is kept only when its force is positive.
                        if (ForceLongitudinalLeft > 0)
                        {
                            ReplaceTokenWithValue(body,"ForceLongitudinalLeft", this, ForceLongitudinalLeft, 2);
                        }
                        else
                        {
                            RemoveTableRowContainingToken(body, "ForceLongitudinalLeft", this);
                        }

                        if (ForceLongitudinalRight > 0)
                        {
                            ReplaceTokenWithValue(body,"ForceLongitudinalRight", this, ForceLongitudinalRight, 2);
                        }
                        else
                        {
                            RemoveTableRowContainingToken(body, "ForceLongitudinalRight", this);
                        }

                        // The combined longitudinal row is always dropped for trapeze layouts,
                        // even when ForceLongitudinal is set.
                        RemoveTableRowContainingToken(body, "ForceLongitudinal", this);

                        if (ForceTransverse > 0)
                        {
                            ReplaceTokenWithValue(body,"ForceTransverse", this, ForceTransverse, 2);
                        }
                        else
                        {
                            RemoveTableRowContainingToken(body, "ForceTransverse", this);
                        }

                    }

                    // This is reached in every case, including when no layout section exists; then
                    // neither force branch has run, so only PrefabId has been filled.
                    RemoveSectionBreak(body);

                    wordDoc.Close();
                }

                var wordBytes = stream.ToArray();

                // Finds the single layout section the constructor may have created; the private
                // setters mean no other code can set a second one.
                SectionBase wholeLayoutSection = null;
                if (SinglePerpendicularBraceLayoutSection != null)
                    wholeLayoutSection = SinglePerpendicularBraceLayoutSection;
                else if (SingleSplayedBraceLayoutSection != null)
                    wholeLayoutSection = SingleSplayedBraceLayoutSection;
                else if (TrapezePerendicularBraceLayoutSection != null)
                    wholeLayoutSection = TrapezePerendicularBraceLayoutSection;
                else if (TrapezeSplayedBraceLayoutSection != null)
                    wholeLayoutSection = TrapezeSplayedBraceLayoutSection;

                // Stays null when no layout section exists and is passed to the merge as is.
                byte[] layoutInfo = null;
                if (wholeLayoutSection != null)
                {
                    layoutInfo = wholeLayoutSection.BuildSectionData();
                }
                // The merge result replaces this section's bytes, so the calculation and its
                // layout are returned as one document.
                wordBytes = SydeNor.Reporting.MergeTool.MergeWordDocuments(layoutInfo, wordBytes);
                return wordBytes;
            }

            #endregion
        }
    }
}
