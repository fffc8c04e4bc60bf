using Newtonsoft.Json;
using System.Linq;
using System.Xml;

namespace SydeNor.MepSystems.FeederSchedule
{
    /// <summary>
    /// A named feeder schedule import setting: which worksheet is read and which column feeds each
    /// field. A configuration without a name counts as unset. It is stored as one
    /// &lt;ExcelImportConfiguration name=".." isDefault=".."&gt; element that holds the worksheet map
    /// as JSON, the form the project file keeps it in.
    /// </summary>
    public class ExcelImportConfiguration
    {
        public string Name { get; set; }
        public bool IsDefault { get; set; }
        public WorksheetMap WorksheetMap { get; set; }

        internal XmlNode SaveToXmlNode(XmlDocument document)
        {
            XmlElement element = document.CreateElement("ExcelImportConfiguration");
            element.SetAttribute("name", Name);
            element.SetAttribute("isDefault", IsDefault ? "True" : "False");
            XmlElement mapNode = document.CreateElement("WorksheetMap");
            mapNode.InnerText = JsonConvert.SerializeObject(WorksheetMap);
            element.AppendChild(mapNode);
            return element;
        }

        /// <summary>
        /// Does nothing unless node is an element named ExcelImportConfiguration.
        /// </summary>
        internal void LoadFromXmlNode(XmlNode node)
        {
            XmlElement configNode = node as XmlElement;
            if (configNode != null && configNode.Name == "ExcelImportConfiguration")
            {
                Name = configNode.GetAttribute("name");
                bool.TryParse(configNode.GetAttribute("isDefault"), out bool isDefault);
                IsDefault = isDefault;
                XmlNode mapNode = configNode.SelectSingleNode("WorksheetMap");
                WorksheetMap = mapNode == null ? null : JsonConvert.DeserializeObject<WorksheetMap>(mapNode.InnerText);
                UpgradeConfiguration(this);
            }
        }

        /// <summary>
        /// A configuration saved before a column was added to the catalogue has no mapping for it;
        /// each missing mapping is filled with the catalogue's unmapped entry, so every mapping of
        /// the worksheet map can be read.
        /// </summary>
        public static ExcelImportConfiguration UpgradeConfiguration(ExcelImportConfiguration configuration)
        {
            if (configuration.WorksheetMap == null)
            {
                return configuration;
            }
            var catalogue = new ColumnHeaderMapper().ColumnHeaderMap;
            foreach (var property in typeof(WorksheetMap).GetProperties().Where(p => p.PropertyType == typeof(Mapping)))
            {
                if (property.GetValue(configuration.WorksheetMap) == null)
                {
                    string key = property.Name.Substring(0, property.Name.Length - "Mapping".Length);
                    Mapping mapping = catalogue.FirstOrDefault(m => m.MappingProperty == key + "Column") ?? catalogue.FirstOrDefault(m => m.MappingProperty == key);
                    property.SetValue(configuration.WorksheetMap, mapping);
                }
            }
            return configuration;
        }
    }
}
