/*
 * Wraps one report definition with a selection flag, so a list control can bind to both and see
 * their changes. Each setter raises PropertyChanged only when the new value differs from the
 * stored one, using the default != comparison for ReportDefinition.
 */
using SydeNor.Data;
using System.ComponentModel;

namespace MelleVik.HELPERS.ViewModels
{
    public class ReportListItem : INotifyPropertyChanged
    {
        #region Private member variables

        /// <summary>
        /// Starts false, so a new item is unselected until something sets it.
        /// </summary>
        private bool _IsSelected;

        private ReportDefinition _ReportDefinition;

        #endregion Private member variables

        #region Public properties

        public bool IsSelected
        {
            get
            {
                return _IsSelected;
            }
            set
            {
                if (_IsSelected != value)
                {
                    _IsSelected = value;
                    NotifyPropertyChanged("IsSelected");
                }
            }
        }

        public ReportDefinition ReportDefinition
        {
            get
            {
                return _ReportDefinition;
            }
            set
            {
                if (_ReportDefinition != value)
                {
                    _ReportDefinition = value;
                    NotifyPropertyChanged("ReportDefinition");
                }
            }
        }

        #endregion Public properties

        #region Public events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion Public events

        #region Private methods

        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion Private methods
    }
}
