/*
 * Checks that the report path builder joins a trimmed folder, the unsaved model's title and the
 * report name with its extension. It also checks three failures by exception type: a folder that
 * does not exist, a report name holding a slash, and a folder of blanks only.
 */
using System;
using System.IO;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using MelleVik.HELPERS;
using Xunit;

namespace HangerWorks_Legacy.Tests.MelleVik
{
    public class ReportPathTests
    {
        [Fact]
        public void ReportIsNamedAfterTheModelInAnExistingFolder()
        {
            var doc = new Autodesk.Revit.ApplicationServices.Application().NewProjectDocument(UnitSystem.Imperial);
            var folder = Path.GetTempPath();

            // An unsaved model lends its title; the folder is trimmed.
            Assert.Equal(Path.Combine(folder.Trim(), "Project1 - Engineering Report.docx"),
                PathHelper.BuildAndValidateReportFullPath(" " + folder + " ", doc, "Engineering Report", "docx"));

            // A fresh GUID below the temp folder cannot exist, so the folder check throws.
            Assert.Throws<DirectoryNotFoundException>(() => PathHelper.BuildAndValidateReportFullPath(Path.Combine(folder, Guid.NewGuid().ToString()), doc, "Labels", "docx"));
            // The slash in "Labels/Large" is refused in the name itself, although the folder is
            // valid.
            Assert.Throws<ArgumentException>(() => PathHelper.BuildAndValidateReportFullPath(folder, doc, "Labels/Large", "docx"));
            Assert.Throws<ArgumentNullException>(() => PathHelper.BuildAndValidateReportFullPath("  ", doc, "Labels", "docx"));
        }
    }
}
