/*
 * Builds the support and brace spacing section of a Word engineering report and returns it as
 * bytes. BuildSectionData copies a template file into memory and opens it with the Open XML SDK.
 * It fills the tokens shared by every component type, then SetBodyText fills the tokens specific
 * to pipe-like or duct-like components, and RemoveTables deletes table rows for values that do not
 * apply. ComponentType, set through the constructor, and ConsiderDeflectionLimit choose which
 * values appear, so the caller must set them and the spacing properties before calling
 * BuildSectionData.
 */
using System;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using SydeNor.Data;

namespace MelleVik.HELPERS.Reports.EngineeringReport
{
    /// <summary>
    /// Engineering report section for support and brace spacing of a 
    /// straight section
    /// </summary>
    class SupportSpacing : SectionBase
    {
        /// <summary>
        /// Gets or sets the type of the component.
        /// </summary>
        /// <value>
        /// The type of the component.
        /// </value>
        public ComponentType ComponentType { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [consider deflection limit].
        /// </summary>
        /// <value>
        /// <c>true</c> if [consider deflection limit]; otherwise, <c>false</c>.
        /// </value>
        public bool ConsiderDeflectionLimit { get; set; }

        /// <summary>
        /// Each spacing property carries a ReportToken placeholder. The name strings passed to the
        /// base-class helpers below must match these property names exactly, including the spelling
        /// of TransverseBraceCantileverMininimum.
        /// </summary>
        [ReportToken("[spacing.hanger.lookup]")]
        public double HangerSpacing { get; set; }

        [ReportToken("[spac.trans.brace.ss.max.prescr]")]
        public double TransverseBraceSpacingSimpleSupportMaxPrescriptive { get; set; }

        [ReportToken("[spac.trans.brace.cant.max.prescr]")]
        public double TransverseBraceSpacingCantileverMaxPrescriptive { get; set; }

        /// <summary>
        /// Pipe values are filled only for CircularPipe, SprinklerPipe and Conduit, and their rows
        /// are removed for the three duct types.
        /// </summary>
        [ReportToken("[spacing.trans.brace.simple.support.pipe]")]
        public double TransverseBraceSimpleSupportPipe { get; set; }

        [ReportToken("[spacing.trans.brace.cantilever.pipe]")]
        public double TransverseBraceCantileverPipe { get; set; }

        /// <summary>
        /// Duct values are filled only for RoundDuct, RectangularDuct and OvalDuct, and their rows
        /// are removed for the pipe-like types.
        /// </summary>
        [ReportToken("[spacing.trans.brace.simple.support.duct]")]
        public double TransverseBraceSimpleSupportDuct { get; set; }

        [ReportToken("[spacing.trans.brace.cantilever.duct]")]
        public double TransverseBraceCantileverDuct { get; set; }

        /// <summary>
        /// Deflection values are filled only when ConsiderDeflectionLimit is true. When it is
        /// false, RemoveTables deletes their rows for any listed component type.
        /// </summary>
        [ReportToken("[spacing.trans.brace.simple.support]")]
        public double TransverseBraceSimpleSupportDeflection { get; set; }

        [ReportToken("[spacing.trans.brace.cantilever]")]
        public double TransverseBraceCantileverDeflection { get; set; }

        /// <summary>
        /// The minimums are always filled for listed types. When deflection is off, RemoveTables
        /// drops only the simple-support minimum row, while the cantilever minimum and
        /// SupportOffsetMinimum rows stay.
        /// </summary>
        [ReportToken("[spacing.trans.brace.ss.min]")]
        public double TransverseBraceSimpleSupportMinimum { get; set; }

        [ReportToken("[spacing.trans.brace.cant.min]")]
        public double TransverseBraceCantileverMininimum { get; set; }

        [ReportToken("[spacing.long.max]")]
        public double LongitudinalMaximumPrescriptive { get; set; }

        [ReportToken("[allowable.long.safety.factor]")]
        public double AllowableLongitudinalSafetyFactor { get; set; }

        [ReportToken("[spacing.long.brace]")]
        public double LongitudinalBrace { get; set; }

        [ReportToken("[spacing.long.brace.min]")]
        public double LongitudinalBraceMinimum { get; set; }

        [ReportToken("[support.offset.max.prescriptive]")]
        public double SupportOffsetMaximumPrescriptive { get; set; }

        [ReportToken("[support.offset.pipe]")]
        public double SupportOffsetPipe { get; set; }

        [ReportToken("[support.offset.duct]")]
        public double SupportOffsetDuct { get; set; }

        [ReportToken("[support.offset.deflection]")]
        public double SupportOffsetDeflection { get; set; }

        [ReportToken("[support.min]")]
        public double SupportOffsetMinimum { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SupportSpacing"/> class.
        /// </summary>
        /// <param name="componentType">Type of the component.</param>
        public SupportSpacing(ComponentType componentType)
        {
            // ConsiderDeflectionLimit is not set here and defaults to false, so deflection rows
            // are removed unless the caller sets it before building.
            this.ComponentType = componentType;
        }

        /// <summary>
        /// Produces the finished section as a byte array. Token filling happens before row removal,
        /// and the package is closed before the bytes are read out.
        /// </summary>
        public override byte[] BuildSectionData()
        {
            // A MemoryStream created without a buffer can grow, which lets the SDK rewrite the
            // package as it saves changes.
            using (var stream = new MemoryStream())
            {
                // Copy template file to stream and open document 
                var templateData = ReadAllBytes(
                    GlobalSettings.Instance.EngineeringReportPath.SectionSupportSpacingCalculation
                    );
                // Writing the template into memory first means all edits happen on the copy, and
                // the template file on disk is never opened for writing.
                stream.Write(templateData, 0, templateData.Length);
                // The second argument opens the package as editable, which the token replacement
                // and row removal need.
                using (var doc = WordprocessingDocument.Open(stream, true))
                {
                    // Assign a reference to the existing document body.
                    Body body = doc.MainDocumentPart.Document.Body;

                    // These eight tokens are filled for every component type, including types that
                    // neither switch below handles.
                    ReplaceTokenWithValue(body, "HangerSpacing", this, HangerSpacing);
                    ReplaceTokenWithValue(body, "TransverseBraceSpacingSimpleSupportMaxPrescriptive", this, TransverseBraceSpacingSimpleSupportMaxPrescriptive);
                    ReplaceTokenWithValue(body, "TransverseBraceSpacingCantileverMaxPrescriptive", this, TransverseBraceSpacingCantileverMaxPrescriptive);
                    ReplaceTokenWithValue(body, "LongitudinalMaximumPrescriptive", this, LongitudinalMaximumPrescriptive);
                    ReplaceTokenWithValue(body, "AllowableLongitudinalSafetyFactor", this, AllowableLongitudinalSafetyFactor);
                    ReplaceTokenWithValue(body, "LongitudinalBrace", this, LongitudinalBrace);
                    ReplaceTokenWithValue(body, "LongitudinalBraceMinimum", this, LongitudinalBraceMinimum);
                    ReplaceTokenWithValue(body, "SupportOffsetMaximumPrescriptive", this, SupportOffsetMaximumPrescriptive);

                    // For a given component type and flag, SetBodyText and RemoveTables work on
                    // separate token names, so no row is removed for a token that was just filled.
                    SetBodyText(body);

                    RemoveTables(body);

                    // Closing saves the edited package back into the stream. Without this step,
                    // ToArray could return the unedited template.
                    doc.Close();
                }

                // ToArray copies the whole stream content no matter where the position is left.
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Deletes table rows whose token belongs to the other component family, plus the
        /// deflection rows when ConsiderDeflectionLimit is false.
        /// </summary>
        private void RemoveTables(Body body)
        {
            // A ComponentType value not listed in either group matches no case, so every row stays
            // in place and keeps its unreplaced tokens.
            switch (ComponentType)
            {
                case ComponentType.RoundDuct:
                case ComponentType.RectangularDuct:
                case ComponentType.OvalDuct:
                    RemoveTableRowContainingToken(body, "TransverseBraceSimpleSupportPipe", this);
                    RemoveTableRowContainingToken(body, "TransverseBraceCantileverPipe", this);
                    RemoveTableRowContainingToken(body, "SupportOffsetPipe", this);
                    // Example: RectangularDuct with the flag false removes three pipe rows and
                    // four deflection or minimum rows, seven rows in all. With the flag true, only
                    // the three pipe rows go.
                    if (!ConsiderDeflectionLimit)
                    {
                        RemoveTableRowContainingToken(body, "TransverseBraceSimpleSupportDeflection", this);
                        RemoveTableRowContainingToken(body, "TransverseBraceCantileverDeflection", this);
                        RemoveTableRowContainingToken(body, "TransverseBraceSimpleSupportMinimum", this);
                        RemoveTableRowContainingToken(body, "SupportOffsetDeflection", this);
                    }
                    break;

                case ComponentType.CircularPipe:
                case ComponentType.SprinklerPipe:
                case ComponentType.Conduit:
                    RemoveTableRowContainingToken(body, "TransverseBraceSimpleSupportDuct", this);
                    RemoveTableRowContainingToken(body, "TransverseBraceCantileverDuct", this);
                    RemoveTableRowContainingToken(body, "SupportOffsetDuct", this);
                    // Mirrors the duct branch. For Conduit with the flag false, the three duct
                    // rows and the same four rows are removed.
                    if (!ConsiderDeflectionLimit)
                    {
                        RemoveTableRowContainingToken(body, "TransverseBraceSimpleSupportDeflection", this);
                        RemoveTableRowContainingToken(body, "TransverseBraceCantileverDeflection", this);
                        RemoveTableRowContainingToken(body, "TransverseBraceSimpleSupportMinimum", this);
                        RemoveTableRowContainingToken(body, "SupportOffsetDeflection", this);
                    }
                    break;
            }
        }

        /// <summary>
        /// Fills the tokens specific to each component family. The deflection values are written
        /// only when ConsiderDeflectionLimit is true, and the three minimums are written in both
        /// cases.
        /// </summary>
        private void SetBodyText(Body body)
        {
            switch (ComponentType)
            {
                case ComponentType.CircularPipe:
                case ComponentType.SprinklerPipe:
                case ComponentType.Conduit:
                    ReplaceTokenWithValue(body, "TransverseBraceSimpleSupportPipe", this, TransverseBraceSimpleSupportPipe);
                    ReplaceTokenWithValue(body, "TransverseBraceCantileverPipe", this, TransverseBraceCantileverPipe);
                    ReplaceTokenWithValue(body, "SupportOffsetPipe", this, SupportOffsetPipe);
                    // When the flag is false, these three deflection tokens are skipped here and
                    // their rows are deleted afterwards by RemoveTables.
                    if (ConsiderDeflectionLimit)
                    {
                        ReplaceTokenWithValue(body, "TransverseBraceSimpleSupportDeflection", this, TransverseBraceSimpleSupportDeflection);
                        ReplaceTokenWithValue(body, "TransverseBraceCantileverDeflection", this, TransverseBraceCantileverDeflection);
                        ReplaceTokenWithValue(body, "SupportOffsetDeflection", this, SupportOffsetDeflection);
                    }
                    // These three minimum tokens are filled regardless of the flag, even though
                    // the simple-support minimum row may later be removed.
                    ReplaceTokenWithValue(body, "TransverseBraceSimpleSupportMinimum", this, TransverseBraceSimpleSupportMinimum);
                    ReplaceTokenWithValue(body, "TransverseBraceCantileverMininimum", this, TransverseBraceCantileverMininimum);
                    ReplaceTokenWithValue(body, "SupportOffsetMinimum", this, SupportOffsetMinimum);
                    break;
                case ComponentType.RoundDuct:
                case ComponentType.RectangularDuct:
                case ComponentType.OvalDuct:
                    ReplaceTokenWithValue(body, "TransverseBraceSimpleSupportDuct", this, TransverseBraceSimpleSupportDuct);
                    ReplaceTokenWithValue(body, "TransverseBraceCantileverDuct", this, TransverseBraceCantileverDuct);
                    ReplaceTokenWithValue(body, "SupportOffsetDuct", this, SupportOffsetDuct);
                    // Same rule as the pipe branch: deflection tokens are filled only with the
                    // flag set, otherwise RemoveTables deletes their rows.
                    if (ConsiderDeflectionLimit)
                    {
                        ReplaceTokenWithValue(body, "TransverseBraceSimpleSupportDeflection", this, TransverseBraceSimpleSupportDeflection);
                        ReplaceTokenWithValue(body, "TransverseBraceCantileverDeflection", this, TransverseBraceCantileverDeflection);
                        ReplaceTokenWithValue(body, "SupportOffsetDeflection", this, SupportOffsetDeflection);
                    }
                    // For duct types the same three minimum tokens are filled as in the pipe
                    // branch, because both families share these properties.
                    ReplaceTokenWithValue(body, "TransverseBraceSimpleSupportMinimum", this, TransverseBraceSimpleSupportMinimum);
                    ReplaceTokenWithValue(body, "TransverseBraceCantileverMininimum", this, TransverseBraceCantileverMininimum);
                    ReplaceTokenWithValue(body, "SupportOffsetMinimum", this, SupportOffsetMinimum);
                    break;
            }
        }
    }
}
