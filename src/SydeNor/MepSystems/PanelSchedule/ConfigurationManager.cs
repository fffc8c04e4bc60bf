namespace SydeNor.MepSystems.PanelSchedule
{
	using System.Collections.ObjectModel;
	using System.Xml;

	/// <summary>
	/// Tool-wide configuration manager.
	/// </summary>
	public class ConfigurationManager
	{
		private static ConfigurationManager instance;

		/// <summary>
		/// Gets the singleton instance of the ConfigurationManager class.
		/// </summary>
		public static ConfigurationManager Instance
		{
			get
			{
				// The instance is created lazily on first access, with no locking.
				if (instance == null)
				{
					instance = new ConfigurationManager();
				}

				return instance;
			}
		}

		/// <summary>
		/// Gets a collection of panel schedule Excel export configurations.
		/// </summary>
		public ObservableCollection<ExcelExportConfiguration> ExcelExportPanelScheduleConfigurations { get; private set; }

		private ConfigurationManager()
		{
			this.ExcelExportPanelScheduleConfigurations = new ObservableCollection<ExcelExportConfiguration>();
		}

		/// <summary>
		/// Loads export configurations from an XMLNode.
		/// </summary>
		/// <param name="excelImportConfigurationsNode">XMLNode to load configurations from.</param>
		public void LoadFromXmlNode(System.Xml.XmlNode excelImportConfigurationsNode)
		{
			// The list is cleared first, so a null or misnamed node leaves an empty list rather
			// than keeping stale entries.
			this.ExcelExportPanelScheduleConfigurations.Clear();

			if (excelImportConfigurationsNode != null && excelImportConfigurationsNode.Name == "ExcelExportPanelScheduleConfigurations")
			{
				// Only direct children with this exact element name are read. Other children are
				// ignored.
				System.Xml.XmlNodeList exportConfigurationNodes = excelImportConfigurationsNode.SelectNodes("ExcelExportPanelScheduleConfiguration");
				foreach (System.Xml.XmlNode exportConfigurationNode in exportConfigurationNodes)
				{
					var exportConfiguration = new ExcelExportConfiguration();
					exportConfiguration.LoadFromXmlNode(exportConfigurationNode);
					this.ExcelExportPanelScheduleConfigurations.Add(exportConfiguration);
				}
			}
		}

		/// <summary>
		/// Constructs and returns an XmlNode containing data used to recover
		/// the state of the Configuration Manager.
		/// </summary>
		/// <returns>Returns an XmlNode object.</returns>
		public System.Xml.XmlNode SaveToXmlNode()
		{
			XmlDocument tempDocument = new XmlDocument();
			// The root name matches the one LoadFromXmlNode checks for, so saved output can be
			// loaded again.
			tempDocument.LoadXml("<ExcelExportPanelScheduleConfigurations />");

			foreach (ExcelExportConfiguration importConfiguration in this.ExcelExportPanelScheduleConfigurations)
			{
				System.Xml.XmlNode importConfigurationNode = importConfiguration.SaveToXmlNode(tempDocument);
				tempDocument.DocumentElement.AppendChild(importConfigurationNode);
			}

			// The element belongs to a temporary XmlDocument. Callers must ImportNode it into
			// their own document before appending it.
			return tempDocument.DocumentElement;
		}
	}
}
