using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using BradeLia.Logging;
using BradeLia.Net.Utilities;

namespace ObroLix.FieldPoints.Views
{
    /// <summary>
    /// The settings of the point report (RunPointReportingDlg), kept per user and per model: the
    /// coordinate system, units, precision, column order and header text of the coordinates, the
    /// export file's format and delimiter, the extra files exported with it (by description) and
    /// the columns hidden in each grid (by header).
    /// </summary>
    public class PointReportingSettings
    {
        public string CoordinateSystem { get; set; }
        public FileExportDelimiter Delimiter { get; set; } = FileExportDelimiter.Comma;
        public FileExtension FileFormat { get; set; } = FileExtension.CSV;
        public List<string> AdditionalExports { get; set; } = new List<string>();
        public int Precision { get; set; } = 4;
        public PointReportUnits Units { get; set; } = PointReportUnits.DecimalFeet;
        public PointReportColumnOrder ColumnOrder { get; set; } = PointReportColumnOrder.XYZ;
        public PointReportHeaderText HeaderText { get; set; } = PointReportHeaderText.XYZ;
        public List<string> ExportColumnsToHide { get; set; } = new List<string>();
        public List<string> ImportColumnsToHide { get; set; } = new List<string>();
        public List<string> CompareColumnsToHide { get; set; } = new List<string>();

        /// <summary> Null when the file can't be read; the error is logged. </summary>
        internal static PointReportingSettings DeSerializeFromXml(string filePathName)
        {
            try
            {
                using (TextReader reader = new StreamReader(filePathName))
                    return (PointReportingSettings)new XmlSerializer(typeof(PointReportingSettings)).Deserialize(reader);
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
                return null;
            }
        }

        /// <summary> Creates the folder when needed; a failure is logged. </summary>
        internal void SerializeToXml(string filePathName)
        {
            try
            {
                string directory = Path.GetDirectoryName(filePathName);
                if (!string.IsNullOrEmpty(directory))
                    Directory.CreateDirectory(directory);
                using (TextWriter writer = new StreamWriter(filePathName))
                    new XmlSerializer(typeof(PointReportingSettings)).Serialize(writer, this);
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }
        }
    }
}
