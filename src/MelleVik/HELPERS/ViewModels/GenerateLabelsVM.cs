/*
 * Holds a label-generation dialog's report folder, report list, selection mode and launch flag for
 * data binding. Each setter raises PropertyChanged only when the value really changes. The
 * IDataErrorInfo indexer checks that the folder exists and records the result in a map that
 * IsValid reads.
 */
using SydeNor.Data;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace MelleVik.HELPERS.ViewModels
{
    public class GenerateLabelsVM : INotifyPropertyChanged, IDataErrorInfo
    {
        #region Public events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion Public events

        public GenerateLabelsVM()
        {
            this._ValidPropertyMap = new Dictionary<string, bool>();
        }

        #region Public properties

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
                    NotifyPropertyChanged("ReportOutputFolder");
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
                    NotifyPropertyChanged("SelectionSetMode");
                }
            }
        }

        /// <summary>
        /// A plain auto-property: assigning a new list raises no notification, and it stays null
        /// until assigned.
        /// </summary>
        public List<ReportListItem> ReportItemList { get; set; }

        #endregion Public properties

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
                if (columnName == "ReportOutputFolder")
                {
                    // Directory.Exists returns false for null or empty text, so an unset folder is
                    // reported as missing too.
                    if (!Directory.Exists(ReportOutputFolder))
                    {
                        rtnStr = $"The folder {ReportOutputFolder} is does not exist.";
                        _ValidPropertyMap["ReportOutputFolder"] = false;
                    }
                    else
                    {
                        _ValidPropertyMap["ReportOutputFolder"] = true;
                    }
                }

                // Null is returned for an existing folder and for any other column, meaning no
                // error.
                return rtnStr;
            }
        }
        #endregion Model Validation

        #region Internal methods

        /// <summary>
        /// Only columns the indexer has already checked are in the map, so this returns true before
        /// ReportOutputFolder is first validated.
        /// </summary>
        internal bool IsValid()
        {
            foreach (bool valid in _ValidPropertyMap.Values)
            {
                if (!valid)
                {
                    return false;
                }
            }

            return true;
        }

        internal void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion Internal methods

        #region Private member variables

        /// <summary>
        /// Starts false, while ExportPointVM starts its own launch flag at true.
        /// </summary>
        private bool _LaunchReportsWhenComplete;
        private string _ReportOutputFolder;
        private SelectionSetMode _SelectionSetMode;

        private Dictionary<string, bool> _ValidPropertyMap;

        #endregion Private member variables
    }
}
