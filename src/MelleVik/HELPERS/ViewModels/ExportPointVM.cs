/*
 * Holds an export dialog's choices: output path, format, coordinate system, selection mode and two
 * flags. Bound controls learn of changes through PropertyChanged. Validation runs through the
 * IDataErrorInfo indexer, which records each outcome in a map. IsValid reads that map, so it
 * reflects only properties the binding has already validated.
 */
using BradeLia.Revit;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace MelleVik.HELPERS.ViewModels
{
    /// <summary>
    /// This class is used to get the values passed from UI onto the export command.
    /// </summary>
    internal class ExportPointVM : INotifyPropertyChanged, IDataErrorInfo
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private bool _LaunchReportsWhenComplete = true;
        private string _OutputFilePath = string.Empty;
        /// <summary>
        /// Written only by the indexer; a column's entry is overwritten each time that column is
        /// validated.
        /// </summary>
        private Dictionary<string, bool> _ValidPropertyMap;
        private bool _setMissingMarkNumbers = true;

        /// <summary>
        /// Defaults to the first string in OutputFormatList and raises no change notification when
        /// set.
        /// </summary>
        public string SelectedOutputFormat
        {
            get;
            set;
        } = "Northing Easting Z";

        /// <summary>
        /// Defaults to the first string in CoordinateSystemList and raises no change notification
        /// when set.
        /// </summary>
        public string SelectedCoordinateSystem
        {
            get;
            set;
        } = "Project Internal";

        public ExportPointVM()
        {
            this._ValidPropertyMap = new Dictionary<string, bool>();
        }

        public bool LaunchReportsWhenComplete
        {
            get
            {
                return _LaunchReportsWhenComplete;
            }
            set
            {
                if (_LaunchReportsWhenComplete != value)
                {
                    _LaunchReportsWhenComplete = value;
                    NotifyPropertyChanged("LaunchReportsWhenComplete");
                }
            }
        }

        public string OutputFilePath
        {
            get
            {
                return _OutputFilePath;
            }
            set
            {
                // The path is trimmed before the comparison, so " C:\out.csv " and "C:\out.csv"
                // count as the same value and no notification is raised.
                value = value.Trim();
                if (_OutputFilePath != value)
                {
                    _OutputFilePath = value;
                    NotifyPropertyChanged("OutputFilePath");
                }
            }
        }
        private SelectionSetMode _SelectionSetMode;
        public SelectionSetMode SelectionSetMode
        {
            get
            {
                return _SelectionSetMode;
            }
            set
            {
                if (_SelectionSetMode != value)
                {
                    _SelectionSetMode = value;
                    NotifyPropertyChanged("SelectionSetMode");
                }
            }
        }

        public bool SetMissingMarkNumbers
        {
            get
            {
                return _setMissingMarkNumbers;
            }
            set
            {
                // Unlike the other setters, this one raises the notification even when the value
                // is unchanged.
                _setMissingMarkNumbers = value;
                NotifyPropertyChanged("SetMissingMarkNumbers");
            }
        }

        public string[] OutputFormatList
        {
            get
            {
                // A new array is built on each read.
                return new string[] {
                    "Northing Easting Z",
                    "Easting Northing Z",
                    "X Y Z", 
                    "Y X Z",
                    "Northing Easting Zero",
                    "Easting Northing Zero", 
                    "X Y Zero", 
                    "Y X Zero" };
            }
        }

        public string[] CoordinateSystemList
        {
            get
            {
                return new string[] {
                    "Project Internal",
                    "Shared Coordinates" };
            }
        }

        #region Model Validation

        public string Error
        {
            get => string.Empty;
        }

        public string this[string columnName]
        {
            get
            {
                string rtnStr = null;
                if (columnName == "OutputFilePath")
                {
                    var outputFileInfo = string.IsNullOrEmpty(OutputFilePath) ? null : new FileInfo(OutputFilePath);
                    // An empty path gets no FileInfo and a root-only path has no Directory; both
                    // are reported as a missing path.
                    if (outputFileInfo?.Directory == null || !outputFileInfo.Directory.Exists)
                    {
                        // For example, for C:\out\points.csv when C:\out is missing, the message
                        // names C:\out. In both failure cases the map entry is set to false.
                        rtnStr = outputFileInfo?.Directory == null
                            ? "An output file path is required."
                            : $"The folder {outputFileInfo.DirectoryName} does not exist.";
                        _ValidPropertyMap["OutputFilePath"] = false;
                    }
                    else
                    {
                        _ValidPropertyMap["OutputFilePath"] = true;
                    }
                }

                // Null means no error, which is what any other column, and a path in an existing
                // folder, get.
                return rtnStr;
            }
        }

        /// <summary>
        /// Returns true for an empty map, so until OutputFilePath has been validated the view model
        /// counts as valid.
        /// </summary>
        internal bool IsValid()
        {
            foreach (bool valid in _ValidPropertyMap.Values)
                if (!valid)
                    return false;
            return true;
        }
        #endregion

        internal void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
