using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace ObroLix.BRADELIA.WPF.Controls
{
    /// <summary>
    /// UI class definition for <see cref="MultiSelectComboBox"/> items
    /// </summary>
    internal class MultiSelectCheckBox : CheckBox, INotifyPropertyChanged
    {

        /// <summary>
        /// This is raised only for the Checked property.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Throw property changed event for checked status
        /// </summary>
        /// <param name="propertyName">Name of changed property</param>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The default is an empty string, even though the property is typed as object.
        /// </summary>
        public static readonly DependencyProperty SelectBackValueProperty =
            DependencyProperty.Register("SelectBackValue", typeof(object), typeof(MultiSelectCheckBox), new UIPropertyMetadata(string.Empty));
        /// <summary>
        /// Gets or sets the value of the item when returned by <see cref="MultiSelectComboBox.SelectedValues"/>
        /// </summary>
        public object SelectBackValue
        {
            get { return GetValue(SelectBackValueProperty); }
            set { SetValue(SelectBackValueProperty, value); }
        }

        public static readonly DependencyProperty SelectBackDisplayProperty =
            DependencyProperty.Register("SelectBackDisplay", typeof(string), typeof(MultiSelectCheckBox), new UIPropertyMetadata(string.Empty));
        /// <summary>
        /// Gets or sets the display value of the item when concatenated by <see cref="MultiSelectComboBox.ConcatenatedSelectedValues"/>
        /// </summary>
        public string SelectBackDisplay
        {
            get { return (string)GetValue(SelectBackDisplayProperty); }
            set { SetValue(SelectBackDisplayProperty, value); }
        }

        public static readonly DependencyProperty DisplayValueProperty =
            DependencyProperty.Register("DisplayValue", typeof(string), typeof(MultiSelectCheckBox), new UIPropertyMetadata(string.Empty));
        /// <summary>
        /// Gets or sets the display value of the item when shown in the multi-select drop-down list
        /// </summary>
        public string DisplayValue
        {
            get { return (string)GetValue(DisplayValueProperty); }
            set { SetValue(DisplayValueProperty, value); }
        }

        public static readonly DependencyProperty ToolTipValueProperty =
            DependencyProperty.Register("ToolTipValue", typeof(string), typeof(MultiSelectCheckBox), new UIPropertyMetadata(string.Empty));
        /// <summary>
        /// Gets or sets the ToolTip value of the item when shown in the multi-select drop-down list
        /// </summary>
        public string ToolTipValue
        {
            get { return (string)GetValue(ToolTipValueProperty); }
            set { SetValue(ToolTipValueProperty, value); }
        }

        /// <summary>
        /// This mirrors IsChecked, with null mapped to false, so the indeterminate state counts as
        /// unchecked.
        /// </summary>
        private bool _checked;
        /// <summary>
        /// Gets or sets whether or not the item has been checked
        /// </summary>
        public bool Checked
        {
            get { return _checked; }
            set
            {
                // The guard stops repeated assignments of the same value from raising CheckChanged
                // twice.
                if (_checked != value)
                {
                    _checked = value;
                    this.OnPropertyChanged(nameof(Checked));
                    // CheckChanged bubbles up to the combo box, which updates SelectedValues and
                    // its text.
                    raiseCheckChangedEvent();
                }
            }
        }


        /// <summary>
        /// Method raised during dependency property change
        /// </summary>
        /// <param name="e">Change property args</param>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            // This is the only path that changes Checked from the UI, since every IsChecked change
            // passes through here.
            if (e.Property.Name == "IsChecked")
                Checked = IsChecked.GetValueOrDefault();
        }

        /// <summary>
        /// Gets or sets the object bound by <see cref="MultiSelectComboBox.ItemsSource"/>
        /// </summary>
        public object BoundObject { get; set; }

        /// <summary>
        /// Event that is raised whenver the checked property changes
        /// </summary>
        public event RoutedEventHandler CheckChanged
        {
            add { AddHandler(CheckChangedEvent, value); }
            remove { RemoveHandler(CheckChangedEvent, value); }
        }
        /// <summary>
        /// The event is registered as bubbling, so an ancestor handler attached through the
        /// template receives it.
        /// </summary>
        public static RoutedEvent CheckChangedEvent = EventManager.RegisterRoutedEvent("CheckChanged",
            RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(MultiSelectCheckBox));

        /// <summary>
        /// Raises the <see cref="MultiSelectCheckBox.CheckChanged"/> event
        /// </summary>
        private void raiseCheckChangedEvent()
        {
            var _arg = new RoutedEventArgs(CheckChangedEvent);
            RaiseEvent(_arg);
        }
    }
}
