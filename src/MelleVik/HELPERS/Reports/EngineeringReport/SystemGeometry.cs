/*
 * Builds the system geometry part of an engineering report as Word bytes by filling templates read
 * from paths in the global settings. Callers set the two image paths and fill the four row lists,
 * then call BuildSectionData. That method swaps the images and fills the support spacing and
 * hanger tables in the main template. It then merges in a seismic brace section, but only when
 * ConsiderSeismic is set and brace rows exist, and an anchor section that is always built. Each
 * table builder fills the template row holding a token with the first entry and appends a clone of
 * the untouched row for each later entry. On an empty list the anchor, hanger and spacing builders
 * remove that row instead.
 */
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelleVik.HELPERS.Reports.EngineeringReport
{
    /// <summary>
    /// The row lists have private setters, so only their contents change after construction, and
    /// the image paths should be set before BuildSectionData runs.
    /// </summary>
    class SystemGeometry : SectionBase
    {
        /// <summary>
        /// Image from Revit Drawing API of system view from Axonometric Perspective
        /// </summary>
        public string SystemImageIsometricPath { get; set; }

        /// <summary>
        /// Image from Revit Drawing API of system view from top down view
        /// </summary>
        public string SystemImagePlanPath { get; set; }

        /// <summary>
        /// Rows of the anchor summary table
        /// </summary>
        internal List<AnchorSummaryTableRow> AnchorSummaryTableRows { get; private set; }

        /// <summary>
        /// Rows of the hanger summary table
        /// </summary>
        internal List<HangerSummaryTableRow> HangerSummaryTableRows { get; private set; }

        /// <summary>
        /// Rows of the Seismic Brace summary table
        /// </summary>
        internal List<SeismicBraceSummaryTableRow> SeismicBraceSummaryTableRows { get; private set; }

        /// <summary>
        /// Rows of the support spacing summary table
        /// </summary>
        internal List<SupportSpacingSummaryTableRow> SupportSpacingSummaryTableRows { get; private set; }

        /// <summary>
        /// Every list starts empty, so the builders can call Any and iterate without null checks; a
        /// list left empty makes its builder drop the template row instead of filling it.
        /// </summary>
        public SystemGeometry()
        {
            AnchorSummaryTableRows = new List<AnchorSummaryTableRow>();
            HangerSummaryTableRows = new List<HangerSummaryTableRow>();
            SeismicBraceSummaryTableRows = new List<SeismicBraceSummaryTableRow>();
            SupportSpacingSummaryTableRows = new List<SupportSpacingSummaryTableRow>();
        }

        /// <summary>
        /// Creates the system geometry, seismic brace and anchor sections, combines them and returns the bytes array result
        /// </summary>
        public override byte[] BuildSectionData()
        {
            // Every path through the body below replaces this value before the return.
            var wordBytes = new byte[0];

            #region Body
            // The template bytes are copied into an in-memory stream, so the SDK edits this copy
            // rather than the template source, and the next report starts from an unfilled
            // template.
            using (var stream = new System.IO.MemoryStream())
            {
                var templateSectionBytecodes =
                    ReadAllBytes(SydeNor.Data.GlobalSettings.Instance.EngineeringReportPath.SectionSystemGeometry);
                stream.Write(templateSectionBytecodes, 0, templateSectionBytecodes.Length);

                // The second argument true opens the package for editing, which the image swaps,
                // row clones and token replacements below need.
                using (WordprocessingDocument wordDoc = WordprocessingDocument.Open(stream, true))
                {
                    Body body = wordDoc.MainDocumentPart.Document.Body;

                    // The plan image goes to index 0 and the isometric image to index 1; these
                    // indices must match the order in which the template holds its images.
                    ReplaceImagePartContents(wordDoc.MainDocumentPart, SystemImagePlanPath, 0);
                    ReplaceImagePartContents(wordDoc.MainDocumentPart, SystemImageIsometricPath, 1);

                    // Both tables live in the same main template, so they are filled on one open
                    // document before it is closed and its bytes are taken.
                    BuildSupportSpacingSummaryTable(body);

                    BuildHangerSummaryTable(body);

                    // Closing saves the edited package into the stream; ToArray must come after
                    // this, otherwise the bytes would lack the edits made above.
                    wordDoc.Close();
                }
                wordBytes = stream.ToArray();

                // The seismic brace section is optional twice over: ConsiderSeismic must be set,
                // and BuildSeismicBraceSectionData returns null when there are no brace rows, in
                // which case no merge happens.
                if (ConsiderSeismic)
                {
                    var seismicSummaryTableBytes = BuildSeismicBraceSectionData();
                    if (seismicSummaryTableBytes != null)
                    {
                        // The merge result replaces wordBytes, so the anchor merge below works on
                        // the document that already includes any seismic section.
                        wordBytes = SydeNor.Reporting.MergeTool.MergeWordDocuments(
                        seismicSummaryTableBytes,
                        wordBytes);
                    }
                }

                // The anchor section is merged unconditionally, even with no anchor rows; in that
                // case BuildAnchorSummaryTable has removed its token row.
                wordBytes = SydeNor.Reporting.MergeTool.MergeWordDocuments(
                    BuildAnchorSectionData(),
                    wordBytes);
            }
            #endregion

            return wordBytes;
        }

        /// <summary>
        /// Fills the separate seismic brace template in its own stream and returns its bytes for
        /// BuildSectionData to merge.
        /// </summary>
        private byte[] BuildSeismicBraceSectionData()
        {
            // Returning null here is also what keeps BuildSeismicBraceSummaryTable from throwing,
            // because that method calls First without checking for an empty list.
            if (!SeismicBraceSummaryTableRows.Any()) return null;

            using (var stream = new System.IO.MemoryStream())
            {
                var templateSectionBytecodes =
                    ReadAllBytes(SydeNor.Data.GlobalSettings.Instance.EngineeringReportPath.SectionSystemGeometry_SeismicBrace);
                stream.Write(templateSectionBytecodes, 0, templateSectionBytecodes.Length);

                using (WordprocessingDocument wordDoc = WordprocessingDocument.Open(stream, true))
                {
                    Body body = wordDoc.MainDocumentPart.Document.Body;

                    BuildSeismicBraceSummaryTable(body);
                    wordDoc.Close();
                }
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Uses the same fill-and-serialize pattern as the seismic section but has no empty-list
        /// guard, because BuildAnchorSummaryTable handles the empty case itself; so this always
        /// returns a document.
        /// </summary>
        private byte[] BuildAnchorSectionData()
        {
            using (var stream = new System.IO.MemoryStream())
            {
                var templateSectionBytecodes =
                    ReadAllBytes(SydeNor.Data.GlobalSettings.Instance.EngineeringReportPath.SectionSystemGeometry_Anchor);
                stream.Write(templateSectionBytecodes, 0, templateSectionBytecodes.Length);

                using (WordprocessingDocument wordDoc = WordprocessingDocument.Open(stream, true))
                {
                    Body body = wordDoc.MainDocumentPart.Document.Body;

                    BuildAnchorSummaryTable(body);
                    wordDoc.Close();
                }
                return stream.ToArray();
            }
        }
        /// <summary>
        /// Locates the table and its template row by the PrefabId token, fills the template row
        /// with the first entry and appends one clone per further entry, so rows appear in list
        /// order. AppendChild adds clones at the end of the table, so any rows that follow the
        /// template row in the template end up between the first entry and the rest.
        /// </summary>
        private void BuildAnchorSummaryTable(Body body)
        {
            if (AnchorSummaryTableRows.Any())
            {
                // Only the first entry is handed to the lookups, together with the token name,
                // which matches the property of that name carrying the ReportToken placeholder.
                AnchorSummaryTableRow tableRow = AnchorSummaryTableRows.First();

                Table anchorTable =
                    FindFirstTableContainingToken(body, "PrefabId", tableRow);


                // If the template has no table holding the token, the whole list is skipped and
                // the table is left as in the template.
                if (anchorTable != null)
                {
                    TableRow nthRowInClonableFormat = FindFirstRowContainingToken(anchorTable, "PrefabId", tableRow);

                    // The copy is taken before any replacement, so it still holds the
                    // placeholders; every later entry clones this copy rather than the already
                    // filled template row.
                    TableRow clonedNthRow = (TableRow)nthRowInClonableFormat.Clone();

                    foreach (AnchorSummaryTableRow tableValue in AnchorSummaryTableRows)
                    {
                        TableRow tableRowToAppend = nthRowInClonableFormat;
                        // This is a reference comparison with the first element, since the row
                        // classes define no equality of their own. The first entry writes into the
                        // template row itself. If the same row object appears twice in the list,
                        // each occurrence counts as first and no extra row is appended for it.
                        if (tableValue != AnchorSummaryTableRows.First())
                        {
                            tableRowToAppend = (TableRow)clonedNthRow.Clone();
                            anchorTable.AppendChild(tableRowToAppend);
                        }

                        // These replacements take the whole body as their scope, whereas the
                        // hanger table scopes them to the row just taken or cloned; each call
                        // passes the current entry so its value is written for the named token.
                        ReplaceTokenWithValue(
                            body,
                            "PrefabId",
                            tableValue,
                            tableValue.PrefabId);

                        ReplaceTokenWithValue(
                            body,
                            "Description",
                            tableValue,
                            tableValue.Description);

                        ReplaceTokenWithValue(
                            body,
                            "Quantity",
                            tableValue,
                            tableValue.Quantity);


                        ReplaceTokenWithValue(
                            body,
                            "InstanceID",
                            tableValue,
                            tableValue.InstanceID);

                        ReplaceTokenWithValue(
                            body,
                            "Type",
                            tableValue,
                            tableValue.Type);

                        // The DCR columns are doubles and take an extra argument of 2, like every
                        // double column in this file; the integer Quantity and the string columns
                        // are passed without it.
                        ReplaceTokenWithValue(
                            body,
                            "TensionDCR",
                            tableValue,
                            tableValue.TensionDCR, 2);

                        ReplaceTokenWithValue(
                            body,
                            "ShearDCR",
                            tableValue,
                            tableValue.ShearDCR, 2);

                        ReplaceTokenWithValue(
                            body,
                            "InteractionDCR",
                            tableValue,
                            tableValue.InteractionDCR, 2);

                        ReplaceTokenWithValue(
                            body,
                            "PassOrFail",
                            tableValue,
                            tableValue.PassOrFail);
                    }
                }
            }
            else
            {
                // With no anchors, a default row object is built only to give the lookup a row to
                // read tokens from, and the row carrying the PrefabId token is then removed from
                // the body.
                AnchorSummaryTableRow tableRow = new AnchorSummaryTableRow();
                Table summaryTable =
                    FindFirstTableContainingToken(body, "PrefabId", tableRow);

                if (summaryTable != null)
                {
                    RemoveTableRowContainingToken(body, "PrefabId", tableRow);
                }
            }
        }

        /// <summary>
        /// Follows the anchor table's clone-and-append scheme, with no Description column and with
        /// clamp strap, strut and rod DCRs instead.
        /// </summary>
        private void BuildHangerSummaryTable(Body body)
        {
            if (HangerSummaryTableRows.Any())
            {
                HangerSummaryTableRow tableRow = HangerSummaryTableRows.First();

                Table hangerTable =
                    FindFirstTableContainingToken(body, "PrefabId", tableRow);


                if (hangerTable != null)
                {
                    // The lookup is restricted to the hanger table found above, so a PrefabId
                    // token in another table of the same template is not picked.
                    TableRow nthRowInClonableFormat = FindFirstRowContainingToken(hangerTable, "PrefabId", tableRow);

                    TableRow clonedNthRow = (TableRow)nthRowInClonableFormat.Clone();

                    foreach (HangerSummaryTableRow tableValue in HangerSummaryTableRows)
                    {
                        TableRow tableRowToAppend = nthRowInClonableFormat;
                        if(tableValue != HangerSummaryTableRows.First())
                        {
                            tableRowToAppend = (TableRow)clonedNthRow.Clone();
                            hangerTable.AppendChild(tableRowToAppend);
                        }
                        
                        // Each replacement is scoped to tableRowToAppend, so the first entry fills
                        // the template row and each clone is filled right after it is appended,
                        // before the next iteration makes another clone.
                        ReplaceTokenWithValue(
                            tableRowToAppend,
                            "PrefabId",
                            tableValue,
                            tableValue.PrefabId);

                        ReplaceTokenWithValue(
                            tableRowToAppend,
                            "Quantity",
                            tableValue,
                            tableValue.Quantity);


                        ReplaceTokenWithValue(
                            tableRowToAppend,
                            "InstanceID",
                            tableValue,
                            tableValue.InstanceID);

                        ReplaceTokenWithValue(
                            tableRowToAppend,
                            "Type",
                            tableValue,
                            tableValue.Type);

                        ReplaceTokenWithValue(
                            tableRowToAppend,
                            "ClampstrapDCR",
                            tableValue,
                            tableValue.ClampstrapDCR, 2);

                        ReplaceTokenWithValue(
                            tableRowToAppend,
                            "StrutDCR",
                            tableValue,
                            tableValue.StrutDCR, 2);

                        ReplaceTokenWithValue(
                            tableRowToAppend,
                            "RodTensionDCR",
                            tableValue,
                            tableValue.RodTensionDCR, 2);

                        ReplaceTokenWithValue(
                            tableRowToAppend,
                            "RodCompressionDCR",
                            tableValue,
                            tableValue.RodCompressionDCR, 2);

                        ReplaceTokenWithValue(
                            tableRowToAppend,
                            "PassOrFail",
                            tableValue,
                            tableValue.PassOrFail);
                    }
                }
            }
            else
            {
                // With no hangers, the default row object only serves the lookup, and the PrefabId
                // row is removed from the body.
                HangerSummaryTableRow tableRow = new HangerSummaryTableRow();
                Table summaryTable =
                    FindFirstTableContainingToken(body, "PrefabId", tableRow);

                if (summaryTable != null)
                {
                    RemoveTableRowContainingToken(body, "PrefabId", tableRow);
                }  
            }
        }

        /// <summary>
        /// Assumes a non-empty list: First throws InvalidOperationException on an empty one, and
        /// only the guard in BuildSeismicBraceSectionData prevents that. There is no branch that
        /// removes the token row, because this section is not built at all when there are no brace
        /// rows.
        /// </summary>
        private void BuildSeismicBraceSummaryTable(Body body)
        {
           
            SeismicBraceSummaryTableRow tableRow = SeismicBraceSummaryTableRows.First();

            Table seismicBraceTable =
                FindFirstTableContainingToken(body, "PrefabId", tableRow);


            if (seismicBraceTable != null)
            {
                TableRow nthRowInClonableFormat = FindFirstRowContainingToken(seismicBraceTable, "PrefabId", tableRow);

                TableRow clonedNthRow = (TableRow)nthRowInClonableFormat.Clone();

                foreach (SeismicBraceSummaryTableRow tableValue in SeismicBraceSummaryTableRows)
                {
                    TableRow tableRowToAppend = nthRowInClonableFormat;
                    if (tableValue != SeismicBraceSummaryTableRows.First())
                    {
                        tableRowToAppend = (TableRow)clonedNthRow.Clone();
                        seismicBraceTable.AppendChild(tableRowToAppend);
                    }
                    
                    // As in the anchor table, replacements here take the whole body as their
                    // scope, and the current entry supplies each value.
                    ReplaceTokenWithValue(
                        body,
                        "PrefabId",
                        tableValue,
                        tableValue.PrefabId);

                    ReplaceTokenWithValue(
                        body,
                        "Quantity",
                        tableValue,
                        tableValue.Quantity);


                    ReplaceTokenWithValue(
                        body,
                        "InstanceID",
                        tableValue,
                        tableValue.InstanceID);

                    ReplaceTokenWithValue(
                        body,
                        "Type",
                        tableValue,
                        tableValue.Type);

                    ReplaceTokenWithValue(
                        body,
                        "ClampfastenerDCR",
                        tableValue,
                        tableValue.ClampfastenerDCR, 2);

                    ReplaceTokenWithValue(
                        body,
                        "BraceTensionDCR", tableValue, tableValue.BraceTensionDCR, 2);

                    ReplaceTokenWithValue(
                        body,
                        "BraceCompressionDCR",
                        tableValue,
                        tableValue.BraceCompressionDCR, 2);

                    ReplaceTokenWithValue(
                        body,
                        "PassOrFail",
                        tableValue,
                        tableValue.PassOrFail);

                }
            }
        }

        /// <summary>
        /// Keys the table and template row on the SystemDescription token instead of PrefabId,
        /// since spacing rows have no prefab id; otherwise it follows the anchor table's scheme,
        /// with replacements scoped to the whole body.
        /// </summary>
        private void BuildSupportSpacingSummaryTable(Body body)
        {
            if (SupportSpacingSummaryTableRows.Any())
            {
                SupportSpacingSummaryTableRow tableRow = SupportSpacingSummaryTableRows.First();
                Table supportSpacingTable =
                    FindFirstTableContainingToken(body, "SystemDescription", tableRow);

                if (supportSpacingTable != null)
                {
                    // The row lookup searches only inside the spacing table found above.
                    TableRow nthRowInClonableFormat = FindFirstRowContainingToken(supportSpacingTable, "SystemDescription", tableRow);

                    TableRow clonedNthRow = (TableRow)nthRowInClonableFormat.Clone();

                    foreach (SupportSpacingSummaryTableRow tableValue in SupportSpacingSummaryTableRows)
                    {
                        TableRow tableRowToAppend = nthRowInClonableFormat;
                        if (tableValue != SupportSpacingSummaryTableRows.First())
                        {
                            tableRowToAppend = (TableRow)clonedNthRow.Clone();
                            supportSpacingTable.AppendChild(tableRowToAppend);
                        }
                        
                        ReplaceTokenWithValue(
                            body,
                            "SystemDescription",
                            tableValue,
                            tableValue.SystemDescription);

                        ReplaceTokenWithValue(
                            body,
                            "Material",
                            tableValue,
                            tableValue.Material);

                        ReplaceTokenWithValue(
                            body,
                            "Size",
                            tableValue,
                            tableValue.Size);

                        // The hanger, brace and offset spacings are doubles and each takes the
                        // extra argument 2.
                        ReplaceTokenWithValue(
                            body,
                            "HangerSpacing",
                            tableValue,
                            tableValue.HangerSpacing,2);

                        ReplaceTokenWithValue(
                            body,
                            "TransverseBraceSpacing",
                            tableValue,
                            tableValue.TransverseBraceSpacing, 2);

                        ReplaceTokenWithValue(
                            body,
                            "LongitudinalBraceSpacing",
                            tableValue,
                            tableValue.LongitudinalBraceSpacing, 2);

                        ReplaceTokenWithValue(
                            body,
                            "MaxOffset",
                            tableValue,
                            tableValue.MaxOffset, 2);
                    }
                }
            }
            else
            {
                // With no spacing rows, a default row object serves the lookup and the
                // SystemDescription row is removed.
                SupportSpacingSummaryTableRow tableRow = new SupportSpacingSummaryTableRow();
                Table summaryTable =
                    FindFirstTableContainingToken(body, "SystemDescription", tableRow);

                if (summaryTable != null)
                {
                    RemoveTableRowContainingToken(body, "SystemDescription", tableRow);
                }
            }
        }

        /// <summary>
        /// One support spacing row. The constructor sets the three text columns to the literal
        /// strings Description, Material and Size, so a new instance, such as the one built for the
        /// empty case, has no null strings; the four doubles default to 0.
        /// </summary>
        internal class SupportSpacingSummaryTableRow
        {
            [ReportToken("[spacing.summary.system.description]")]
            public string SystemDescription { get; set; }

            [ReportToken("[spacing.summary.material]")]
            public string Material { get; set; }

            [ReportToken("[spacing.summary.size]")]
            public string Size { get; set; }

            [ReportToken("[spacing.summary.hanger]")]
            public double HangerSpacing { get; set; }

            [ReportToken("[spacing.summary.transverse.brace]")]
            public double TransverseBraceSpacing { get; set; }

            [ReportToken("[spacing.summary.longitudinal.brace]")]
            public double LongitudinalBraceSpacing { get; set; }

            [ReportToken("[spacing.summary.max.offset]")]
            public double MaxOffset { get; set; }

            public SupportSpacingSummaryTableRow()
            {
                SystemDescription = "Description";
                Material = "Material";
                Size = "Size";
            }
        }
        /// <summary>
        /// One hanger row. The constructor defaults PrefabId, Type and PassOrFail to literal
        /// strings, while Quantity and the DCRs default to 0 and InstanceID to null.
        /// </summary>
        internal class HangerSummaryTableRow
        {
            [ReportToken("[hanger.summary.prefabid]")]
            public string PrefabId { get; set; }

            [ReportToken("[hanger.summary.count]")]
            public int Quantity { get; set; }

            [ReportToken("[hanger.summary.controlling.instance.id]")]
            public string InstanceID { get; set; }

            [ReportToken("[hanger.summary.type]")]
            public string Type { get; set; }

            [ReportToken("[hanger.summary.clampstrap.dcr]")]
            public double ClampstrapDCR { get; set; }

            [ReportToken("[hanger.summary.strut.dcr]")]
            public double StrutDCR { get; set; }

            [ReportToken("[hanger.summary.rod.tension.dcr]")]
            public double RodTensionDCR { get; set; }

            [ReportToken("[hanger.summary.rod.compression.dcr]")]
            public double RodCompressionDCR { get; set; }

            [ReportToken("[hanger.summary.passfail]")]
            public string PassOrFail { get; set; }

            public HangerSummaryTableRow() 
            {
                PrefabId = "Prefab Id";
                Type = "Type";
                PassOrFail = "Pass";
            }
        }

        /// <summary>
        /// One seismic brace row, with clamp fastener and brace tension and compression DCRs; its
        /// defaults mirror the hanger row's.
        /// </summary>
        internal class SeismicBraceSummaryTableRow
        {
            [ReportToken("[seismic.brace.summary.prefabid]")]
            public string PrefabId { get; set; }

            [ReportToken("[seismic.brace.summary.count]")]
            public int Quantity { get; set; }

            [ReportToken("[seismic.brace.summary.controlling.instance.id]")]
            public string InstanceID { get; set; }

            [ReportToken("[seismic.brace.summary.type]")]
            public string Type { get; set; }

            [ReportToken("[seismic.brace.summary.clampfastener.dcr]")]
            public double ClampfastenerDCR { get; set; }

            [ReportToken("[seismic.brace.summary.brace.tension.dcr]")]
            public double BraceTensionDCR { get; set; }

            [ReportToken("[seismic.brace.summary.brace.compression.dcr]")]
            public double BraceCompressionDCR { get; set; }

            [ReportToken("[seismic.brace.summary.passfail]")]
            public string PassOrFail { get; set; }

            public SeismicBraceSummaryTableRow()
            {
                PrefabId = "Prefab Id";
                Type = "Type";
                PassOrFail = "Pass";
            }
        }

        /// <summary>
        /// One anchor row. It differs from the hanger row by a Description column and by tension,
        /// shear and interaction DCRs, and Description joins the string defaults.
        /// </summary>
        internal class AnchorSummaryTableRow
        {
            [ReportToken("[anchor.summary.prefabid]")]
            public string PrefabId { get; set; }

            [ReportToken("[anchor.summary.description]")]
            public string Description { get; set; }

            [ReportToken("[anchor.summary.count]")]
            public int Quantity { get; set; }

            [ReportToken("[anchor.summary.controlling.instance.id]")]
            public string InstanceID { get; set; }

            [ReportToken("[anchor.summary.type]")]
            public string Type { get; set; }

            [ReportToken("[anchor.summary.tension.dcr]")]
            public double TensionDCR { get; set; }

            [ReportToken("[anchor.summary.shear.dcr]")]
            public double ShearDCR { get; set; }

            [ReportToken("[anchor.summary.interaction.dcr]")]
            public double InteractionDCR { get; set; }

            [ReportToken("[anchor.summary.passfail]")]
            public string PassOrFail { get; set; }

            public AnchorSummaryTableRow()
            {
                PrefabId = "Prefab Id";
                Description = "Description";
                Type = "Type";
                PassOrFail = "Pass";
            }
        }
    }
}
