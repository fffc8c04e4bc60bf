/*
 * Holds a current and a proposed maximum spacing for binding. Each setter raises PropertyChanged
 * only when the value really changes. The IDataErrorInfo indexer supplies a validation message for
 * the proposed value.
 */
using System.ComponentModel;

namespace MelleVik.HELPERS.ViewModels
{
    class OverrideMaxSpanVM : INotifyPropertyChanged, IDataErrorInfo
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public string Error { get; private set; }
        private double _CurrentMaxSpacing;
        public double CurrentMaxSpacing
        {
            get { return _CurrentMaxSpacing; }
            set
            {
                // The equality guard keeps reassigning the same value from raising a notification,
                // so bound views are not refreshed needlessly.
                if (_CurrentMaxSpacing != value)
                {
                    _CurrentMaxSpacing = value;
                    OnPropertyChanged("CurrentMaxSpacing");
                }
            }
        }

        private double _NewMaxSpacing;
        public double NewMaxSpacing
        {
            get { return _NewMaxSpacing; }
            set
            {
                if (_NewMaxSpacing != value)
                {
                    _NewMaxSpacing = value;
                    OnPropertyChanged("NewMaxSpacing");
                }
            }
        }

        internal void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public string this[string columnName]
        {
            get
            {
                // Only NewMaxSpacing is validated, with a lower bound of 1; for example, 0.5
                // yields the message and 1 passes. Any other column name returns an empty string,
                // which means valid.
                if (columnName == "NewMaxSpacing" && NewMaxSpacing < 1)
                {
                    return "The maximum spacing value must be at least 1'.";
                }
                return string.Empty;
            }
        }
    }
}
