using System.ComponentModel;

namespace ObroLix.HELPERS.UI.Views
{
    /// <summary>
    /// One entry of a list of check boxes (a multi-select box): its name and whether it is ticked.
    /// </summary>
    public class MultiSelectComboboxEntry : INotifyPropertyChanged
    {
        private bool? _isChecked;

        public MultiSelectComboboxEntry()
        {
        }

        public MultiSelectComboboxEntry(string name, bool? isChecked = false)
        {
            Name = name;
            _isChecked = isChecked;
        }

        public string Name { get; set; }

        public bool? IsChecked
        {
            get { return _isChecked; }
            set
            {
                if (_isChecked == value)
                    return;
                _isChecked = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsChecked)));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public override string ToString() => Name;
    }
}
