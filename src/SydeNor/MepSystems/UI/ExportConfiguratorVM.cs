using SydeNor.MepSystems.PanelSchedule;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;

namespace SydeNor.MepSystems.UI
{
    public class ExportConfiguratorVM : INotifyPropertyChanged
    {
        private const string DELIMITER = "^^^";

        // Window is done loading and we can do databinding
        public bool IsViewLoaded { get; set; }

        // List of configuration names that already exist
        public IEnumerable<string> OtherConfigurationNames { get; set; } = new string[] { };

        // List of parameters per export type
        public IEnumerable<string> CircuitParameters { get; set; }
        public IEnumerable<string> PanelParameters { get; set; }

        // List of field mappings per export type
        public ObservableCollection<FieldMapping> CircuitMappings { get; set; }
        public ObservableCollection<FieldMapping> PanelMappings { get; set; }

        // Name shown in the UI that lets the user select an existing configuration,
        // or create a new one with a unique name
        private string configurationName;
        public string ConfigurationName
        {
            get => configurationName;
            set
            {
                if (this.configurationName != value)
                {
                    this.configurationName = value;
                    OnPropertyChanged("ConfigurationName");
                    // The two derived properties depend on the name, so bindings to them are
                    // refreshed here too.
                    OnPropertyChanged(nameof(IsConfigurationNameValid));
                    OnPropertyChanged(nameof(IsSaveEnabled));
                }
            }
        }

        // Where the configuration save file currently is located on disk
        private string excelFilePath;
        public string ExcelFilePath
        {
            get => excelFilePath;
            set
            {
                if (this.excelFilePath != value)
                {
                    this.excelFilePath = value;
                    OnPropertyChanged(nameof(ExcelFileNameOnly));
                    OnPropertyChanged(nameof(ExcelFilePath));
                    OnPropertyChanged(nameof(HasExcelFile));
                }
            }
        }

        // Filename of the backup Excel file exists on disk
        public string ExcelFileNameOnly
        {
            get
            {
                // Returns an empty string both when no path is set and when the file is missing.
                if (!string.IsNullOrEmpty(excelFilePath))
                {
                    FileInfo file = new FileInfo(excelFilePath);
                    if (file.Exists)
                    {
                        return file.Name;
                    }
                }

                return string.Empty;
            }
        }

        // Returns true if there's an Excel file currently associated with this configuration
        public bool HasExcelFile
        {
            get
            {
                // True whenever a path is set, even if the file is missing; ExcelFileNameOnly also
                // checks that the file exists.
                if (!string.IsNullOrEmpty(excelFilePath))
                {
                    return true;
                }

                return false;
            }
        }

        public bool IsConfigurationNameValid
        {
            get
            {
                // Matching is case-sensitive, so "Panel A" and "panel a" count as different names.
                return !string.IsNullOrWhiteSpace(ConfigurationName) && !OtherConfigurationNames.Contains(ConfigurationName);
            }
        }

        public bool IsSaveEnabled
        {
            get
            {
                if (!IsConfigurationNameValid)
                {
                    return false;
                }

                return true;
            }
        }

        public ExportConfiguratorVM(IEnumerable<string> circuitParameters, IEnumerable<string> panelParameters, 
            ObservableCollection<FieldMapping> circuitMappings, ObservableCollection<FieldMapping> panelMappings)
        {
            this.CircuitParameters = circuitParameters;
            this.PanelParameters = panelParameters;
            this.CircuitMappings = circuitMappings;
            this.PanelMappings = panelMappings;
        }

        #region Property-Changed Members

        public event PropertyChangedEventHandler PropertyChanged;

        // Invoke the Property-Changed event
        private void OnPropertyChanged(string propertyName)
        {
            // Empty names are skipped, so there is no refresh of all properties at once.
            if (PropertyChanged != null && !string.IsNullOrEmpty(propertyName))
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion Property-Changed Members
    }
}
