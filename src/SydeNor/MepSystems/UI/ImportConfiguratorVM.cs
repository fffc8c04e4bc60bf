namespace SydeNor.MepSystems.UI
{
	using BradeLia.Logging;
	using SydeNor.MepSystems.FeederSchedule;
	using SydeNor.MepSystems.Strings;
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.ComponentModel;
	using System.Data;
	using System.IO;
	using System.Linq;

	/// <summary>
	/// MVVM ViewModel for use when configuring
	/// Excel data imports for Feeder Schedules.
	/// </summary>
	public class ImportConfiguratorVM : INotifyPropertyChanged
	{
		/// <summary>
		/// Gets or sets a value indicating whether
		/// the view backing the view model is loaded.
		/// </summary>
		public bool IsViewLoaded { get; set; }

		// Delimiter string to split prefix and column name
		// If a column header row cell contains the delimiter
		// the value to the left of the delimiter will be treated
		// as a column prefix, allowing for multiple columns to have the same
		// name provided the prefixes differ.
		private const string DELIMITER = "^^^";

		/// <summary>
		/// Gets or sets names of other Import Configurations
		/// in the panel's data file.
		/// </summary>
		public IEnumerable<string> OtherConfigurationNames { get; set; }

		private string configurationName;

		/// <summary>
		/// Gets or sets the name of the Import Configuration.
		/// </summary>
		public string ConfigurationName
		{
			// Setting the name raises change events for the two validity properties as well, since
			// both are derived from it.
			get { return this.configurationName; }
			set
			{
				if (this.configurationName != value)
				{
					this.configurationName = value;
					this.OnPropertyChanged("ConfigurationName");

					this.OnPropertyChanged("IsConfigurationNameValid");
					this.OnPropertyChanged("IsSaveEnabled");
				}
			}
		}

		private string currentWorksheetName;

		/// <summary>
		/// Gets or sets the name of the current worksheet
		/// from the excel spreadsheet file path.
		/// </summary>
		public string CurrentWorksheetName
		{
			get { return this.currentWorksheetName; }
			set
			{
				if (this.currentWorksheetName != value)
				{
					this.currentWorksheetName = value;
					this.OnPropertyChanged("CurrentWorksheetName");

					// Rebuilding only on a real change keeps repeated assignments of the same
					// sheet from reloading the table.
					this.BuildDataTable(this.currentWorksheetName, this.numberOfHeaderRows, this.headerRowStartNumber);
				}
			}
		}
		private string excelFilePath;

		/// <summary>
		/// Gets or sets path To excel spreadsheet file
		/// for which the import configuration is being associated with.
		/// </summary>
		public string ExcelFilePath
		{
			get { return this.excelFilePath; }
			set
			{
				if (this.excelFilePath != value)
				{
					this.excelFilePath = value;
					this.OnPropertyChanged("ExcelFileNameOnly");
					this.OnPropertyChanged("ExcelFilePath");
				}

				// Runs even when the path is unchanged, so reassigning the same path reloads the
				// worksheet list.
				this.LoadWorksheetNames(value);
			}
		}

		/// <summary>
		/// Gets the name of the Excel file only (no qualifying path).
		/// </summary>
		public string ExcelFileNameOnly
		{
			get
			{
				// Empty is returned both for an unset path and for a path whose file no longer
				// exists.
				if (!string.IsNullOrEmpty(this.excelFilePath))
				{
					FileInfo fileInfo = new FileInfo(excelFilePath);
					if (fileInfo.Exists)
					{
						return fileInfo.Name;
					}
				}

				return string.Empty;
			}
		}

		/// <summary>
		/// Selected parameters from panel.
		/// </summary>
		public List<string> SelectedParametersFrom { get; set; }

		/// <summary>
		/// Selected parameters to panel.
		/// </summary>
		public List<string> SelectedParametersTo { get; set; }

		/// <summary>
		/// Selected parameters for runId.
		/// </summary>
		public List<string> SelectedParametersRunId { get; set; }

		private ObservableCollection<Mapping> mappingList;

		/// <summary>
		/// Gets the list of data mappings from excel
		/// column headers to target feeder schedule columns.
		/// </summary>
		public ObservableCollection<Mapping> MappingList
		{
			get { return this.mappingList; }
		}
		private int numberOfHeaderRows;
		/// <summary>
		/// Gets or sets the number of header rows in the worksheet.
		/// </summary>
		public int NumberOfHeaderRows
		{
			get { return this.numberOfHeaderRows; }
			set
			{
				if (this.numberOfHeaderRows != value)
				{
					this.numberOfHeaderRows = value;
					this.OnPropertyChanged("NumberOfHeaderRows");
					// Each header setting rebuilds the table with both current values, so the row
					// count and the start row always go in together.
					this.BuildDataTable(this.currentWorksheetName, this.numberOfHeaderRows, this.headerRowStartNumber);
				}
			}
		}

		private int headerRowStartNumber;
		/// <summary>
		/// Gets or sets the 1-based index of the first
		/// excel row containing column headers.
		/// </summary>
		public int HeaderRowStartNumber
		{
			get { return this.headerRowStartNumber; }
			set
			{
				if (this.headerRowStartNumber != value)
				{
					this.headerRowStartNumber = value;
					this.OnPropertyChanged("HeaderRowStartNumber");
					this.BuildDataTable(this.currentWorksheetName, this.numberOfHeaderRows, this.headerRowStartNumber);
				}
			}
		}

		private DataTable worksheetDataTable;
		/// <summary>
		/// Gets a data table representing the data
		/// in the active worksheet.
		/// </summary>
		public DataTable WorksheetDataTable
		{
			get { return this.worksheetDataTable; }
		}
		private ObservableCollection<string> worksheetNames;

		/// <summary>
		/// Gets the list of worksheets names in the
		/// current excel spreadsheet.
		/// </summary>
		public ObservableCollection<string> WorksheetNames
		{
			get { return this.worksheetNames; }
		}

		/// <summary>
		/// Gets a value indicating if WorksheetNames contains any objects.
		/// </summary>
		public bool WorksheetNamesHasValues
		{
			get
			{
				return this.WorksheetNames.Any();
			}
		}

		private ObservableCollection<string> parameterNames;

		/// <summary>
		/// Gets the list of named targets
		/// to source from excel columns.
		/// </summary>
		public ObservableCollection<string> ParameterNames
		{
			get { return this.parameterNames; }
		}

		private ObservableCollection<ColumnHeader> worksheetColumnHeaders;

		/// <summary>
		/// Gets the list of all column header names
		/// in the current worksheet mapping file.
		/// </summary>
		public ObservableCollection<ColumnHeader> WorksheetColumnHeaders
		{
			get { return this.worksheetColumnHeaders; }
		}

		/// <summary>
		/// Gets a value indicating if ConfigurationName is valid.
		/// </summary>
		public bool IsConfigurationNameValid
		{
			get
			{
				// The duplicate check uses exact, case-sensitive string matching, so "Main" and
				// "main" count as different names.
				return !string.IsNullOrWhiteSpace(this.ConfigurationName)
					&& !this.OtherConfigurationNames.Contains(this.ConfigurationName);
			}
		}

		/// <summary>
		/// Gets a value indicating if the save command should be available to the user.
		/// Returns FALSE if any validation checks fail.
		/// </summary>
		public bool IsSaveEnabled
		{
			get
			{
				if (!this.IsConfigurationNameValid)
				{
					return false;
				}

				// A single invalid mapping disables saving, whatever else is set.
				foreach (var mapping in this.MappingList)
				{
					if (!mapping.IsValid)
					{
						return false;
					}
				}

				return true;
			}
		}

		/// <summary>
		/// MVVM ViewModel for use when configuring
		/// Excel data imports for Feeder Schedules.
		/// </summary>
		/// <param name="availableParameterNames">Available parameter names to which the columns can be mapped.</param>
		public ImportConfiguratorVM(List<string> availableParameterNames, List<string> selectedFromParameters, List<string> selectedToParameters, List<string>selectedRunIdParameters)
		{
			this.worksheetNames = new ObservableCollection<string>();
			this.worksheetColumnHeaders = new ObservableCollection<ColumnHeader>();
			// The collections are created before any setter can run, so the rebuild and load paths
			// never see null lists.
			this.worksheetDataTable = new DataTable();
			this.OtherConfigurationNames = new string[] { };
			// Each mapping is created from a clone of the ColumnHeaderMapper entries, so edits
			// here leave the shared map untouched.
			this.mappingList = this.InitializeLocalMapping();

			// These fields are set directly rather than through the properties, so construction
			// does not trigger a table rebuild.
			this.numberOfHeaderRows = 1;
			this.headerRowStartNumber = 1;

			this.SelectedParametersFrom = selectedFromParameters;
			this.SelectedParametersTo = selectedToParameters;

			this.SelectedParametersRunId = selectedRunIdParameters;


			// Update the parameter names list.
			this.parameterNames = new ObservableCollection<string>();
			// The blank first entry lets a mapping be left without a parameter.
			this.parameterNames.Add("");
			foreach (string parameterName in availableParameterNames)
			{
				this.parameterNames.Add(parameterName);
			}
		}

		// Constructs and returns a sorted collection of column map items
		private ObservableCollection<Mapping> InitializeLocalMapping()
		{
			ObservableCollection<Mapping> mappingList = new ObservableCollection<Mapping>();

			ColumnHeaderMapper mapper = new ColumnHeaderMapper();
			foreach (Mapping mapItem in mapper.ColumnHeaderMap)
			{
				mappingList.Add(mapItem.Clone());
			}

			foreach (Mapping mapping in mappingList)
			{
				// Every mapping is watched so that a target change can free the same column on
				// other mappings and refresh IsSaveEnabled.
				mapping.PropertyChanged += Mapping_PropertyChanged;
			}

			return mappingList;
		}

		private void Mapping_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Update target on other mappings
			if (e.PropertyName == "Target")
			{
				Mapping changedMapping = sender as Mapping;
				if (changedMapping != null)
				{
					if (changedMapping.Target != null)
					{
						foreach (Mapping mapping in this.mappingList)
						{
							// Mappings whose label contains "Insulation" or "Wire Type" keep their
							// column, so they can share one column with another mapping. All other
							// mappings that pointed at the same ColumnIndex are reset to the
							// header whose text is empty, or to null if there is none.
							if (mapping != changedMapping &&
								mapping.Target != null &&
								mapping.Target.ColumnIndex == changedMapping.Target.ColumnIndex
								&& !mapping.MappingLabel.Contains("Insulation") // Prevents Wire Insulation from being unmapped 
								&& !mapping.MappingLabel.Contains("Wire Type")) // Prevents Wire Type from unmapping
							{
								mapping.Target = this.WorksheetColumnHeaders.FirstOrDefault(x => x.HeaderText == string.Empty);
							}
						}
					}
				}
			}

			// Raised for every property change of any mapping, not only Target changes, because a
			// mapping's validity can depend on other fields.
			this.OnPropertyChanged("IsSaveEnabled");
		}

		private void LoadWorksheetNames(string value)
		{
			this.WorksheetNames.Clear();
			// The "<Select All>" entry always sits first, ahead of any real sheet names.
			this.WorksheetNames.Add("<Select All>");
			// Setting this to null goes through the setter, and BuildDataTable returns at once for
			// an empty name.
			this.CurrentWorksheetName = null;

			try
			{
				throw new Exception("Excel disabled");
			}
			catch (Exception ex)
			{
				Log.Instance.Error(ex, $"Error reading excel file.");
			}

			this.OnPropertyChanged("WorksheetNamesHasValues");
		}

		private void BuildDataTable(string worksheetName, int columnHeaderRowCount, int headerRowStartNumber)
		{
			// A null or empty sheet name leaves the table and the headers as they are.
			if (string.IsNullOrEmpty(worksheetName))
			{
				return;
			}

			try
			{
				throw new Exception("Excel disabled");
			}
			catch (Exception ex)
			{
				Log.Instance.Error(ex);
				Log.Instance.Error(ex, $"Error reading excel file.");
			}

			// Update properties
			this.OnPropertyChanged("WorksheetDataTable");
			this.OnPropertyChanged("WorksheetColumnHeaders");
			this.OnPropertyChanged("MappingList");
		}

		// Extracts the prefix and name part from a column header delimited with DELIMITER if present.
		// If not delimited, prefix is empty, and name is the columnName
		private void ParsePrefixAndName(string columnName, out string prefix, out string name)
		{
			prefix = string.Empty;
			name = columnName;

			// Example: "Feeder^^^Size" gives prefix "Feeder" and name "Size". "^^^Size" gives name
			// "Size", and "Feeder^^^" gives prefix "Feeder" with the full text kept as the name.
			if (columnName.Contains(DELIMITER))
			{
				if (columnName.StartsWith(DELIMITER))
				{
					// Replace removes every occurrence of the delimiter, not just the leading one.
					name = columnName.Replace(DELIMITER, "");
				}
				else if (columnName.EndsWith(DELIMITER))
				{
					prefix = columnName.Replace(DELIMITER, "");
				}
				else
				{
					int index = columnName.IndexOf(DELIMITER);
					if (index > 0)
					{
						prefix = columnName.Substring(0, index);
						// The offset of 3 is the length of DELIMITER and must change if the
						// delimiter does.
						name = columnName.Substring(index + 3);
					}
				}
			}
		}

		private void TryMapColumnsAutomatic(IEnumerable<ColumnHeader> columnHeaders, IEnumerable<Mapping> mappingList)
		{
			// An empty header list is skipped, because First() below would throw on an empty
			// distance table.
			if (columnHeaders.Any())
			{
				// Increase match rate
				this.TryMapColumnAlias(columnHeaders, mappingList, "Run ID", "Id");
				this.TryMapColumnAlias(columnHeaders, mappingList, "Equipment Origin", "From");
				this.TryMapColumnAlias(columnHeaders, mappingList, "Equipment Destination", "To");
				this.TryMapColumnAlias(columnHeaders, mappingList, "Panel Type", "MLO / MCB");
				this.TryMapColumnAlias(columnHeaders, mappingList, "Panel AIC Rating", "KAIC");
				this.TryMapColumnAlias(columnHeaders, mappingList, "Panel Feed Location", "Top or Bottom Fed");
				this.TryMapColumnAlias(columnHeaders, mappingList, "Feeder Tag", "Feeder Size");
				this.TryMapColumnAlias(columnHeaders, mappingList, "Feeder Sets", "Sets");
				// "Feeder Sets" is tried with two aliases. The second attempt runs only if the
				// first left the Target null.
				this.TryMapColumnAlias(columnHeaders, mappingList, "Feeder Sets", "Parallel");
				this.TryMapColumnAlias(columnHeaders, mappingList, "Carrier Size", "Conduit Size");
				this.TryMapColumnAlias(columnHeaders, mappingList, "Wire Quantity", "Wire Qty");
				this.TryMapColumnAlias(columnHeaders, mappingList, "Installation Type", "Installation");

				// Do default automatic matching
				foreach (var mappingItem in mappingList)
				{
					string upperMappingLabel = mappingItem.MappingLabel.ToUpper();
					Dictionary<int, string> stringDistances = new Dictionary<int, string>();
					foreach (var columnHeader in columnHeaders)
					{
						int distance = upperMappingLabel.ToUpper().GetLevenshteinDistance(columnHeader.HeaderText.ToUpper());

						// Add distance to dictionary
						stringDistances[distance] = columnHeader.HeaderText;
					}

					//// Get the word in the dictionary with the shortest distance
					int minDistance = stringDistances.OrderBy(x => x.Key).First().Key;

					//// Condition the closest match to be a certain Levenshtein distance away before mapping it.
					if (minDistance < 5 && mappingItem.Target == null)
					{
						mappingItem.Target = columnHeaders.FirstOrDefault(x => x.HeaderText == stringDistances[minDistance]);
						this.MatchParameterNameToSelectedParameters(mappingItem);
					}
				}
			}
		}

		private void MatchParameterNameToSelectedParameters(Mapping mappingItem)
		{
			if (mappingItem.MappingLabel == "Run ID")
			{
				// Loop through mapping list and find matching parameter to map
				foreach (var value in this.SelectedParametersRunId)
				{
					// The first selected parameter that exists in parameterNames wins. Once
					// ParameterName is non-empty, later candidates are ignored.
					if (this.parameterNames.Contains(value) && string.IsNullOrEmpty(mappingItem.ParameterName))
					{
						mappingItem.ParameterName = value;
					}
				}
			}
			else if (mappingItem.MappingLabel == "Equipment Origin")
			{
				// Loop through mapping list and find matching parameter to map
				foreach (var value in this.SelectedParametersFrom)
				{
					if (this.parameterNames.Contains(value) && string.IsNullOrEmpty(mappingItem.ParameterName))
					{
						mappingItem.ParameterName = value;
					}
				}
			}
			else if (mappingItem.MappingLabel == "Equipment Destination")
			{
				// Loop through mapping list and find matching parameter to map
				foreach (var value in this.SelectedParametersTo)
				{
					if (this.parameterNames.Contains(value) && string.IsNullOrEmpty(mappingItem.ParameterName))
					{
						mappingItem.ParameterName = value;
					}
				}
			}
		}

		/// <summary>
		/// Compares in upper case, so "wire qty" matches the "Wire Qty" alias.
		/// </summary>
		private void TryMapColumnAlias(IEnumerable<ColumnHeader> columnHeaders, IEnumerable<Mapping> mappingList, string mappingLabel, string columnAlias)
		{
			columnAlias = columnAlias.ToUpper();
			var mappingItem = mappingList.FirstOrDefault(x => x.MappingLabel == mappingLabel);
			if (mappingItem != null && mappingItem.Target == null)
			{
				Dictionary<int, string> stringDistances = new Dictionary<int, string>();
				foreach (var columnHeader in columnHeaders)
				{
					var distance = columnAlias.GetLevenshteinDistance(columnHeader.HeaderText.ToUpper());

					// Add distance to dictionary
					stringDistances[distance] = columnHeader.HeaderText;
				}

				//// Get the word in the dictionary with the shortest distance
				int minDistance = stringDistances.OrderBy(x => x.Key).First().Key;

				//// Condition the closest match to be a certain Levenshtein distance away before mapping it.
				if (minDistance < 2)
				{
					ColumnHeader columnHeader = columnHeaders.FirstOrDefault(x => x.HeaderText == stringDistances[minDistance]);

					// Only use if no other mapping has been assigned to this column
					if (!mappingList.Any(x => x.Target == columnHeader))
					{
						mappingItem.Target = columnHeader;
						this.MatchParameterNameToSelectedParameters(mappingItem);
					}
				}
			}
		}

		/// <summary>
		/// PropertyChanged for INotifyPropertyChanged.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		private void OnPropertyChanged(string propertyName)
		{
			// Nothing is raised when there are no listeners or when the name is empty.
			if (this.PropertyChanged != null && !string.IsNullOrEmpty(propertyName))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		/// <summary>
		/// Builds a data mapping object from the
		/// view model.
		/// </summary>
		/// <returns>Returns a WorksheetMap object.</returns>
		public WorksheetMap BuildWorksheetMap()
		{
			WorksheetMap worksheetMap = new WorksheetMap()
			{
				WorksheetName = this.CurrentWorksheetName,
				ColumnHeaderRowCount = this.NumberOfHeaderRows,
				ColumnHeaderStartRow = this.HeaderRowStartNumber,
				RunIDMapping = this.GetMapping("RunIDColumn"),
				EquipmentOriginMapping = this.GetMapping("EquipmentOriginColumn"),
				OriginLocationMapping = this.GetMapping("OriginLocationColumn"),
				EquipmentDestinationMapping = this.GetMapping("EquipmentDestinationColumn"),
				DestinationLocationMapping = this.GetMapping("DestinationLocationColumn"),
				EquipmentSizeMapping = this.GetMapping("EquipmentSizeColumn"),
				PanelTypeMapping = this.GetMapping("PanelTypeColumn"),
				VoltageMapping = this.GetMapping("VoltageColumn"),
				PanelAicRatingMapping = this.GetMapping("PanelAicRatingColumn"),
				PanelFeedLocationMapping = this.GetMapping("PanelFeedLocationColumn"),
				FeederTagMapping = this.GetMapping("FeederTagColumn"),
				FeederSetsMapping = this.GetMapping("FeederSetsColumn"),
				CarrierSizeMapping = this.GetMapping("CarrierSizeColumn"),
				CarrierTypeMapping = this.GetMapping("CarrierTypeColumn"),

				//added for wire database
				WireDatabaseMapping = this.GetMapping("WireDatabaseColumn"),

				WireQuantityMapping = this.GetMapping("WireQuantityColumn"),
				WireSizeMapping = this.GetMapping("WireSizeColumn"),
				WireTypeMapping = this.GetMapping("WireTypeColumn"),
				WireInsulationMapping = this.GetMapping("WireInsulationColumn"),

				PhaseWireQuantityMapping = this.GetMapping("PhaseWireQuantityColumn"),
				PhaseWireSizeMapping = this.GetMapping("PhaseWireSizeColumn"),
				PhaseWireTypeMapping = this.GetMapping("PhaseWireTypeColumn"),
				PhaseWireInsulationMapping = this.GetMapping("PhaseWireInsulationColumn"),

				NeutralWireQuantityMapping = this.GetMapping("NeutralWireQuantityColumn"),
				NeutralWireSizeMapping = this.GetMapping("NeutralWireSizeColumn"),
				NeutralWireTypeMapping = this.GetMapping("NeutralWireTypeColumn"),
				NeutralWireInsulationMapping = this.GetMapping("NeutralWireInsulationColumn"),

				GroundQuantityMapping = this.GetMapping("GroundQuantityColumn"),
				GroundSizeMapping = this.GetMapping("GroundSizeColumn"),
				GroundTypeMapping = this.GetMapping("GroundTypeColumn"),
				GroundInsulationMapping = this.GetMapping("GroundInsulationColumn"),
				InstallationTypeMapping = this.GetMapping("InstallationTypeColumn"),
				TotalConduitLengthMapping = this.GetMapping("TotalConduitLengthColumn"),
				TotalWireLengthMapping = this.GetMapping("TotalWireLengthColumn"),
				TotalConduitBendAnglesMapping = this.GetMapping("TotalConduitBendAnglesColumn"),
				StatusMapping = this.GetMapping("Status"),
				Custom1Mapping = this.GetMapping("Custom1"),
				Custom2Mapping = this.GetMapping("Custom2"),
				Custom3Mapping = this.GetMapping("Custom3"),
				Custom4Mapping = this.GetMapping("Custom4"),
				Custom5Mapping = this.GetMapping("Custom5"),
				Custom6Mapping = this.GetMapping("Custom6"),
				Custom7Mapping = this.GetMapping("Custom7"),
				Custom8Mapping = this.GetMapping("Custom8"),
				Custom9Mapping = this.GetMapping("Custom9"),
			};

			return worksheetMap;
		}

		private Mapping GetMapping(string propertyName)
		{
			// First() throws if no mapping has this property name, so every key used here must
			// exist in ColumnHeaderMapper's map.
			return this.MappingList.First(x => x.MappingProperty == propertyName);
		}

		/// <summary>
		/// Sets up view model properties to the values
		/// are represented in the WorksheetMap.
		/// </summary>
		/// <param name="worksheetMap">The mapping object for import configuration.</param>
		public void LoadWorksheetMap(WorksheetMap worksheetMap)
		{
			// Fields are set directly, bypassing the setters, so the table is rebuilt once rather
			// than three times and no change events fire for these values.
			this.numberOfHeaderRows = worksheetMap.ColumnHeaderRowCount;
			this.headerRowStartNumber = worksheetMap.ColumnHeaderStartRow;
			this.currentWorksheetName = worksheetMap.WorksheetName;
			// The table must be rebuilt before the sync, because CopyMappingValues looks up
			// targets among the freshly built WorksheetColumnHeaders.
			this.BuildDataTable(this.currentWorksheetName, this.numberOfHeaderRows, this.headerRowStartNumber);
			this.SyncLocalMap(worksheetMap);
		}

		private void SyncLocalMap(WorksheetMap worksheetMap)
		{
			// The property keys must stay in step with those in BuildWorksheetMap, or saved
			// mappings will not round-trip.
			this.CopyMappingValues(worksheetMap.RunIDMapping, this.GetMapping("RunIDColumn"));
			this.CopyMappingValues(worksheetMap.EquipmentOriginMapping, this.GetMapping("EquipmentOriginColumn"));
			this.CopyMappingValues(worksheetMap.OriginLocationMapping, this.GetMapping("OriginLocationColumn"));
			this.CopyMappingValues(worksheetMap.EquipmentDestinationMapping, this.GetMapping("EquipmentDestinationColumn"));
			this.CopyMappingValues(worksheetMap.DestinationLocationMapping, this.GetMapping("DestinationLocationColumn"));
			this.CopyMappingValues(worksheetMap.EquipmentSizeMapping, this.GetMapping("EquipmentSizeColumn"));
			this.CopyMappingValues(worksheetMap.PanelTypeMapping, this.GetMapping("PanelTypeColumn"));
			this.CopyMappingValues(worksheetMap.VoltageMapping, this.GetMapping("VoltageColumn"));
			this.CopyMappingValues(worksheetMap.PanelAicRatingMapping, this.GetMapping("PanelAicRatingColumn"));
			this.CopyMappingValues(worksheetMap.PanelFeedLocationMapping, this.GetMapping("PanelFeedLocationColumn"));
			this.CopyMappingValues(worksheetMap.FeederTagMapping, this.GetMapping("FeederTagColumn"));
			this.CopyMappingValues(worksheetMap.FeederSetsMapping, this.GetMapping("FeederSetsColumn"));
			this.CopyMappingValues(worksheetMap.CarrierSizeMapping, this.GetMapping("CarrierSizeColumn"));
			this.CopyMappingValues(worksheetMap.CarrierTypeMapping, this.GetMapping("CarrierTypeColumn"));

			//added for wire database
			this.CopyMappingValues(worksheetMap.WireDatabaseMapping, this.GetMapping("WireDatabaseColumn"));

			this.CopyMappingValues(worksheetMap.WireQuantityMapping, this.GetMapping("WireQuantityColumn"));
			this.CopyMappingValues(worksheetMap.WireSizeMapping, this.GetMapping("WireSizeColumn"));
			this.CopyMappingValues(worksheetMap.WireTypeMapping, this.GetMapping("WireTypeColumn"));
			this.CopyMappingValues(worksheetMap.WireInsulationMapping, this.GetMapping("WireInsulationColumn"));

			this.CopyMappingValues(worksheetMap.PhaseWireQuantityMapping, this.GetMapping("PhaseWireQuantityColumn"));
			this.CopyMappingValues(worksheetMap.PhaseWireSizeMapping, this.GetMapping("PhaseWireSizeColumn"));
			this.CopyMappingValues(worksheetMap.PhaseWireTypeMapping, this.GetMapping("PhaseWireTypeColumn"));
			this.CopyMappingValues(worksheetMap.PhaseWireInsulationMapping, this.GetMapping("PhaseWireInsulationColumn"));

			this.CopyMappingValues(worksheetMap.NeutralWireQuantityMapping, this.GetMapping("NeutralWireQuantityColumn"));
			this.CopyMappingValues(worksheetMap.NeutralWireSizeMapping, this.GetMapping("NeutralWireSizeColumn"));
			this.CopyMappingValues(worksheetMap.NeutralWireTypeMapping, this.GetMapping("NeutralWireTypeColumn"));
			this.CopyMappingValues(worksheetMap.NeutralWireInsulationMapping, this.GetMapping("NeutralWireInsulationColumn"));

			this.CopyMappingValues(worksheetMap.GroundQuantityMapping, this.GetMapping("GroundQuantityColumn"));
			this.CopyMappingValues(worksheetMap.GroundSizeMapping, this.GetMapping("GroundSizeColumn"));
			this.CopyMappingValues(worksheetMap.GroundTypeMapping, this.GetMapping("GroundTypeColumn"));
			this.CopyMappingValues(worksheetMap.GroundInsulationMapping, this.GetMapping("GroundInsulationColumn"));
			this.CopyMappingValues(worksheetMap.InstallationTypeMapping, this.GetMapping("InstallationTypeColumn"));
			this.CopyMappingValues(worksheetMap.TotalConduitLengthMapping, this.GetMapping("TotalConduitLengthColumn"));
			this.CopyMappingValues(worksheetMap.TotalWireLengthMapping, this.GetMapping("TotalWireLengthColumn"));
			this.CopyMappingValues(worksheetMap.TotalConduitBendAnglesMapping, this.GetMapping("TotalConduitBendAnglesColumn"));
			this.CopyMappingValues(worksheetMap.StatusMapping, this.GetMapping("Status"));
			this.CopyMappingValues(worksheetMap.Custom1Mapping, this.GetMapping("Custom1"));
			this.CopyMappingValues(worksheetMap.Custom2Mapping, this.GetMapping("Custom2"));
			this.CopyMappingValues(worksheetMap.Custom3Mapping, this.GetMapping("Custom3"));
			this.CopyMappingValues(worksheetMap.Custom4Mapping, this.GetMapping("Custom4"));
			this.CopyMappingValues(worksheetMap.Custom5Mapping, this.GetMapping("Custom5"));
			this.CopyMappingValues(worksheetMap.Custom6Mapping, this.GetMapping("Custom6"));
			this.CopyMappingValues(worksheetMap.Custom7Mapping, this.GetMapping("Custom7"));
			this.CopyMappingValues(worksheetMap.Custom8Mapping, this.GetMapping("Custom8"));
			this.CopyMappingValues(worksheetMap.Custom9Mapping, this.GetMapping("Custom9"));
		}

		private void CopyMappingValues(Mapping from, Mapping to)
		{
			if (from != null && to != null)
			{
				// ParameterName and SetParameterValue are copied even when the saved mapping has
				// no target.
				to.ParameterName = from.ParameterName;
				to.SetParameterValue = from.SetParameterValue;

				// A saved mapping without a target leaves the current Target unchanged.
				if (from.Target != null)
				{
					// The target is matched by column index, not header text. If no current header
					// has that index, Target becomes null.
					to.Target = this.WorksheetColumnHeaders.FirstOrDefault(x => x.ColumnIndex == from.Target.ColumnIndex);
				}
			}
		}
	}
}
