/*
 * Fills the title-page Word template with details from a Revit project and returns the edited
 * package as bytes. BuildSectionData copies the template into a memory stream and opens it for
 * editing. It replaces bracketed tokens in the headers, body and footer through SectionBase
 * helpers and sets the last-modified-by property. It then closes the package so the edits are
 * saved into the stream before the stream is turned into an array.
 */
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using SydeNor.Data;
using System;
using System.Linq;

namespace MelleVik.HELPERS.Reports.EngineeringReport
{
    class TitlePage : SectionBase
    {
        /// <summary>
        /// Used only for its ProjectInformation values when the section is built; the constructor
        /// just stores it.
        /// </summary>
        private Autodesk.Revit.DB.Document _Document;

        public TitlePage(Autodesk.Revit.DB.Document document)
            : base()
        {
            _Document = document;
        }

        public override byte[] BuildSectionData()
        {
            using (System.IO.MemoryStream memoryStream = new System.IO.MemoryStream())
            {
                byte[] document = ReadAllBytes(GlobalSettings.Instance.EngineeringReportPath.SectionTitlePage);

                memoryStream.Write(document, 0, document.Length);

                using (var doc = WordprocessingDocument.Open(memoryStream, true))
                {
                    var mainPart = doc.MainDocumentPart;

                    // Version of the assembly that holds this object's runtime type, formatted by
                    // Version.ToString.
                    SetHeaderText(mainPart, "[software.version]", GetType().Assembly.GetName().Version.ToString());
                    SetHeaderText(mainPart, "[company.name]", _Document.ProjectInformation.OrganizationName);
                    SetHeaderText(mainPart, "[project.name]", _Document.ProjectInformation.Name);
                    SetHeaderText(mainPart, "[project.number]", _Document.ProjectInformation.Number);
                    // Date of the build, in the current culture's short format.
                    SetHeaderText(mainPart, "[report.date]", DateTime.Now.ToShortDateString());

                    var body = mainPart.Document.Body;

                    ReplaceTextWithValue(body, "[company.name]", _Document.ProjectInformation.OrganizationName, true);
                    ReplaceTextWithValue(body, "[project.engineer]", Environment.UserName, true);
                    ReplaceTextWithValue(body, "[project.name]", _Document.ProjectInformation.Name, true);
                    ReplaceTextWithValue(body, "[project.number]", _Document.ProjectInformation.Number, true);
                    ReplaceTextWithValue(body, "[project.subject]", "Project Subject", true);
                    ReplaceTextWithValue(body, "[project.description]", "Project Description\r\nEngineering Report", true);
                    ReplaceTextWithValue(body, "[project.notes]", "Project Notes", true);

                    SetFooterText(mainPart, "[footer.web.url]", "http://anchors.example/anchors");

                    doc.PackageProperties.LastModifiedBy = Environment.UserName;

                    // Saves the edits into memoryStream before ToArray reads it.
                    doc.Close();
                }

                return memoryStream.ToArray();
            }
        }
    }
}
