/*
 * Holds the point report's saved settings: column layout, custom columns, coordinate system, point
 * source, export format, extra exports, display precision and units, and renumbering defaults. It
 * implements ISettingsXML, and two properties carry XmlElement names. The constructor sets every
 * default, so a fresh instance has nine built-in columns, comma-delimited CSV output, eight-digit
 * precision in decimal feet and the whole model as the source.
 */
using BradeLia.Maths.Units;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using BradeLia.XMLSettings;
using BradeLia.Net.Utilities;

namespace FieldPoints
{
    public class PointReportingSettings : ISettingsXML
    {
        /// <summary>
        /// One static list shared by every instance, naming the nine built-in columns in their
        /// default order.
        /// </summary>
        public static List<string> DefaultColumnOrder = new List<string>() {
            "Name", "X", "Y", "Z", "Description", "Type", "Status", "Nested", "Host"
        };

        /// <summary>
        /// Starts empty in the constructor, and DefaultColumnOrder is not copied into it.
        /// </summary>
        public List<string> ColumnOrder { get; set; }

        public List<CustomColumn> CustomColumns { get; set; }

        public BuiltInColumn NameColumn { get; set; }
        public BuiltInColumn DescriptionColumn { get; set; }
        public BuiltInColumn XColumn { get; set; }
        public BuiltInColumn YColumn { get; set; }
        public BuiltInColumn ZColumn { get; set; }
        public BuiltInColumn TypeColumn { get; set; }
        public BuiltInColumn StatusColumn { get; set; }
        public BuiltInColumn NestedColumn { get; set; }
        public BuiltInColumn HostColumn { get; set; }

        /// <summary>
        /// Kept as a string rather than a PointReportCoordinateSystem, and null until set.
        /// </summary>
        public string CoordinateSystem { get; set; }

        public PointSource SourceMode { get; set; }

        /// <summary>
        /// The XML element is named PointReportDelimiter instead of the property name; renaming it
        /// would stop XmlSerializer from reading values saved under the old element name.
        /// </summary>
        [System.Xml.Serialization.XmlElement(ElementName = "PointReportDelimiter")]
        public FileExportDelimiter Delimiter { get; set; }

        [System.Xml.Serialization.XmlElement(ElementName = "PointReportFileFormat")]
        public FileExtension FileFormat { get; set; }

        public List<PointReportAdditionalExport> AdditionalExports { get; set; }

        public int Precision { get; set; }

        public LengthUnits Units { get; set; }

        public string RenumberPrefix { get; set; }
        /// <summary>
        /// Stored as a string, defaulting to "1" alongside the prefix "A".
        /// </summary>
        public string RenumberNumber { get; set; }

        public BRADELIA_Version SettingsVersion { get; set; }
        public PointReportingSettings()
        {
            CoordinateSystem = null;
            Delimiter = FileExportDelimiter.Comma;
            FileFormat = FileExtension.CSV;
            Precision = 8;
            Units = LengthUnits.DecimalFeet;
            AdditionalExports = new List<PointReportAdditionalExport>();
            CustomColumns = new List<CustomColumn>();

            XColumn = new BuiltInColumn("X", "X");
            YColumn = new BuiltInColumn("Y", "Y");
            ZColumn = new BuiltInColumn("Z", "Z");
            NameColumn = new BuiltInColumn("Name", "Name");
            DescriptionColumn = new BuiltInColumn("Description", "Description");
            TypeColumn = new BuiltInColumn("Type", "Type");
            StatusColumn = new BuiltInColumn("Status", "Status");
            NestedColumn = new BuiltInColumn("Nested", "Nested");
            HostColumn = new BuiltInColumn("Host", "Host");
            ColumnOrder = new List<string>();

            RenumberPrefix = "A";
            RenumberNumber = "1";
            SourceMode = PointSource.Model;
        }

        /// <summary>
        /// The Description attributes give the display text for each source, and Model is the
        /// default set in the constructor.
        /// </summary>
        public enum PointSource
        {
            [System.ComponentModel.Description("Selection")]
            Selection,
            [System.ComponentModel.Description("Active View")]
            ActiveView,
            [System.ComponentModel.Description("Entire Model")]
            Model
        }
    }
}
