using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;

namespace ObroLix.BRADELIA.WPF.Controls
{
    /// <summary>
    /// Class definition for MultiSelectComboBox
    /// </summary>
    internal class MultiSelectComboBox : ComboBox, INotifyPropertyChanged
    {
        /// <summary>
        /// This flag is true only while setConcatenatedSelectedValues writes Text, so OnTextChanged
        /// skips the writes the control makes itself.
        /// </summary>
        private bool _manuallySettingText;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Throw property changed notification event for currently selected values
        /// </summary>
        /// <param name="propertyName">Name of changed property</param>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // The event argument is always a property name, and the callers here pass it through
            // nameof.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Overrides method to set default values of MultiSelectComboBox
        /// </summary>
        /// <param name="e">RoutedEventArgs</param>
        protected override void OnInitialized(EventArgs e)
        {
            // The base call runs first so that the values set here override those applied during
            // base initialization.
            base.OnInitialized(e);
            // Editable plus read-only makes the text box show the joined selection while blocking
            // free typing.
            IsEditable = true;
            IsReadOnly = true;
            HorizontalContentAlignment = HorizontalAlignment.Left;
            VerticalContentAlignment = VerticalAlignment.Center;
            // The template is built from the path properties as they stand now, and it is rebuilt
            // whenever a path setter runs later.
            ItemTemplate = buildMultiSelectComboBoxItemTemplate();
            // bind text property at runtime
            this.SetBinding(TextProperty, new Binding { Path = new PropertyPath("ConcatenatedSelectedValues") });

            // initialize selected values if not already done
            if (SelectedValues == null)
                SetCurrentValue(SelectedValuesProperty, new List<object>());

            // add a 'select all' context menu option, if specified
            if (AddSelectAllOption)
                ContextMenu = buildSelectAllContextMenu();

            // handle loaded event
            Loaded += MultiSelectComboBox_Loaded;
        }

        /// <summary>
        /// Create the 'Select All/None' context menu option for <see cref="MultiSelectComboBox" />
        /// </summary>
        /// <returns>The 'Select All/None' menu context menu</returns>
        private ContextMenu buildSelectAllContextMenu()
        {
            // The menu holds two entries, Select All and then Select None, and it exists only when
            // AddSelectAllOption was true at initialization.
            ContextMenu _contextMenu = new ContextMenu();
            MenuItem _itemSelectAll = new MenuItem
            {
                Header = "Select All",
                Icon = new TextBlock
                {
                    FontFamily = new FontFamily("Segoe MDL2 Assets"),
                    Text = "\xE73A",
                    VerticalAlignment = VerticalAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Center
                }
            };
            // Select All checks every generated check box, and each check raises CheckChanged,
            // which adds that item's value to SelectedValues.
            _itemSelectAll.Click += SelectAllItem_Click;
            MenuItem _itemSelectNone = new MenuItem
            {
                Header = "Select None",
                Icon = new TextBlock
                {
                    FontFamily = new FontFamily("Segoe MDL2 Assets"),
                    Text = "\xE739",
                    VerticalAlignment = VerticalAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Center
                }
            };
            _itemSelectNone.Click += SelectNoneItem_Click;
            _contextMenu.Items.Add(_itemSelectAll);
            _contextMenu.Items.Add(_itemSelectNone);
            return _contextMenu;
        }

        /// <summary>
        /// Event handler for 'Select All' click in context menu
        /// </summary>
        /// <param name="sender">Object sender</param>
        /// <param name="e">RoutedEventArgs</param>
        private void SelectAllItem_Click(object sender, RoutedEventArgs e)
        {
            // Passing true forces every generated check box on, whatever SelectedValues holds.
            checkSelectedValues(true);
        }

        /// <summary>
        /// Event handler for 'Select None' click in context menu
        /// </summary>
        /// <param name="sender">Object sender</param>
        /// <param name="e">RoutedEventArgs</param>
        private void SelectNoneItem_Click(object sender, RoutedEventArgs e)
        {
            // Until the drop-down has been opened once, no item containers exist, and this handler
            // then does nothing.
            var _generator = ItemContainerGenerator;
            if (_generator.Status == GeneratorStatus.ContainersGenerated)
                foreach (var _cbItem in Items.Cast<object>().Select(x =>
                        FindVisualChild<MultiSelectCheckBox>((ComboBoxItem)_generator.ContainerFromItem(x))))
                    if (_cbItem != null)
                        _cbItem.IsChecked = false;
        }

        /// <summary>
        /// Event handler for <see cref="MultiSelectComboBox"/> loaded event
        /// </summary>
        /// <param name="sender">Object sender</param>
        /// <param name="e">RoutedEventArgs</param>
        private void MultiSelectComboBox_Loaded(object sender, RoutedEventArgs e)
        {
            // force 'IsDropDownOpen=true' to ensure all checkboxes are created
            IsDropDownOpen = true;
            // Opening and closing at once creates the item containers, without which the check box
            // lookups below return null.
            IsDropDownOpen = false;

            // make sure concatenated text is correct
            setConcatenatedSelectedValues();

            // make sure any pre-selected options get checked
            if (SelectedValues?.Any() == true)
                checkSelectedValues();
        }

        /// <summary>
        /// Event handler for ItemsSource changed (ex. selected Radio button changed, columns in CheckBox have potentially changed)
        /// </summary>
        /// <param name="oldValue">Old items source</param>
        /// <param name="newValue">New items source</param>
        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            // The base call runs first so that Items reflects the new source before the selection
            // is filtered against it.
            base.OnItemsSourceChanged(oldValue, newValue);

            // remove non-existing list items, if specified
            if (SelectedValues?.Any() == true)
            {
                // This collects the previous selected values that still exist in the new source,
                // keeping only matches.
                var _newFilteredSelection = new List<object>();
                if (newValue != null)
                    // handle DataView
                    if (newValue is DataView)
                    {
                        // A DataView is copied to a table so its rows can be searched by the
                        // column named in SelectBackValuePath.
                        var _dt = ((DataView)newValue).ToTable();
                        // When the column is absent, each selected value is compared with whole
                        // DataRow objects instead.
                        var _containsSelectBackValuePath = _dt.Columns.Contains(SelectBackValuePath);

                        foreach (var selectedValue in SelectedValues)
                            if (_containsSelectBackValuePath)
                            {
                                if (_dt.Rows.Cast<DataRow>().Any(row =>
                                        row[SelectBackValuePath]?.Equals(selectedValue) == true))
                                    _newFilteredSelection.Add(selectedValue);
                            }
                            else if (_dt.Rows.Cast<DataRow>().Any(row => row.Equals(selectedValue)))
                                _newFilteredSelection.Add(selectedValue);
                    }
                    else
                    {
                        // For other sources the property named by SelectBackValuePath is read by
                        // reflection, and an empty path compares the item itself.
                        foreach (var item in newValue)
                        {
                            // A missing property gives null here, and null never matches because
                            // null entries are skipped in the comparison.
                            var value = !string.IsNullOrEmpty(SelectBackValuePath)
                                ? item.GetType().GetProperty(SelectBackValuePath)?.GetValue(item)
                                : item;
                            // The order follows the new source, not the old selection, so for a
                            // source [A,B,C] and a selection [C,A] the result is [A,C].
                            if (SelectedValues.Any(x => x != null && x.Equals(value))) _newFilteredSelection.Add(value);
                        }
                    }

                // Assigning a new list raises the change notifications and updates the check boxes
                // through the setter.
                if (_newFilteredSelection.Any())
                    SelectedValues = _newFilteredSelection;
                else
                {
                    // Clear mutates the list in place, which bypasses the setter, so
                    // SelectedValuesChanged is not raised on this path.
                    if (ClearSelectedValuesOnItemsSourceChangeAndItemsNotFound)
                        SelectedValues.Clear();
                }
            }

            // sync check boxes with selected values
            checkSelectedValues();

            // make sure concatenated text is reset
            setConcatenatedSelectedValues();
        }

        /// <summary>
        /// Event handler for MultiSelectComboBox text changed. Set selected values
        /// if text is manually updated
        /// </summary>
        /// <param name="sender">Object sender, this property is <see cref="MultiSelectComboBox"/></param>
        /// <param name="e">Text changed event args</param>
        private void OnTextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // Writes made by the control itself are ignored, to avoid re-parsing the text it just
            // built.
            if (_manuallySettingText) return;
            var _mscbo = sender as MultiSelectComboBox;

            // Text equal to DefaultValue means nothing is selected.
            if (_mscbo.Text == DefaultValue)
                SelectedValues.Clear();
            else
            {
                // This runs lazily, so the visual tree is walked again on each Any and Where
                // below.
                var actualItems = Items.Cast<object>()
                    .Select(x => this.FindVisualChild<MultiSelectCheckBox>((ComboBoxItem)ItemContainerGenerator.ContainerFromItem(x)))
                    .Where(x => x != null);

                if (actualItems.Any())
                {
                    // Every character of Delimiter acts as a separator, so ", " splits on both the
                    // comma and the space.
                    var typedEntries = String.IsNullOrEmpty(Delimiter) ? new[] { _mscbo.Text } : _mscbo.Text.Split(Delimiter.ToCharArray());
                    // Matching uses DisplayValue while the joined text uses SelectBackDisplay, so
                    // typed entries match only where the two are equal.
                    var entries = actualItems.Where(x => typedEntries.Any(y => y == x.DisplayValue));

                    // update SelectedValues
                    if (entries.Any())
                        SelectedValues = entries.Select(x => x.SelectBackValue).ToList();
                    else SelectedValues.Clear();
                }
            }

            // This resyncs the check boxes with whatever SelectedValues now holds.
            checkSelectedValues();
        }

        /// <summary>
        /// Builds the item template for the items in the <see cref="MultiSelectComboBox" />
        /// Template will use a <see cref="MultiSelectCheckBox"/> and include the appropriate binding paths
        /// </summary>
        /// <returns>A data template with a check box as the visual tree</returns>
        protected virtual DataTemplate buildMultiSelectComboBoxItemTemplate()
        {
            // The check box sits inside a toggle button so that a click anywhere on the row
            // toggles the item.
            var dataTemplate = new DataTemplate();

            // ToggleButton
            var togglebuttonFactory = new FrameworkElementFactory(typeof(ToggleButton));
            togglebuttonFactory.SetValue(HorizontalContentAlignmentProperty, HorizontalAlignment.Left);
            togglebuttonFactory.SetValue(BackgroundProperty, Brushes.White);
            togglebuttonFactory.SetValue(BorderThicknessProperty, new Thickness(0));
            // The negative margin makes the toggle button fill the padding of the ComboBoxItem.
            togglebuttonFactory.SetValue(MarginProperty, new Thickness(-6, -2, -6, -2));
            togglebuttonFactory.SetValue(NameProperty, "ToggleButton");

            // MultiSelectCheckBox
            var checkboxFactory = new FrameworkElementFactory(typeof(MultiSelectCheckBox));

            // An empty path gives a path-less binding, which binds to the item itself.
            var displayBinding = String.IsNullOrEmpty(DisplayPath) ? new Binding() : new Binding(DisplayPath);
            // With no SelectBackDisplayPath, the joined text uses the same binding as the
            // drop-down display.
            var selectBackDisplayBinding = String.IsNullOrEmpty(SelectBackDisplayPath) ? displayBinding : new Binding(SelectBackDisplayPath);
            var selectBackValueBinding = String.IsNullOrEmpty(SelectBackValuePath) ? new Binding() : new Binding(SelectBackValuePath);

            checkboxFactory.SetBinding(MultiSelectCheckBox.DisplayValueProperty, displayBinding);
            checkboxFactory.SetBinding(MultiSelectCheckBox.ContentProperty, displayBinding);

            checkboxFactory.SetBinding(MultiSelectCheckBox.SelectBackDisplayProperty, selectBackDisplayBinding);
            checkboxFactory.SetBinding(MultiSelectCheckBox.SelectBackValueProperty, selectBackValueBinding);

            // The check is for null, not empty, and the default is empty, so an empty path binding
            // is still added.
            if (ItemToolTipPath != null) checkboxFactory.SetBinding(MultiSelectCheckBox.ToolTipProperty, new Binding(ItemToolTipPath));

            // CheckChanged bubbles, so this handler sees every check box created from the
            // template.
            checkboxFactory.AddHandler(MultiSelectCheckBox.CheckChangedEvent, new RoutedEventHandler(MultiSelectCheckBox_CheckChanged));

            // Binding for parent ToggleButton 'IsChecked'
            checkboxFactory.SetBinding(ToggleButton.IsCheckedProperty, new Binding("IsChecked")
            {
                RelativeSource = new RelativeSource()
                {
                    Mode = RelativeSourceMode.FindAncestor,
                    AncestorType = typeof(ToggleButton)
                }
            });

            // The check box must be a child of the toggle button, because the IsChecked binding
            // above looks for an ancestor ToggleButton.
            togglebuttonFactory.AppendChild(checkboxFactory);
            dataTemplate.VisualTree = togglebuttonFactory;

            return dataTemplate;
        }

        /// <summary>
        /// Event handler for <see cref="MultiSelectCheckBox" /> CheckChanged event.
        /// Adds SelectBackValue, if checked, removes it, if unchecked.
        /// </summary>
        /// <param name="sender">Object sender</param>
        /// <param name="e">RoutedEventArgs</param>
        protected virtual void MultiSelectCheckBox_CheckChanged(object sender, RoutedEventArgs e)
        {
            // The sender is always a MultiSelectCheckBox here, because the handler is only
            // attached in the template.
            var msCheckBox = sender as MultiSelectCheckBox;

            // This reads Checked rather than IsChecked, because Checked is the value that raised
            // the event.
            if (msCheckBox.Checked == true)
            {
                // The duplicate check keeps each value at most once in the list.
                if (SelectedValues?.Any(x => x.Equals(msCheckBox.SelectBackValue)) == false)
                    SelectedValues.Add(msCheckBox.SelectBackValue);
            }
            else
            if (SelectedValues?.Any(x => x.Equals(msCheckBox.SelectBackValue)) == true)
                SelectedValues.Remove(msCheckBox.SelectBackValue);

            // Raise event since name of property alone won't catch Add/Remove
            raiseSelectedValuesChangedEvent();
            // The text is rebuilt from the check boxes and not from SelectedValues.
            setConcatenatedSelectedValues();
        }

        /// <summary>
        /// Gets or sets the currenlty selected & concatened values
        /// Use <see cref="SelectedValues"/> to get <see cref="List{T}"/> of
        /// all selected items
        /// </summary>
        public string ConcatenatedSelectedValues
        {
            // The Text binding set at initialization reads this path from the DataContext, so this
            // value reaches Text only through the setter below.
            get { return (string)GetValue(ConcatenatedSelectedValuesProperty); }
            set
            {
                SetValue(ConcatenatedSelectedValuesProperty, value);
                // Text is assigned directly, because a SetValue made by WPF bindings would skip
                // this setter.
                Text = value;
                OnPropertyChanged(nameof(ConcatenatedSelectedValues));
            }
        }

        /// <summary>
        /// Dependency Property
        /// </summary>
        public static readonly DependencyProperty ConcatenatedSelectedValuesProperty = DependencyProperty.Register("ConcatenatedSelectedValues", typeof(string), typeof(MultiSelectComboBox), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Concatenates all checked values based on the current delimiter and sets context menu text
        /// </summary>
        protected virtual void setConcatenatedSelectedValues()
        {
            // concatenate the selected values
            var _checkedItems = Items.Cast<object>()
                .Select(x => this.FindVisualChild<MultiSelectCheckBox>((ComboBoxItem)ItemContainerGenerator.ContainerFromItem(x)))
                .Where(x => x?.Checked == true);

            // Only the check boxes whose container is currently realised are counted.
            _manuallySettingText = true;
            ConcatenatedSelectedValues = _checkedItems.Any()
                ? string.Join(Delimiter, _checkedItems.Select(x => x.SelectBackDisplay))
                : DefaultValue;
            // The flag is reset after the assignment, so any text change raised during the
            // assignment is ignored.
            _manuallySettingText = false;
        }

        /// <summary>
        /// Gets or sets the currenlty selected values
        /// </summary>
        public List<object> SelectedValues
        {
            // The metadata default is null, so each instance gets its own list when OnInitialized
            // or a caller assigns one.
            get { return (List<object>)GetValue(SelectedValuesProperty); }
            set
            {
                // Assigning the same list again still runs the check sync and raises both
                // notifications.
                SetValue(SelectedValuesProperty, value);
                if (value != null)
                    checkSelectedValues();
                OnPropertyChanged(nameof(SelectedValues));
                raiseSelectedValuesChangedEvent();
            }
        }

        /// <summary>
        /// Dependency Property
        /// </summary>
        public static readonly DependencyProperty SelectedValuesProperty = DependencyProperty.Register("SelectedValues",
            typeof(List<object>), typeof(MultiSelectComboBox), new UIPropertyMetadata(null));

        /// <summary>
        /// Checks <see cref="MultiSelectCheckBox"/>s with the ids from <see cref="SelectedValues"/>
        /// </summary>
        /// <param name="checkAll">Whether or not to force all items to be checked</param>
        private void checkSelectedValues(bool checkAll = false)
        {
            var _generator = ItemContainerGenerator;
            if (_generator.Status == GeneratorStatus.ContainersGenerated)
                foreach (var _cbItem in Items.Cast<object>().Select(x =>
                        FindVisualChild<MultiSelectCheckBox>((ComboBoxItem)_generator.ContainerFromItem(x))))
                    if (_cbItem != null)
                        if (checkAll)
                            _cbItem.IsChecked = true;
                        else
                        {
                            // Each box is set on or off to match SelectedValues, and a null
                            // SelectedValues unchecks them all.
                            if (SelectedValues?.Any(x => x.Equals(_cbItem.SelectBackValue)) == true)
                                _cbItem.IsChecked = true;
                            else
                                _cbItem.IsChecked = false;
                        }
        }

        /// <summary>
        /// Event that is raised whenver <see cref="SelectedValues"/> changes
        /// </summary>
        public event RoutedEventHandler SelectedValuesChanged
        {
            add { AddHandler(SelectedValuesChangedEvent, value); }
            remove { RemoveHandler(SelectedValuesChangedEvent, value); }
        }
        /// <summary>
        /// This event bubbles, so parent elements can handle it for any combo box below them.
        /// </summary>
        public static RoutedEvent SelectedValuesChangedEvent = EventManager.RegisterRoutedEvent("SelectedValuesChanged",
            RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(MultiSelectComboBox));

        /// <summary>
        /// Raises the <see cref="MultiSelectComboBox.SelectedValuesChanged"/> event
        /// </summary>
        private void raiseSelectedValuesChangedEvent()
        {
            // Handlers get no old or new values, and they read SelectedValues themselves.
            var _arg = new RoutedEventArgs(SelectedValuesChangedEvent);
            RaiseEvent(_arg);
        }

        /// <summary>
        /// Gets or sets the delimiter use to concatenate all checked values
        /// </summary>
        public string Delimiter
        {
            get { return (string)GetValue(DelimiterProperty); }
            set { SetValue(DelimiterProperty, value); }
        }

        /// <summary>
        /// Dependency Property
        /// </summary>
        public static readonly DependencyProperty DelimiterProperty =
            DependencyProperty.Register("Delimiter", typeof(string), typeof(MultiSelectComboBox), new UIPropertyMetadata(string.Empty));

        /// <summary>
        /// Gets or sets the default value (text) when no items are selected
        /// </summary>
        public string DefaultValue
        {
            get { return (string)GetValue(DefaultValueProperty); }
            set { SetValue(DefaultValueProperty, value); }
        }

        /// <summary>
        /// Dependency Property
        /// </summary>
        public static readonly DependencyProperty DefaultValueProperty =
            DependencyProperty.Register("DefaultValue", typeof(string), typeof(MultiSelectComboBox), new UIPropertyMetadata(string.Empty));

        /// <summary>
        /// Gets or sets the value path of the items returned when
        /// getting <see cref="SelectedValues"/>
        /// </summary>
        public string SelectBackValuePath
        {
            get { return (string)GetValue(SelectBackValuePathProperty); }
            set
            {
                // Store old value
                var _oldValue = SelectBackValuePath;

                // The template is rebuilt so the check box bindings use the new path.
                SetValue(SelectBackValuePathProperty, value);

                // Call property changed handler
                OnSelectBackValuePathChanged(_oldValue, value);
            }
        }

        /// <summary>
        /// Event Handler for property changed event
        /// </summary>
        /// <param name="oldSelectBackValuePath">Old property value</param>
        /// <param name="newSelectBackValuePath">New property value</param>
        protected virtual void OnSelectBackValuePathChanged(string oldSelectBackValuePath, string newSelectBackValuePath)
        {
            // Rebuild item template
            ItemTemplate = buildMultiSelectComboBoxItemTemplate();
        }

        /// <summary>
        /// Dependency Property
        /// </summary>
        public static readonly DependencyProperty SelectBackValuePathProperty =
            DependencyProperty.Register("SelectBackValuePath", typeof(string), typeof(MultiSelectComboBox), new UIPropertyMetadata(string.Empty));

        /// <summary>
        /// Gets or sets the display path of the items returned when
        /// getting <see cref="SelectedValues"/> and concatenating
        /// </summary>
        public string SelectBackDisplayPath
        {
            get { return (string)GetValue(SelectBackDisplayPathProperty); }
            set
            {
                // Store old value
                var _oldValue = SelectBackDisplayPath;

                SetValue(SelectBackDisplayPathProperty, value);

                // Call property changed handler
                OnSelectBackDisplayPathChanged(_oldValue, value);
            }
        }

        /// <summary>
        /// Event Handler for property changed event
        /// </summary>
        /// <param name="oldSelectBackDisplayPath">Old property value</param>
        /// <param name="newSelectBackDisplayPath">New property value</param>
        protected virtual void OnSelectBackDisplayPathChanged(string oldSelectBackDisplayPath, string newSelectBackDisplayPath)
        {
            // Rebuild item template
            ItemTemplate = buildMultiSelectComboBoxItemTemplate();
        }

        /// <summary>
        /// Dependency Property
        /// </summary>
        public static readonly DependencyProperty SelectBackDisplayPathProperty =
            DependencyProperty.Register("SelectBackDisplayPath", typeof(string), typeof(MultiSelectComboBox), new UIPropertyMetadata(string.Empty));

        /// <summary>
        /// Gets or sets the display path of the items when rendered
        /// in the <see cref="MultiSelectComboBox"/> dropdown
        /// </summary>
        public string DisplayPath
        {
            get { return (string)GetValue(DisplayPathProperty); }
            set
            {
                // Store old value
                var _oldValue = DisplayPath;
                // This calls OnSelectBackDisplayPathChanged, and both handlers rebuild the same
                // template.
                SetValue(DisplayPathProperty, value);

                // Call property changed handler
                OnSelectBackDisplayPathChanged(_oldValue, value);
            }
        }

        /// <summary>
        /// Event Handler for property changed event
        /// </summary>
        /// <param name="oldDisplayPath">Old property value</param>
        /// <param name="newDisplayPath">New property value</param>
        protected virtual void OnDisplayPathChanged(string oldDisplayPath, string newDisplayPath)
        {
            // Rebuild item template
            ItemTemplate = buildMultiSelectComboBoxItemTemplate();
        }

        /// <summary>
        /// Dependency Property
        /// </summary>
        public static readonly DependencyProperty DisplayPathProperty =
            DependencyProperty.Register("DisplayPath", typeof(string), typeof(MultiSelectComboBox), new UIPropertyMetadata(string.Empty));

        /// <summary>
        /// Gets or sets the item tooltip path of the items 
        /// </summary>
        public string ItemToolTipPath
        {
            get { return (string)GetValue(ItemToolTipPathProperty); }
            set
            {
                // Store old value
                var _oldValue = ItemToolTipPath;
                // The template is rebuilt, so the tooltip binding follows the new path.
                SetValue(ItemToolTipPathProperty, value);

                // Call property changed handler
                OnItemToolTipPathChanged(_oldValue, value);
            }
        }

        /// <summary>
        /// Event Handler for property changed event
        /// </summary>
        /// <param name="oldItemToolTipPath">Old property value</param>
        /// <param name="newItemToolTipPath">New property value</param>
        protected virtual void OnItemToolTipPathChanged(string oldItemToolTipPath, string newItemToolTipPath)
        {
            // Rebuild item template
            ItemTemplate = buildMultiSelectComboBoxItemTemplate();
        }

        /// <summary>
        /// Dependency Property
        /// </summary>
        public static readonly DependencyProperty ItemToolTipPathProperty =
            DependencyProperty.Register("ItemToolTipPath", typeof(string), typeof(MultiSelectComboBox), new UIPropertyMetadata(string.Empty));

        /// <summary>
        /// Gets or sets the whether or not to include 'Select All/None' option in <see cref="MultiSelectComboBox"/>
        /// </summary>
        public bool AddSelectAllOption
        {
            get { return (bool)GetValue(AddSelectAllOptionProperty); }
            set { SetValue(AddSelectAllOptionProperty, value); }
        }

        /// <summary>
        /// Dependency Property
        /// </summary>
        public static readonly DependencyProperty AddSelectAllOptionProperty =
            DependencyProperty.Register("AddSelectAllOption", typeof(bool), typeof(MultiSelectComboBox), new PropertyMetadata(false));

        /// <summary>
        /// When true, a new source that contains none of the selected values empties the selection,
        /// and when false the old values are kept.
        /// </summary>
        public bool ClearSelectedValuesOnItemsSourceChangeAndItemsNotFound
        {
            get { return (bool)GetValue(ClearSelectedValuesOnItemsSourceChangeAndItemsNotFoundProperty); }
            set { SetValue(ClearSelectedValuesOnItemsSourceChangeAndItemsNotFoundProperty, value); }
        }

        /// <summary>
        /// Dependency Property
        /// </summary>
        public static readonly DependencyProperty ClearSelectedValuesOnItemsSourceChangeAndItemsNotFoundProperty =
            DependencyProperty.Register("ClearSelectedValuesOnItemsSourceChangeAndItemsNotFound", typeof(bool), typeof(MultiSelectComboBox), new PropertyMetadata(true));

        /// <summary>
        /// This does a depth-first search and returns the first match at any depth, or null when
        /// obj is null or nothing matches.
        /// </summary>
        private childItem FindVisualChild<childItem>(DependencyObject obj)
            where childItem : DependencyObject
        {
            if (obj != null)
                for (var i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
                {
                    var child = VisualTreeHelper.GetChild(obj, i);

                    // The node itself is tested before its subtree, so the shallowest match along
                    // each branch wins.
                    if (child != null && child is childItem)
                        return (childItem)child;
                    var childOfChild = FindVisualChild<childItem>(child);
                    if (childOfChild != null)
                        return childOfChild;
                }

            return null;
        }
    }
}
