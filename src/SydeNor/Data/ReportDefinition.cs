/*
 * Describes a report by its name, processor type, color mapping mode and copy count. Its template
 * path always points into the shared report template folder, because only the file name of an
 * assigned path is kept.
 */
using System.IO;
using SydeNor.Data.Interfaces;

namespace SydeNor.Data
{
    public class ReportDefinition : IReportDefinition
    {
        #region Private Fields
        private readonly DirectoryInfo _DefaultTemplateDirectory;
        private string _TemplateFileName;
        #endregion

        /// <summary>
        /// Reading GlobalSettings.Instance here triggers settings loading and support file
        /// extraction if nothing has done so yet.
        /// </summary>
        public ReportDefinition()
        {
            // Store report template to directory under app data within local hanger works settings folder.
            _DefaultTemplateDirectory = new DirectoryInfo(GlobalSettings.Instance.ReportTemplateFolderPath);

            _TemplateFileName = "Default.docx";
        }

        #region Public Properties
        public string Name { get; set; }

        public string TemplatePath
        {
            get
            {
                return Path.Combine(DefaultTemplateFolderPath, _TemplateFileName);
            }
            set
            {
                // Assigning a path ending in Custom.docx keeps only Custom.docx, so the getter
                // returns the template folder plus Custom.docx.
                var templateFileInfo = new FileInfo(value);
                _TemplateFileName = templateFileInfo.Name;
            }
        }

        public string DefaultTemplateFolderPath
        {
            get
            {
                return _DefaultTemplateDirectory.FullName;
            }
        }

        public ReportProcessorType ReportProcessorType { get; set; }

        public ColorMappingMode ColorMappingMode { get; set; }

        public int ItemCopyCount { get; set; }
        #endregion
    }
}
