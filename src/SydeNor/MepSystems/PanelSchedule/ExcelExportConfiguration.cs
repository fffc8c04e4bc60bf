/*
 * Represents a named panel schedule export setup: a template workbook path plus two lists that
 * pair field names with cell references, one for circuits and one for the panel. SaveToXmlNode
 * writes it as one element with name and isDefault attributes and ExcelTemplateFilePath,
 * CircuitMappings and PanelMappings children, and LoadFromXmlNode reads that same shape back. Name
 * and IsDefault raise PropertyChanged when they change.
 */
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml;

namespace SydeNor.MepSystems.PanelSchedule
{
    public class ExcelExportConfiguration : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private string name;

        public string Name
        {
            get { return name; }
            set
            {
                // Assigning the same value raises no notification.
                if (name != value)
                {
                    name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        private bool isDefault;

        public bool IsDefault
        {
            get { return isDefault; }
            set
            {
                if (isDefault != value)
                {
                    isDefault = value;
                    OnPropertyChanged("IsDefault");
                }
            }
        }

        /// <summary>
        /// The setters are public, so either list can be replaced or set to null. SaveToXmlNode
        /// tolerates null, but LoadFromXmlNode adds to both lists and needs them non-null.
        /// </summary>
        public ObservableCollection<FieldMapping> CircuitMappings { get; set; }
        public ObservableCollection<FieldMapping> PanelMappings { get; set; }
        public string ExcelTemplateFilePath { get; set; }

        public ExcelExportConfiguration()
        {
            CircuitMappings = new ObservableCollection<FieldMapping>();
            PanelMappings = new ObservableCollection<FieldMapping>();
        }

        /// <summary>
        /// Builds the element inside the given document without attaching it; the caller must
        /// append the returned node.
        /// </summary>
        internal XmlNode SaveToXmlNode(XmlDocument document)
        {
            XmlElement element = document.CreateElement("ExcelExportPanelScheduleConfiguration");

            XmlAttribute nameAttribute = document.CreateAttribute("name");
            element.Attributes.Append(nameAttribute);
            nameAttribute.Value = Name;

            XmlAttribute isDefaultAttribute = document.CreateAttribute("isDefault");
            element.Attributes.Append(isDefaultAttribute);
            // Written as "True" or "False", which bool.TryParse reads back on load.
            isDefaultAttribute.Value = IsDefault ? "True" : "False";

            // ExcelTemplateFilePath
            XmlElement excelTemplateImportFilePathNode = document.CreateElement("ExcelTemplateFilePath");
            // The loader finds these children by name, not by position.
            element.AppendChild(excelTemplateImportFilePathNode);
            excelTemplateImportFilePathNode.InnerText = ExcelTemplateFilePath;
            
            // CircuitMappings
            XmlElement circuitMappingsNode = document.CreateElement("CircuitMappings");
            element.AppendChild(circuitMappingsNode);
            
            // The container element is written even when the list is null or empty, so the loader
            // always finds it.
            if (CircuitMappings != null)
            {
                foreach (FieldMapping fieldMapping in CircuitMappings)
                {
                    //                    <CircuitMapping field="CircuitTag" cell="P3"/>)
                    XmlElement mappingNode = document.CreateElement("CircuitMapping");
                    circuitMappingsNode.AppendChild(mappingNode);

                    XmlAttribute fieldAttribute = document.CreateAttribute("field");
                    XmlAttribute cellAttribute = document.CreateAttribute("cell");

                    mappingNode.Attributes.Append(fieldAttribute);
                    mappingNode.Attributes.Append(cellAttribute);

                    fieldAttribute.Value = fieldMapping.Field;
                    cellAttribute.Value = fieldMapping.Cell;
                }
            }

            // PanelMappings
            XmlElement panelMappingsNode = document.CreateElement("PanelMappings");
            element.AppendChild(panelMappingsNode);

            if (PanelMappings != null)
            {
                foreach (FieldMapping fieldMapping in PanelMappings)
                {
                    //                    <PanelMapping field="PanelName" cell="P20"/>)
                    XmlElement mappingNode = document.CreateElement("PanelMapping");
                    panelMappingsNode.AppendChild(mappingNode);

                    XmlAttribute fieldAttribute = document.CreateAttribute("field");
                    XmlAttribute cellAttribute = document.CreateAttribute("cell");

                    mappingNode.Attributes.Append(fieldAttribute);
                    mappingNode.Attributes.Append(cellAttribute);

                    fieldAttribute.Value = fieldMapping.Field;
                    cellAttribute.Value = fieldMapping.Cell;
                }
            }

            return element;
        }

        /// <summary>
        /// Adds to the existing lists without clearing them, so loading into a populated instance
        /// keeps its earlier mappings. A node that is not an ExcelExportPanelScheduleConfiguration
        /// element is ignored entirely.
        /// </summary>
        internal void LoadFromXmlNode(XmlNode node)
        {
            XmlElement configNode = node as XmlElement;
            if (configNode != null && configNode.Name == "ExcelExportPanelScheduleConfiguration")
            {
                // The name attribute must be present: when it is missing the indexer returns null
                // and reading Value throws. Setting Name here raises PropertyChanged.
                Name = configNode.Attributes["name"].Value;
                if (configNode.Attributes["isDefault"] != null)
                {
                    // Writes the backing field directly, so no IsDefault notification is raised.
                    // An unparsable value sets it to false, because TryParse sets its out value to
                    // false on failure.
                    bool.TryParse(configNode.Attributes["isDefault"].Value, out isDefault);
                }
                // ExcelTemplateFilePath
                ExcelTemplateFilePath = configNode.SelectSingleNode("ExcelTemplateFilePath").InnerText;

                // CircuitMappings
                foreach (XmlNode circuitMappingNode in configNode.SelectNodes("CircuitMappings/*"))
                {
                    // Only element children named CircuitMapping become entries; text, comments
                    // and other names are skipped. A missing field or cell attribute becomes an
                    // empty string.
                    XmlElement mappingRow = circuitMappingNode as XmlElement;
                    if (mappingRow != null && mappingRow.Name == "CircuitMapping")
                    {
                        FieldMapping mapping = new FieldMapping()
                        {
                            Field = ReadAttributeAsString(mappingRow, "field"),
                            Cell = ReadAttributeAsString(mappingRow, "cell"),
                        };
                        CircuitMappings.Add(mapping);
                    }
                }

                // PanelMappings
                foreach (XmlNode panelMappingNode in configNode.SelectNodes("PanelMappings/*"))
                {
                    // The same filter applies to the panel list: only PanelMapping elements are
                    // taken.
                    XmlElement mappingRow = panelMappingNode as XmlElement;
                    if (mappingRow != null && mappingRow.Name == "PanelMapping")
                    {
                        FieldMapping mapping = new FieldMapping()
                        {
                            Field = ReadAttributeAsString(mappingRow, "field"),
                            Cell = ReadAttributeAsString(mappingRow, "cell"),
                        };
                        PanelMappings.Add(mapping);
                    }
                }
            }
        }

        private string ReadAttributeAsString(XmlElement element, string attributeName)
        {
            // HasAttribute guards the lookup, so a missing attribute gives an empty string instead
            // of a null dereference.
            if (element.HasAttribute(attributeName)) return element.Attributes[attributeName].Value;
            return string.Empty;
        }

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null && !string.IsNullOrEmpty(propertyName))
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    /// <summary>
    /// A plain pair of strings with no validation; both are null until set.
    /// </summary>
    public class FieldMapping
    {
        private string field;
        private string cell;

        public FieldMapping()
        {
        }

        public string Field
        {
            get { return field; }
            set { field = value; }
        }

        public string Cell
        {
            get { return cell; }
            set { cell = value; }
        }
    }
}
