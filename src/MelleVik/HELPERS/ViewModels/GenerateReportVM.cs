/*
 * View model for report options edited through a bound view. Each setter raises PropertyChanged
 * only when the value actually changes. IDataErrorInfo validation of the output folder records its
 * result so that IsValid can be checked before running.
 */
using MelleVik.HELPERS.Models;
using System.ComponentModel;
using System.Collections.Generic;
using System.IO;

namespace MelleVik.HELPERS.ViewModels
{
    internal class GenerateReportVM : INotifyPropertyChanged, IDataErrorInfo
    {
        private bool _LaunchReportsWhenComplete;
        private string _ReportOutputFolder;
        private SelectionSetMode _SelectionSetMode;
        /// <summary>
        /// Holds the last validation result for each property name. An entry appears only once the
        /// indexer has been queried for that property.
        /// </summary>
        private Dictionary<string, bool> _ValidPropertyMap;

        public event PropertyChangedEventHandler PropertyChanged;

        public GenerateReportVM()
        {
            _ValidPropertyMap = new Dictionary <string, bool>();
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
                    NotifyPropertyChanged(nameof(LaunchReportsWhenComplete));
                }
            }
        }

        public string ReportOutputFolder
        {
            get
            {
                return _ReportOutputFolder;
            }
            set
            {
                if (_ReportOutputFolder != value)
                {
                    _ReportOutputFolder = value;
                    NotifyPropertyChanged(nameof(ReportOutputFolder));
                }
            }
        }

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
                    NotifyPropertyChanged(nameof(SelectionSetMode));
                }
            }
        }

        public string Error
        {
            get
            {
                // No object-level error is reported; validation happens per property through the
                // indexer.
                return string.Empty;
            }
        }
        public string this[string columnName]
        {
            get
            {
                // Null means no error, so properties without a case are never flagged.
                string error = null;
                switch (columnName)
                {
                    case nameof(ReportOutputFolder):
                        // Directory.Exists returns false for a null or empty path, so an unset
                        // folder is reported as an error.
                        if(!Directory.Exists(ReportOutputFolder))
                        {
                            error = $"The folder {ReportOutputFolder} is does not exist.";
                            _ValidPropertyMap[nameof(ReportOutputFolder)] = false;
                        } else
                        {
                            _ValidPropertyMap[nameof(ReportOutputFolder)] = true;
                        }
                        break;
                }

                return error;
            }
        }

        internal bool IsValid()
        {
            // Returns true only when every recorded result is true, which includes the case where
            // nothing has been validated yet and the map is empty.
            foreach(var property in _ValidPropertyMap.Values)
            {
                if(!property)
                {
                    return false;
                }
            }

            return true;
        }

        internal void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
