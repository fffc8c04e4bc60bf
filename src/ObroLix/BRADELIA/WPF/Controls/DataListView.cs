using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using CydeVio;
namespace ObroLix.BRADELIA.WPF.Controls
{
    class DataListView : ListView
    {
        //These are the controls native to the WPF library.  
        //need to extend ListView to give us the AutoGenerateColumns.
        //default behaviour of the ListView does not support auto column generation.
        //you have to manually add static columns.
        //https://www.c-sharpcorner.com/UploadFile/8911c4/how-to-generate-columns-at-runtime-in-wpf/
        public bool AutoGenerateColumns
        {
            get { return (bool)base.GetValue(AutoGenerateColumnsProperty); } 
            set { base.SetValue(AutoGenerateColumnsProperty, value); }
        }

        //when set, an edit in one row is copied to every selected row.
        public bool UpdateAllSelected
        {
            get { return (bool)base.GetValue(UpdateAllSelectedProperty); }
            set { base.SetValue(UpdateAllSelectedProperty, value); }
        }

        public DataTableFilter DataTableFilter { get; set; }
        public GridViewColumnHeader CurrentSortedColumn { get; set; }
        /// <summary>
        /// Every column in the grid must be a DataListViewColumn, or enumerating this throws an
        /// InvalidCastException.
        /// </summary>
        public IEnumerable<DataListViewColumn> Columns => GridView?.Columns
            .Cast<DataListViewColumn>();

        public GridView GridView => View as GridView;
        public List<ColumnMapItem> ColumnMap { get; set; } = new List<ColumnMapItem>();
        public Dictionary<string, IComboBoxColumnInfo> ComboBoxColumnInfos { get; set; } = new Dictionary<string, IComboBoxColumnInfo>();
        public List<DataListViewColumn> DataListViewColumns { get; set; } = new List<DataListViewColumn>();

        #region DependencyProperties
        public static readonly DependencyProperty AutoGenerateColumnsProperty =
            DependencyProperty.Register("AutoGenerateColumns", typeof(bool), 
                typeof(DataListView), new PropertyMetadata(true));

        /// <summary>
        /// Copying to all selected rows is on by default.
        /// </summary>
        public static readonly DependencyProperty UpdateAllSelectedProperty =
            DependencyProperty.Register("UpdateAllSelected", typeof(bool), 
                typeof(DataListView), new PropertyMetadata(true));
        #endregion

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            //This fixes the darkblue color of 'selected' items. 
            //based on this link:
            //https://stackoverflow.com/questions/2279510/override-selected-item-style-in-listview

            //default style is 'Style TargetType="ListViewItem"', which auto assigns to classes inside of the listview.
            var ContainerStyle = new Style { TargetType = typeof(ListViewItem) };
            ContainerStyle.Setters.Add(new Setter(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Center));
            ContainerStyle.Setters.Add(new Setter(VerticalAlignmentProperty, VerticalAlignment.Top));

            ContainerStyle.Setters.Add(new Setter(MarginProperty, new Thickness(0, 0, 0, 0)));
            // Row selection is kept in step with each item's "Row.Selected" in both directions, so
            // the data, not the view, decides which rows are selected.
            var isSelectedBinding = new Binding("Row.Selected") { Mode = BindingMode.TwoWay };
            ContainerStyle.Setters.Add(new Setter(ListBoxItem.IsSelectedProperty, isSelectedBinding));
            ItemContainerStyle = ContainerStyle;

            DataTableFilter = new DataTableFilter(this);
        }

        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            // Columns are only rebuilt when AutoGenerateColumns is on. Otherwise the existing view
            // and columns stay as they are.
            if (AutoGenerateColumns)
                BuildOutListViewGridView(newValue);
        }

        public virtual void BuildOutListViewGridView(IEnumerable newValue)
        {
            //if the data changes, need to re-render the listview columns.
            //this only applys to the checkbox, combobox and textboxes.

            //if already a gridview, use that, otherwise make a new gridview
            //gridview is the underlying control that supports the GridViewColumn control.
            var gridView = View as GridView ?? new GridView();
            // Both collections are cleared before rebuilding, so a new ItemsSource never adds
            // duplicate columns.
            gridView.Columns.Clear();
            DataListViewColumns.Clear();

            // Anything other than a DataView with a table leaves the grid with no columns.
            if (newValue is DataView dataView && dataView.Table != null)
            {
                var table = dataView.Table;

                // With a map, columns appear in map order. Map entries with no matching table
                // column are skipped, and table columns missing from the map are not shown.
                if (ColumnMap?.Any() == true)
                {
                    //if there is a columnMap (customer supplied header, itemsources, combobox) use that to auto assign the columns, based on the table.
                    foreach (var mapItem in ColumnMap)
                    {
                        var col = table.Columns.Cast<DataColumn>().FirstOrDefault(x => x.ColumnName == mapItem.ColumnName);
                        if (col != null)
                            buildListViewColumn(gridView, table, col, mapItem);
                    }
                }
                else
                {
                    //when there is no columnMap (no extra header info) use the default columns.
                    foreach (DataColumn col in table.Columns)
                        buildListViewColumn(gridView, table, col);
                }
            }

            // The view is assigned after all columns are added, whether the grid was reused or
            // newly made.
            View = gridView;
        }

        private void buildListViewColumn(GridView gridView, DataTable table, DataColumn col, ColumnMapItem mapItem = null)
        {

            var colName = col.ColumnName;
            // The header comes from the map first, then the column caption. DataColumn.Caption
            // falls back to ColumnName when unset, so colName is rarely reached.
            var displayName = mapItem?.ColumnHeader ?? col.Caption ?? colName;

            DataListViewColumn listViewColumn = null;
            // Only an explicit IsEditable of false gives a read-only column. A missing map item or
            // true goes through control detection.
            if (mapItem?.IsEditable == false)
            {
                listViewColumn = new DataListViewColumn(mapItem, this);
            }
            else
            {
                // Pick a control based on data. A column with no value to go by (no rows, or only
                // nulls) is boolean only when its type is.
                var isBoolColumn = col.DataType == typeof(bool) || table.AsEnumerable().Any(x => x[colName] != DBNull.Value) && table.AsEnumerable().All(x => x[colName] == DBNull.Value || x[colName]?.ToString() == "True" || x[colName]?.ToString() == "False");
                var isComboBoxColumn = ComboBoxColumnInfos.ContainsKey(colName);
                // A boolean column always gets a checkbox, even when ComboBoxColumnInfos has an
                // entry for the same name. The combo box is picked only for non-boolean columns,
                // and the text box is the fallback.
                listViewColumn = isBoolColumn ? BuildCheckBoxColumn(colName, displayName) : isComboBoxColumn ? BuildComboBoxColumn(colName, displayName, ComboBoxColumnInfos[colName]) : BuildTextColumn(colName, displayName);
            }

            gridView.Columns.Add(listViewColumn);
            DataListViewColumns.Add(listViewColumn);
        }

        #region CheckBoxColumn
        //since checkbox column doesnt support the combobox binding, now using checkbox column build method.
        public virtual DataListViewColumn BuildCheckBoxColumn(string colName, string displayName)
        {
            var listViewColumn = new DataListViewColumn(colName, this, displayName);

            var checkboxFactory = new FrameworkElementFactory(typeof(CheckBox));
            checkboxFactory.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Center);
            checkboxFactory.SetValue(MarginProperty, new Thickness(0, 3, 0, 3));
            checkboxFactory.SetValue(BackgroundProperty, Brushes.Transparent);
            // Cells take mouse input only while their row is selected. The first click on a row
            // selects it and the next one edits, so the edited row is always among SelectedItems
            // when the copy-to-selected handlers run.
            checkboxFactory.SetBinding(IsHitTestVisibleProperty, buildIsRowSelectedBinding());
            // PropertyChanged pushes each toggle straight into the row, instead of waiting for the
            // cell to lose focus.
            checkboxFactory.SetBinding(CheckBox.IsCheckedProperty, new Binding(colName) { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            checkboxFactory.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler((sender, e) => { if ((sender as CheckBox)?.IsChecked == true) checkbox_Checked(sender, e, colName); }));
            checkboxFactory.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler((sender, e) => { if ((sender as CheckBox)?.IsChecked == false) checkbox_UnChecked(sender, e, colName); }));
            var borderFactory = buildBorderFactory();
            borderFactory.AppendChild(checkboxFactory);
            listViewColumn.CellTemplate = new DataTemplate { VisualTree = borderFactory };

            return listViewColumn;
        }

        //flag check all entries. the entry that was checked and any that are selected.
        private void checkbox_Checked(object sender, RoutedEventArgs e, string column)
        {
            if (UpdateAllSelected)
            {
                // The row that was clicked is among the selected rows, so it is written here as
                // well as through its own binding. Writing true to rows that are already true
                // causes no further work.
                var selectedRows = this?.SelectedItems?.Cast<DataRowView>().Select(x => x.Row).ToList();
                if (selectedRows?.Any() == true)
                    foreach (var row in selectedRows)
                        row.SetField(column, true);
            }
        }

        //flag uncheck all entries. the entry that was unchecked and any that are selected.
        private void checkbox_UnChecked(object sender, RoutedEventArgs e, string column)
        {
            if (UpdateAllSelected)
            {
                var selectedRows = this?.SelectedItems?.Cast<DataRowView>().Select(x => x.Row).ToList();
                if (selectedRows?.Any() == true)
                    foreach (var row in selectedRows)
                        row.SetField(column, false);
            }
        }
        #endregion

        #region ComboBoxColumn
        public virtual DataListViewColumn BuildComboBoxColumn(string colName, string displayName, IComboBoxColumnInfo comboBoxInfo)
        {
            var listViewColumn = new DataListViewColumn(colName, this, displayName);
            var comboBoxFactory = new FrameworkElementFactory(typeof(ComboBox));
            comboBoxFactory.SetValue(Control.BorderThicknessProperty, new Thickness(1));
            comboBoxFactory.SetValue(Control.PaddingProperty, new Thickness(8, 3, 8, 3));

            // See http://msdn.microsoft.com/en-us/library/system.windows.controls.itemscontrol.istextsearchenabled.aspx
            // Used so that a keypress on a combo box will move the selected value to selections starting with the typed letter
            comboBoxFactory.SetValue(ItemsControl.IsTextSearchEnabledProperty, true);
            // Case-insensitive search lets a lowercase keypress find items starting with an
            // uppercase letter.
            comboBoxFactory.SetValue(ItemsControl.IsTextSearchCaseSensitiveProperty, false);

            // The path, display member and items all come from the per-column info, so every cell
            // in the column shares one items source.
            comboBoxFactory.SetValue(Selector.SelectedValuePathProperty, comboBoxInfo.SelectedValuePath);
            comboBoxFactory.SetValue(ItemsControl.DisplayMemberPathProperty, comboBoxInfo.DisplayMemberPath);
            comboBoxFactory.SetValue(ItemsControl.ItemsSourceProperty, comboBoxInfo.ItemsSource);
            comboBoxFactory.SetBinding(IsHitTestVisibleProperty, buildIsRowSelectedBinding());
            // SelectedValue writes back to the row column through the two-way binding. The
            // SelectionChanged handler then copies it to the other selected rows.
            comboBoxFactory.SetBinding(Selector.SelectedValueProperty, new Binding(colName) { Mode = BindingMode.TwoWay });
            //Loaded event makes the dropdown background transparent
            comboBoxFactory.AddHandler(Selector.LoadedEvent, new RoutedEventHandler(comboBox_Loaded));
            comboBoxFactory.AddHandler(Selector.SelectionChangedEvent, new SelectionChangedEventHandler((sender, e) => comboBox_SelectionChanged(sender, e, colName)));

            var borderFactory = buildBorderFactory();
            borderFactory.AppendChild(comboBoxFactory);
            listViewColumn.CellTemplate = new DataTemplate { VisualTree = borderFactory };

            return listViewColumn;
        }

        //forces the combo box background to transparent
        private void comboBox_Loaded(object sender, RoutedEventArgs e)
        {
            var comboBox = sender as ComboBox;
            // "toggleButton" and "templateRoot" are part names in the default ComboBox template.
            // If a different template lacks them, the background is left unchanged.
            var tButton = comboBox.Template.FindName("toggleButton", comboBox) as ToggleButton;
            if (tButton != null)
            {
                var templateRoot = tButton.Template.FindName("templateRoot", tButton) as Border;
                if (templateRoot != null)
                {
                    templateRoot.Background = Brushes.Transparent;
                }
            }
        }

        //for all combobox in each row, update that column for each cell in each row, if 'update all' is set.
        private void comboBox_SelectionChanged(object sender, SelectionChangedEventArgs e, string column)
        {
            var comboBox = sender as ComboBox;
            if (UpdateAllSelected && (comboBox.IsDropDownOpen || comboBox.IsKeyboardFocusWithin))
            {
                var selectedRows = this?.SelectedItems?.Cast<DataRowView>().Select(x => x.Row).ToList();
                if (selectedRows?.Any() == true)
                    foreach (var row in selectedRows)
                        row.SetField(column, comboBox.SelectedValue);
            }
        }
        #endregion

        #region textBoxColumn
        //used to allow one click editing.
        public virtual DataListViewColumn BuildTextColumn(string colName, string displayName)
        {
            var listViewColumn = new DataListViewColumn(colName, this, displayName);

            var textBoxFactory = new FrameworkElementFactory(typeof(TextBox));
            textBoxFactory.SetValue(TextBox.TextAlignmentProperty, TextAlignment.Center);
            textBoxFactory.SetValue(Control.BorderThicknessProperty, new Thickness(0));
            textBoxFactory.SetValue(Control.PaddingProperty, new Thickness(8, 3, 8, 3));
            textBoxFactory.SetValue(Control.BackgroundProperty, Brushes.Transparent);
            textBoxFactory.SetBinding(IsHitTestVisibleProperty, buildIsRowSelectedBinding());
            textBoxFactory.SetBinding(TextBox.TextProperty, new Binding(colName) { Mode= BindingMode.TwoWay });

            // These update the gotFocusText... the pointer to the current text value.  This also serves to reset the pointer.
            textBoxFactory.AddHandler(GotFocusEvent, new RoutedEventHandler((sender, e) => textBox_GotFocus(sender, e)));

            //when editing is complete, save it to the data entry.
            textBoxFactory.AddHandler(LostFocusEvent, new RoutedEventHandler((sender, e) => textBox_LostFocus(sender, e, colName)));

            //when enter is pressed, save it to the data entry; escape restores the previous text.
            textBoxFactory.AddHandler(KeyUpEvent, new KeyEventHandler((sender, e) => textBox_KeyUp(sender, e, colName)));


            var borderFactory = buildBorderFactory();
            borderFactory.AppendChild(textBoxFactory);
            listViewColumn.CellTemplate = new DataTemplate { VisualTree = borderFactory };

            return listViewColumn;
        }

        //capture the entry data before the text editor makes funky changes, ie when text is multiline.
        private string gotFocusText { get; set; }
        private void textBox_GotFocus(object sender, RoutedEventArgs e)
        {
            var textBox = sender as TextBox;
            gotFocusText = textBox.Text;
            // The caret is moved to the end with nothing selected, so typing appends instead of
            // replacing the cell text.
            textBox.SelectionStart = textBox.Text.Length;
            textBox.SelectionLength = 0;
        }

        private void textBox_LostFocus(object sender, RoutedEventArgs e, string column)
        {
            //has text changed
            var textBox = sender as TextBox;
            // The text is compared with the value captured on focus, so leaving an unchanged cell
            // writes nothing to the other selected rows.
            if (textBox.Text != gotFocusText)
            {
                // When UpdateAllSelected is off, only the two-way binding saves the edit, and only
                // for the focused row.
                if (UpdateAllSelected)
                {
                    //set the entries of each selected row to current text value.
                    var selectedRows = this?.SelectedItems?.Cast<DataRowView>().Select(x => x.Row).ToList();
                    if (selectedRows?.Any() == true)
                        foreach (var row in selectedRows)
                        {
                            row.SetField(column, textBox.Text);

                            //store the text again.  for next time editing the text box.
                            gotFocusText = textBox.Text;
                        }
                }
            }
        }

        private void textBox_KeyUp(object sender, KeyEventArgs e, string column)
        {
            var textBox = sender as TextBox;
            if (e.Key == Key.Enter || e.Key == Key.Enter)
            {
                if (textBox.Text != gotFocusText)
                {
                    if (UpdateAllSelected)
                    {
                        //set the entries of each selected row to current text value.
                        var selectedRows = this?.SelectedItems?.Cast<DataRowView>().Select(x => x.Row).ToList();
                        if (selectedRows?.Any() == true)
                            foreach (var row in selectedRows)
                            {
                                row.SetField(column, textBox.Text);

                                //store the text again.  for next time editing the text box.
                                gotFocusText = textBox.Text;
                            }
                    }
                }
            }
            else if (e.Key == Key.Escape)
            {
                // Escape puts back the text from when the cell got focus. TextBox.Text pushes to
                // the source on lost focus by default, so the restored value is what the row
                // keeps.
                textBox.Text = gotFocusText;
                textBox.SelectionStart = textBox.Text.Length;
                textBox.SelectionLength = 0;
            }
        }
        #endregion

        #region misc
        private Binding buildIsRowSelectedBinding()
        {
            return new Binding("IsSelected")
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor)
                { AncestorType = typeof(ListViewItem) },
            };
        }

        private FrameworkElementFactory buildBorderFactory()
        {
            var borderFactory = new FrameworkElementFactory(typeof(Border));

            //handling the column spacing issue.  setting to negative so the rows combine.
            borderFactory.SetValue(MarginProperty, new Thickness(-6, 0, -6, 0));
            borderFactory.SetValue(Border.BorderBrushProperty, Brushes.Black);
            return borderFactory;
        }
        #endregion
    }

    internal class IsSelectedToBorderThicknessValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A selected item gets a one-unit top and bottom border. Null or false gives no
            // border.
            if (value as bool? == true)
                return new Thickness(0, 1, 0, 1);
            return new Thickness(0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
