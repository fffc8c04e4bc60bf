/*
 * Holds which columns are shown, as a settings object that XmlSerializer can write out. The
 * parameterless constructor makes every column visible, and SerializeToXml saves the current
 * values to a given file.
 */
using System;
using System.Xml.Serialization;
using System.IO;

using BradeLia.Logging;
using BradeLia.XMLSettings;

namespace Spooling
{
    public class ColumnFilterSettings : ISettingsXML
    {
        /// <summary>
        /// All 17 visibility flags default to true. XmlSerializer runs this constructor when
        /// reading, so a flag absent from an XML file stays visible. SettingsVersion is not set
        /// here.
        /// </summary>
        public ColumnFilterSettings()
        {
            IsSpoolTemplateColumnVisible = true;
            IsAreaColumnVisible = true;
            IsHasSheetColumnVisible = true;
            IsHasPdfColumnVisible = true;
            IsPdfPathColumnVisible = true;
            IsMAJPathColumnVisible = true;
            IsPrintSettingsColumnVisible = true;
            IsUploadedDateTimeColumnVisible = true;
            IsServerStatusColumnVisible = true;
            IsWorkFlowColumnVisible = true;
            IsPercentCompleteColumnVisible = true;
            IsDueDateColumnVisible = true;
            IsFabCompletedOnColumnVisible = true;
            IsFpBudgetColumnVisible = true;
            IsHoursLeftColumnVisible = true;
            IsEstimatedHoursColumnVisible = true;
            IsWorkItemsColumnVisible = true;
        } 
        public bool IsSpoolTemplateColumnVisible { get; set; }
        public bool IsAreaColumnVisible { get; set; }
        public bool IsHasSheetColumnVisible { get; set; }
        public bool IsHasPdfColumnVisible { get; set; }
        public bool IsPdfPathColumnVisible { get; set; }
        public bool IsMAJPathColumnVisible { get; set; }
        public bool IsPrintSettingsColumnVisible { get; set; }
        public bool IsUploadedDateTimeColumnVisible { get; set; }
        public bool IsServerStatusColumnVisible { get; set; }
        public bool IsWorkFlowColumnVisible { get; set; }
        public bool IsPercentCompleteColumnVisible { get; set; }
        public bool IsDueDateColumnVisible { get; set; }
        public bool IsFabCompletedOnColumnVisible { get; set; }
        public bool IsFpBudgetColumnVisible { get; set; }
        public bool IsHoursLeftColumnVisible { get; set; }
        public bool IsEstimatedHoursColumnVisible { get; set; }
        public bool IsWorkItemsColumnVisible { get; set; }
        public BRADELIA_Version SettingsVersion { get; set; }
        /// <summary>
        /// Creates the target file's folder when it does not exist, then writes every public
        /// read/write property as XML, replacing any existing file. Any exception from the folder,
        /// the file or the serializer is logged and swallowed, so the caller gets no sign that
        /// saving failed.
        /// </summary>
        internal void SerializeToXml(string filePathName)
        {
            try
            {
                string directoryPath = Path.GetDirectoryName(filePathName);
                if (!Directory.Exists(directoryPath))
                {
                    Directory.CreateDirectory(directoryPath);
                }
                XmlSerializer serializer = new XmlSerializer(typeof(ColumnFilterSettings));
                using (TextWriter writer = new System.IO.StreamWriter(filePathName))
                {
                    serializer.Serialize(writer, this);
                }
            }
            catch (Exception e)
            {
                Log.Instance.Error(e);
            }
        }
    }
}
