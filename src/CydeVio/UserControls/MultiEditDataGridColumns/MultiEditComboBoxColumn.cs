/*
 * Defines a DataGrid column that shows each cell as read-only text with a small glyph beside it,
 * and swaps in a ComboBox when the cell is edited. The cell template is rebuilt when
 * ColumnBinding, ItemsSource, DisplayMemberPath or SelectedValuePath changes, and also when the
 * source collection or a subscribed item raises a change. Each rebuild gives the display converter
 * a fresh snapshot of the items. When DisplayMemberPath is set,
 * SelectedValuePathToDisplayValueConverter maps the bound value back to an item to get the cell
 * text. The editing ComboBox records the bound value when its list opens and, on close, passes a
 * changed selection to the owner grid through UpdateSelectedRows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace CydeVio.UserControls.MultiEditDataGridColumns
{
    public class MultiEditComboBoxColumn : DataGridTemplateColumn, IDataGridColumnBindable, IDataGridColumnRefreshable
    {
        private BindingBase columnBinding;

        /// <summary>
        /// Setting this rebuilds the cell template and recomputes SortMemberPath; a template is
        /// produced only when the value is a Binding, because buildCellTypeTemplate reads its Path.
        /// </summary>
        public virtual BindingBase ColumnBinding
        {
            get => columnBinding;
            set
            {                
                var existingValue = columnBinding;
                columnBinding = value;
                OnSelectedValueBindingChanged(existingValue, columnBinding);
            }
        }

        /// <summary>
        /// Called by the ColumnBinding setter after the new value is stored, so both steps read the
        /// new binding; the old value is not used.
        /// </summary>
        public virtual void OnSelectedValueBindingChanged(BindingBase oldValue, BindingBase newValue)
        {
            this.CellTemplate = buildCellTypeTemplate();
            this.setSortMemeberPath();
        }

        public static readonly DependencyProperty ItemsSourceProperty =
              DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(MultiEditComboBoxColumn),
                  new PropertyMetadata(new PropertyChangedCallback(OnItemsSourcePropertyChanged)));
        public static readonly DependencyProperty DisplayMemberPathProperty =
            DependencyProperty.Register("DisplayMemberPath", typeof(string), typeof(MultiEditComboBoxColumn), new PropertyMetadata(new PropertyChangedCallback(OnDisplayMemberPathPropertyChanged)));
        public static readonly DependencyProperty SelectedValuePathProperty =
           DependencyProperty.Register("SelectedValuePath", typeof(string), typeof(MultiEditComboBoxColumn), new PropertyMetadata(new PropertyChangedCallback(OnSelectedValuePathPropertyChanged)));
        
        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }
        /// <summary>
        /// Hooks change notifications so the cell template is rebuilt when the collection or its
        /// items change, then rebuilds once straight away.
        /// </summary>
        private static void OnItemsSourcePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is not MultiEditComboBoxColumn mecbc)
                return;

            if (e.NewValue is INotifyCollectionChanged notifyCollectionChanged)
            {
                notifyCollectionChanged.CollectionChanged += (sender, e) =>
                    CollectionChangedCollection_CollectionChanged(sender, e, mecbc);
            }

            if (mecbc.ItemsSource != null)
            {
                // Items are visited in order and the loop stops at the first one that does not
                // implement INotifyPropertyChanged, so later items are not subscribed even if they
                // do implement it.
                foreach (var item in mecbc.ItemsSource)
                {
                    if (item is not INotifyPropertyChanged inpc)
                        break;
                    inpc.PropertyChanged += (sender, e) =>
                    ItemPropertyChanged(sender, e, mecbc);
                }
            }
            mecbc.CellTemplate = mecbc.buildCellTypeTemplate();
        }
        /// <summary>
        /// Added items get a property-change handler, then the template is rebuilt so the
        /// converter, which copies ItemsSource when it is constructed, sees the current items.
        /// </summary>
        private static void CollectionChangedCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e, MultiEditComboBoxColumn mecbc)
        {
            if (e.NewItems != null)
            {
                foreach (INotifyPropertyChanged item in e.NewItems.OfType<INotifyPropertyChanged>())
                {
                    item.PropertyChanged += (sender, e) =>
                        ItemPropertyChanged(sender, e, mecbc);
                }
            }
            if (e.OldItems != null)
            {
                foreach (INotifyPropertyChanged item in e.OldItems.OfType<INotifyPropertyChanged>())
                {
                    item.PropertyChanged -= (sender, e) =>
                        ItemPropertyChanged(sender, e, mecbc);
                }
            }
            mecbc.CellTemplate = mecbc.buildCellTypeTemplate();
        }
        /// <summary>
        /// Any property change on a subscribed item rebuilds the whole template, whichever property
        /// changed.
        /// </summary>
        private static void ItemPropertyChanged(object sender, PropertyChangedEventArgs e, MultiEditComboBoxColumn mecbc)
        {
            mecbc.CellTemplate = mecbc.buildCellTypeTemplate();
        }
        public string DisplayMemberPath
        {
            get => (string)GetValue(DisplayMemberPathProperty);
            set => SetValue(DisplayMemberPathProperty, value);
        }
        private static void OnDisplayMemberPathPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is not MultiEditComboBoxColumn mecbc)
                return;

            mecbc.CellTemplate = mecbc.buildCellTypeTemplate();
            mecbc.setSortMemeberPath();
        }
        public string SelectedValuePath
        {
            get => (string)GetValue(SelectedValuePathProperty);
            set => SetValue(SelectedValuePathProperty, value);
        }
        private static void OnSelectedValuePathPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is not MultiEditComboBoxColumn mecbc)
                return;
            mecbc.CellTemplate = mecbc.buildCellTypeTemplate();
        }



        public MultiEditComboBoxColumn() : base()
        {

        }
        /// <summary>
        /// Returns null when ColumnBinding is not a Binding, for example when it is null or a
        /// MultiBinding. Otherwise builds a Grid with the value TextBlock in column 0 and a small
        /// glyph TextBlock in column 1.
        /// </summary>
        private DataTemplate buildCellTypeTemplate()
        {
            if (ColumnBinding is not Binding binding)
                return null;

            var stackPanelFactory = new FrameworkElementFactory(typeof(Grid));

            // ColumnDefinitions can't be declared through FrameworkElementFactory, so they are
            // added in the Loaded handler; until then both children share the single default
            // column.
            stackPanelFactory.AddHandler(FrameworkElement.LoadedEvent, new RoutedEventHandler(addTemplateGridColumns));

            var textBlockFactory = new FrameworkElementFactory(typeof(TextBlock));
            // Uses the converter only when there is both a display path and a list to look values
            // up in; otherwise the cell shows the bound value as is. The display binding copies
            // only the path from ColumnBinding, not its mode, converter or source.
            if (!string.IsNullOrEmpty(this.DisplayMemberPath) && ItemsSource != null)
            {
                var displayBinding = new Binding(binding.Path.Path) { Converter = new SelectedValuePathToDisplayValueConverter(this) };
                textBlockFactory.SetBinding(TextBlock.TextProperty, displayBinding);
            }
            else
            {
                textBlockFactory.SetBinding(TextBlock.TextProperty, binding);
            }
            textBlockFactory.SetValue(TextBlock.PaddingProperty, new Thickness(5, 2, 5, 2));
            textBlockFactory.SetValue(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis);

            var arrowPathFactory = new FrameworkElementFactory(typeof(TextBlock));
            arrowPathFactory.SetValue(TextBlock.FontFamilyProperty, new System.Windows.Media.FontFamily("Segoe MDL2 Assets"));
            arrowPathFactory.SetValue(TextBlock.TextProperty, "\uE70D");
            arrowPathFactory.SetValue(TextBlock.FontSizeProperty, 8.0);
            arrowPathFactory.SetValue(FrameworkElement.MarginProperty, new Thickness(4));
            arrowPathFactory.SetValue(FrameworkElement.VerticalAlignmentProperty, System.Windows.VerticalAlignment.Center);
            arrowPathFactory.SetValue(Grid.ColumnProperty, 1);

            stackPanelFactory.AppendChild(textBlockFactory);
            stackPanelFactory.AppendChild(arrowPathFactory);

            var template = new DataTemplate();
            template.VisualTree = stackPanelFactory;
            return template;
        }

        /// <summary>
        /// Loaded can fire more than once for the same Grid, so the count check stops the two
        /// definitions (star width for the text, auto width for the glyph) from being added again.
        /// </summary>
        private static void addTemplateGridColumns(object sender, RoutedEventArgs e)
        {
            if (sender is Grid grid && grid.ColumnDefinitions.Count == 0)
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition());
                grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
            }
        }

        /// <summary>
        /// Uses the column the cell belongs to, and returns null when that column is not a
        /// MultiEditComboBoxColumn.
        /// </summary>
        protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
        {
            if (cell.Column is not MultiEditComboBoxColumn column)
                return null;
            return column.buildEditingCombobox(dataItem);
        }

        /// <summary>
        /// Builds a ComboBox over the column's ItemsSource that opens straight away. The display
        /// and value paths are copied only when they are not blank, and SelectedValue is bound
        /// through ColumnBinding.
        /// </summary>
        private ComboBox buildEditingCombobox(object dataItem)
        {
            var combobox = new ComboBox() { ItemsSource = this.ItemsSource, IsDropDownOpen = true };
            if (!string.IsNullOrWhiteSpace(DisplayMemberPath))
            {
                combobox.DisplayMemberPath = this.DisplayMemberPath;
            }
            if (!string.IsNullOrWhiteSpace(SelectedValuePath))
            {
                combobox.SelectedValuePath = this.SelectedValuePath;
            }
            if(ColumnBinding != null)
            {
                combobox.SetBinding(ComboBox.SelectedValueProperty, ColumnBinding);
            }

            if (ColumnBinding != null)
            {
                // If the binding is TwoWay and the resolved property has no public set accessor,
                // the ComboBox is returned before the drop-down handlers are attached, so closing
                // it never calls UpdateSelectedRows. If the property can't be resolved, the
                // handlers are still attached.
                var columnBindingProperty = this.GetColumnBindingProperty(dataItem);
                if (columnBindingProperty != null)
                {
                    if ((ColumnBinding as Binding).Mode == BindingMode.TwoWay
                        && columnBindingProperty?.GetSetMethod() == null)
                        return combobox;
                    combobox.SetBinding(ComboBox.SelectedValueProperty, ColumnBinding);
                }
            }

            combobox.DropDownOpened += (object sender, System.EventArgs e) => Cb_DropDownOpened(sender, e, dataItem);
            combobox.DropDownClosed += (object sender, System.EventArgs e) => Cb_DropDownClosed(sender, e, dataItem);

            return combobox;
        }
        /// <summary>
        /// Holds the bound value captured when a drop-down opens. It is a single field on the
        /// column and is read again when that drop-down closes.
        /// </summary>
        private object previousValue { get;set; }
        /// <summary>
        /// Resets to null first, so a row whose bound property can't be resolved is compared
        /// against null on close.
        /// </summary>
        private void Cb_DropDownOpened(object sender, System.EventArgs e, object dataItem)
        {
            previousValue = null;
            if (this.GetColumnBindingProperty(dataItem) is null)
                return;
            previousValue = this.GetColumnBindingPropertyValue(dataItem);
        }

        /// <summary>
        /// Takes SelectedValue and falls back to SelectedItem when that is null. Examples: previous
        /// 2 and new 3 updates the rows; previous 2 and new 2 does nothing; previous 2 and new null
        /// updates the rows with null; both null does nothing.
        /// </summary>
        private void Cb_DropDownClosed(object sender, System.EventArgs e, object dataItem)
        {
            var cb = sender as ComboBox;
            var newValue = cb.SelectedValue ?? cb.SelectedItem;
            if (previousValue is null && newValue is null)
                return;
            else if(newValue is null || !newValue.Equals(previousValue))
                this.DataGridOwner.UpdateSelectedRows(this.ColumnBinding, newValue);
        }

        /// <summary>
        /// Called only on ColumnBinding and DisplayMemberPath changes, and leaves SortMemberPath
        /// unchanged when the binding has no path. With SelectedValuePath set, SortMemberPath is
        /// cleared. Without DisplayMemberPath it is the binding path. Otherwise the display member
        /// is appended, so path Owner with DisplayMemberPath Name gives Owner.Name.
        /// </summary>
        private void setSortMemeberPath()
        {
            var columnMemberPath = (ColumnBinding as Binding)?.Path?.Path;
            if (string.IsNullOrEmpty(columnMemberPath))
                return;
            if (!string.IsNullOrEmpty(SelectedValuePath))
                this.SortMemberPath = null;
            else if (string.IsNullOrEmpty(DisplayMemberPath))
                this.SortMemberPath = columnMemberPath;
            else
                this.SortMemberPath = $"{columnMemberPath}.{DisplayMemberPath}";
        }
        /// <summary>
        /// Rebuilding the template also gives a new converter a fresh copy of ItemsSource.
        /// </summary>
        public void RefreshColumn()
        {
            this.CellTemplate = this.buildCellTypeTemplate();
        }
    }

    /// <summary>
    /// Maps a bound value to the text to show. When SelectedValuePath is set and the item list is
    /// not empty, it finds the first item whose value at SelectedValuePath equals the bound value
    /// and reads DisplayMemberPath from that item. Otherwise it reads DisplayMemberPath from the
    /// bound value itself. Example: item {Id=2, Name=Beta} with SelectedValuePath Id,
    /// DisplayMemberPath Name and bound value 2 gives Beta.
    /// </summary>
    internal class SelectedValuePathToDisplayValueConverter : IValueConverter
    {
        private List<object> ItemsSource { get; }
        private MultiEditComboBoxColumn Column { get; }
        bool invalidCoversionCriteria { get; }
        /// <summary>
        /// Copies the items into a list and checks DisplayMemberPath once, so later changes to
        /// either are seen only through a new converter created by a template rebuild.
        /// </summary>
        internal SelectedValuePathToDisplayValueConverter(MultiEditComboBoxColumn column)
        {
            Column = column;
            ItemsSource = Column.ItemsSource?.Cast<object>().ToList();
            invalidCoversionCriteria = string.IsNullOrEmpty(column.DisplayMemberPath);
        }
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Null input gives null output, and so does any input to a converter created while
            // DisplayMemberPath was empty.
            if (invalidCoversionCriteria)
                return null;
            object selectedValue;
            if (value != null)
                selectedValue = value;
            else return null;
            object selectedObject;
            // Comparing the nullable Any result with true treats a null ItemsSource the same as an
            // empty one.
            if (!string.IsNullOrEmpty(Column.SelectedValuePath) && (ItemsSource?.Any()).Equals(true))
                selectedObject = ItemsSource.FirstOrDefault(x => equalsSelectedValue(x, selectedValue));
            else
                selectedObject = selectedValue;

            var selectedItem = Column.GetPropertyValueFromPath(selectedObject, Column.DisplayMemberPath);
            return selectedItem?.ToString();
        }
        /// <summary>
        /// Two nulls count as equal; otherwise Equals is called on the item's value, so a boxed int
        /// 2 matches int 2 but not long 2.
        /// </summary>
        private bool equalsSelectedValue(object baseObject, object selectedValue)
        {
            var objectAtPath = Column.GetPropertyValueFromPath(baseObject, Column.SelectedValuePath);
            if (objectAtPath is null && selectedValue is null)
                return true;
            return objectAtPath != null && objectAtPath.Equals(selectedValue);
        }
        /// <summary>
        /// Converting back is not supported because the display binding is only ever read.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
