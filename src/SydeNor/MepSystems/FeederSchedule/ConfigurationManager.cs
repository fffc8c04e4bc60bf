/*
 * Holds the process-wide list of Excel import configurations behind a lazily created singleton and
 * moves it to and from XML. LoadFromXmlNode replaces the list with one entry per child
 * configuration element, and SaveToXmlNode writes each entry back under a new root element.
 */
using System.Collections.ObjectModel;
using System.Xml;

namespace SydeNor.MepSystems.FeederSchedule
{
    public class ConfigurationManager
    {
        private static ConfigurationManager instance;
        public static ConfigurationManager Instance
        {
            get
            {
                // The instance is created on first access; because the constructor is private,
                // this is the only way to get one.
                if (instance == null) instance = new ConfigurationManager();
                return instance;
            }
        }

        public ObservableCollection<ExcelImportConfiguration> ExcelImportConfigurations { get; private set; }

        private ConfigurationManager()
        {
            ExcelImportConfigurations = new ObservableCollection<ExcelImportConfiguration>();
        }

        public void LoadFromXmlNode(XmlNode excelImportConfigurationsNode)
        {
            // Clears first, so a null or misnamed node leaves the collection empty rather than
            // keeping old entries; observers receive the Clear as a reset.
            ExcelImportConfigurations.Clear();
            if (excelImportConfigurationsNode != null && excelImportConfigurationsNode.Name == "ExcelImportConfigurations")
            {
                foreach (XmlNode xmlNode in excelImportConfigurationsNode.SelectNodes("ExcelImportConfiguration"))
                {
                    ExcelImportConfiguration excelImportConfiguration = new ExcelImportConfiguration();
                    excelImportConfiguration.LoadFromXmlNode(xmlNode);
                    ExcelImportConfigurations.Add(excelImportConfiguration);
                }
            }
        }

        public System.Xml.XmlNode SaveToXmlNode()
        {
            System.Xml.XmlDocument templateDocument = new XmlDocument();
            // Each call builds a fresh document that owns the created nodes, so a caller must
            // import the returned root element before adding it to another document.
            templateDocument.LoadXml("<ExcelImportConfigurations />");

            foreach (ExcelImportConfiguration config in ExcelImportConfigurations)
            {
                XmlNode node = config.SaveToXmlNode(templateDocument);
                templateDocument.DocumentElement.AppendChild(node);
            }

            return templateDocument.DocumentElement;
        }
    }
}
