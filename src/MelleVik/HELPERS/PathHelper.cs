/*
 * Builds the full path of a report file and checks it before use. The output folder must be
 * non-blank, free of invalid path characters and already existing. The file name joins the model
 * file's base name, the report title and the extension, and must contain no invalid file-name
 * characters.
 */
using Autodesk.Revit.DB;
using System;
using System.Linq;

namespace MelleVik.HELPERS
{
    static class PathHelper
    {
        public static string BuildAndValidateReportFullPath(string reportOutputFolder, Document doc, string reportTitle, string reportExtension) {
            // Trimming first means a whitespace-only folder is rejected as empty; the title and
            // extension are not trimmed.
            reportOutputFolder = reportOutputFolder?.Trim();
            if (String.IsNullOrEmpty(reportOutputFolder)) {
                throw new ArgumentNullException("reportOutputFolder");
            }
            if (String.IsNullOrEmpty(reportTitle)) {
                throw new ArgumentNullException("reportTitle");
            }
            if (String.IsNullOrEmpty(reportExtension)) {
                throw new ArgumentNullException("reportExtension");
            }

            var invalidCharacterCodesString = String.Empty;
            foreach (var character in System.IO.Path.GetInvalidPathChars()) {
                if (reportOutputFolder.Contains(character)) {
                    // Each offending character is collected with its four-digit hex code, so one
                    // exception lists them all; the trailing separator is trimmed off.
                    invalidCharacterCodesString += String.Format("'{0}': 0x{1:X4}, ", character, (int)character);
                }
            }
            if (!String.IsNullOrEmpty(invalidCharacterCodesString)) {
                throw new ArgumentException("The report output folder contains invalid characters: " +
                    invalidCharacterCodesString.TrimEnd(new char[] { ',', ' ' }));
            }
            if (!System.IO.Directory.Exists(reportOutputFolder)) {
                throw new System.IO.DirectoryNotFoundException("The directory " + reportOutputFolder + " does not exist.");
            }

            var documentPathName = doc.PathName;
            if (String.IsNullOrEmpty(documentPathName)) {
                // An unsaved model has no path, so its title is used instead; the added extension
                // is stripped again below. Example: model Tower.rvt, title Hangers and extension
                // csv give Tower - Hangers.csv.
                documentPathName = doc.Title + ".rvt";
            }
            var reportFilename = String.Format("{0} - {1}.{2}", System.IO.Path.GetFileNameWithoutExtension(documentPathName), reportTitle, reportExtension);
            foreach (var character in System.IO.Path.GetInvalidFileNameChars())
            {
                if (reportFilename.Contains(character))
                {
                    invalidCharacterCodesString += String.Format("'{0}': 0x{1:X4}, ", character, (int)character);
                }
            }
            if (invalidCharacterCodesString.Any()) {
                throw new ArgumentException("The report file name contains invalid characters: " +
                    invalidCharacterCodesString.TrimEnd(new char[] { ',', ' ' }));
            }
            return System.IO.Path.Combine(reportOutputFolder, reportFilename);
        }
    }
}
