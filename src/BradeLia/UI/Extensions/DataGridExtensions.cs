/*
 * Extension methods that make one edit in a WPF DataGrid apply to every selected row, and that
 * export a grid's headers or contents to text files. The three UpdateSelectedRows_ handlers take
 * PreviewMouseDown, CellEditEnding and KeyDown event data. The mouse handler toggles bool cells or
 * moves the current cell without losing a multi-row selection. The key handler moves the current
 * cell within that selection. The edit-ending handler copies the committed value into each
 * selected item by reflection on the column's binding path. GetBinding is the shared step that
 * turns a column into that path, and columns without a plain Binding are mostly skipped.
 */
using BradeLia.Logging;
using BradeLia.Net.Extensions.Primitives;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;

namespace BradeLia.UI.Extensions
{
    static class DataGridExtensions
    {
        /// <summary>
        /// Sets the named property to value on each selected item by reflection. An item is skipped
        /// when it lacks the property or when the property's type cannot hold value's runtime type;
        /// for example, a string value aimed at an int property leaves that item unchanged.
        /// </summary>
        internal static void UpdateSelectedRows(this DataGrid dataGrid, string propertyName, object value)
        {
            if (dataGrid == null || string.IsNullOrEmpty(propertyName)) { return; }

            try
            {
                for(int i =0; i < dataGrid.SelectedItems.Count; i++)
                {
                    var item = dataGrid.SelectedItems[i];

                    var prop = item?.GetType()?.GetProperty(propertyName);
                    if (prop == null || !prop.PropertyType.IsAssignableFrom(value.GetType()))
                        continue;

                    prop.SetValue(item, value);
                }
                dataGrid.CommitEdit();
            }
            catch (Exception ex)
            { Log.Instance.Error(ex, "Failed to bulk update dataGrid"); }
        }


        /// <summary>
        /// Copies the value from the closing cell editor into the same property of every selected
        /// item. The property is found from the column's binding path on the edited row's item
        /// type. The raw value comes from a TextBox, CheckBox or ComboBox editor; any other editor
        /// leaves it null. Cancelled edits, and columns for which GetBinding returns null, change
        /// nothing.
        /// </summary>
        internal static void UpdateSelectedRows_CellEditEnding(this DataGrid dataGrid, DataGridCellEditEndingEventArgs e, Func<object,object> converter = null)
        {
            if (dataGrid == null || e == null || (e.EditAction == DataGridEditAction.Cancel)) { return; }

            try
            {
                if(e.EditAction == DataGridEditAction.Cancel)
                {
                    e.Cancel = true;
                    return;
                }


                var item = e.Row;
                var binding = e.Column.GetBinding();
                if (binding == null) { return; }
                var bindingString = binding.Path.Path;
                PropertyInfo bindingProp = item.Item.GetType().GetProperty(bindingString);

                if (bindingProp == null) { return; }

                object value = null;
                if (e.EditingElement is TextBox field)
                {
                    value = field.Text;
                }

                if (e.EditingElement is CheckBox checkbox)
                {
                    value = checkbox.IsChecked;
                }

                if (e.EditingElement is ComboBox combo)
                {
                    // With a SelectedValuePath the value is the member that path selects; without
                    // one it is the chosen item itself.
                    value = string.IsNullOrEmpty(combo.SelectedValuePath) ? combo.SelectedItem : combo.SelectedValue;
                }

                //converter for the value
                object newValue;

                // With no converter, the raw value is matched to the property type: strings get
                // ToString, while enums and assignable values pass through unchanged. Anything
                // else becomes null; for example, a TextBox text "42" aimed at an int property
                // ends up null here.
                if (converter == null && binding.Converter == null)
                {
                    if (bindingProp.PropertyType == typeof(String))
                        newValue = value == null ? null : value.ToString();

                    else if (bindingProp.PropertyType.IsEnum)
                        newValue = value;

                    else if (bindingProp.PropertyType.IsAssignableFrom(value.GetType()))
                        newValue = value;

                    else
                        newValue = null;
                } 

                else
                {
                    // A converter passed by the caller takes precedence over the binding's own
                    // converter. The binding's ConvertBack is called with the binding's parameter
                    // and culture, as the binding would when writing to its source.
                    if (converter == null)
                        newValue = binding.Converter.ConvertBack(value, bindingProp.PropertyType, binding.ConverterParameter, binding.ConverterCulture);

                    else
                        newValue = converter(value);
                }


                // A null result with a non-null raw value falls back to parsing the value's text
                // as the property type; this is where the "42" example is handed to
                // StringExtensions.TryParse with typeof(int).
                if (newValue == null && value != null)
                {    StringExtensions.TryParse(value.ToString(), bindingProp.PropertyType, out newValue); }


                // Every selected item gets the same newValue through the edited row type's
                // PropertyInfo. If an item's type does not declare that property, SetValue throws,
                // the remaining items are not updated, and the error is logged.
                for (int i = 0; i < dataGrid.SelectedItems.Count; i++)
                {
                    bindingProp.SetValue(dataGrid.SelectedItems[i], newValue);
                }
            }
            catch (Exception ex)
            { Log.Instance.Error(ex, "Failed to bulk update dataGrid"); }
        }



        /// <summary>
        /// Handles a left click before the grid does. If any Shift, Ctrl or Alt key is held, it
        /// returns at once and leaves those clicks to the grid's own selection logic. Clicks
        /// outside a cell are ignored, and template columns continue even without a binding.
        /// </summary>
        internal static void UpdateSelectedRows_LeftMousePreviewMouseDown(this DataGrid dataGrid, MouseButtonEventArgs e)
        {
            if (dataGrid == null) { return; }

            try
            {

                if (Keyboard.IsKeyDown(Key.LeftShift) ||
                    Keyboard.IsKeyDown(Key.RightShift) ||
                    Keyboard.IsKeyDown(Key.LeftCtrl) ||
                    Keyboard.IsKeyDown(Key.RightCtrl) ||
                    Keyboard.IsKeyDown(Key.LeftAlt) ||
                    Keyboard.IsKeyDown(Key.RightAlt))
                    return;

                // go up the visual tree to see if the source is contained with a cell
                var cell = (e.OriginalSource as DependencyObject).FindParent<DataGridCell>();
                if (cell == null) { return; }

                var col = cell?.Column;
                var typedCol = col as DataGridTemplateColumn;
                var cellInfo = new DataGridCellInfo(cell);

                // get the row of the clicked cell
                var row = (e.OriginalSource as DependencyObject).FindParent<DataGridRow>();


                var binding = col.GetBinding();
                if (binding == null && typedCol == null)
                    return;

                PropertyInfo prop = binding != null ? row.Item.GetType().GetProperty(binding?.Path?.Path) : null;
                if (prop == null && typedCol == null)
                    return;

                var val = prop?.GetValue(row.Item);

                // A bool property is toggled on click. On a selected cell, every selected item
                // gets the negation of the clicked row's value, so mixed rows all end up equal;
                // clicking a true cell sets all of them to false. The event is marked handled so
                // the click does not also reset the selection.
                if (val is bool valBool)
                {
                    if (cell.IsSelected)
                    {
                        for (int i = 0; i < dataGrid.SelectedItems.Count; i++)
                        {
                            prop.SetValue(dataGrid.SelectedItems[i], !(valBool));
                        }
                        dataGrid.CommitEdit();
                        e.Handled = true;
                        return;
                    }
                    else if (!cell.IsSelected)
                    {
                        // An unselected bool cell toggles only its own row, and the event is left
                        // unhandled so the grid still selects that row normally.
                        prop.SetValue(row.Item, !(valBool));
                        return;
                    }
                }

                // For a selected, editable cell the click is taken over so the multi-row selection
                // survives. The first click only makes it the current cell; a further click on the
                // current cell starts editing.
                if (cell.IsSelected && !cell.IsReadOnly)
                {
                    if (cellInfo == dataGrid.CurrentCell)
                        _emulateTypicalCellBehavior();
                    else
                        dataGrid.CurrentCell = cellInfo;

                    e.Handled = true;
                }

                // Recreates what a normal click would do once editing starts, because the handled
                // event does not reach the control under the pointer. A combo box above the
                // clicked element opens its drop-down. A text box is sent a new left-button event
                // through its non-public TextBoxBase.OnMouseDown via reflection, carrying the same
                // routed event.
                void _emulateTypicalCellBehavior()
                {
                    dataGrid.BeginEdit();

                    var combo = e.FindClickedParent<ComboBox>();
                    if (combo != null)
                        combo.IsDropDownOpen = true;

                    var textBox = e.FindClickedParent<TextBox>();
                    if (textBox != null)
                    {
                        var clickEvent = typeof(TextBoxBase).GetMethod("OnMouseDown", BindingFlags.Instance | BindingFlags.NonPublic);
                        var args = new MouseButtonEventArgs(Mouse.PrimaryDevice, Environment.TickCount, MouseButton.Left)
                        {
                            RoutedEvent = e.RoutedEvent
                        };

                        clickEvent.Invoke(textBox, new object[] { args });
                    }
                }
            }
            catch (Exception ex)
            { Log.Instance.Error(ex, "Failed to bulk update dataGrid"); }
        }



        /// <summary>
        /// Returns the Binding behind a text, check-box or combo-box column; combo columns use
        /// SelectedItemBinding first, then SelectedValueBinding. Any other column type, or a
        /// binding that is not a plain Binding, yields null, which the callers treat as a column
        /// with no property to map.
        /// </summary>
        internal static Binding GetBinding(this DataGridColumn column)
        {
            if (column is DataGridTextColumn textColumn)
                return textColumn.Binding as Binding;

            if (column is DataGridCheckBoxColumn checkboxColumn)
                return checkboxColumn.Binding as Binding;

            if (column is DataGridComboBoxColumn comboBoxColumn)
                return comboBoxColumn.SelectedItemBinding as Binding ?? comboBoxColumn.SelectedValueBinding as Binding;

            return null;
        }



        /// <summary>
        /// sender is an element inside a grid row, and the grid and row are found by walking up the
        /// visual tree from it. Neither key branch acts unless more than one item is selected, so
        /// single-row editing keeps the grid's default key handling.
        /// </summary>
        internal static void UpdateSelectedRows_KeyDown(this DependencyObject sender, System.Windows.Input.KeyEventArgs e)
        {
            #region edit cell across multiple selection
            // this sets the primary select cell to the selected row when they hit escape

            if (e.Key == Key.Escape)
            {
                DataGrid dataGrid = (sender != null) ? sender.FindParent<DataGrid>() : null;
                if (dataGrid != null && dataGrid.SelectedItems.Count > 1)
                {
                    dataGrid.CancelEdit();
                    object selectedItem = sender.FindParent<DataGridRow>().Item;
                    // Assigning SelectedItem replaces the whole selection with that one row after
                    // the edit is cancelled.
                    dataGrid.SelectedItem = selectedItem;
                    e.Handled = true;
                }
            }

            #endregion

            if (e.Key == Key.Return || e.Key == Key.Tab)
            {
                try
                {
                    DataGrid dataGrid = (sender != null) ? sender.FindParent<DataGrid>() : null;

                    if (dataGrid != null && dataGrid.SelectedItems.Count > 1)
                    {

                        // Tab moves one display index right and Shift+Tab one index left, clamped
                        // to the range 0 to max without wrapping. With four columns, Tab from
                        // index 3 stays at 3; Return keeps the current column.
                        var maxDisplayIndex = dataGrid.Columns.Max(x => x.DisplayIndex);
                        var currentCellDisplayIndex = dataGrid.CurrentColumn.DisplayIndex;

                        // The wrap range comes from the first and last entries of SelectedItems,
                        // which are in selection order. With rows 3 to 5 selected top-down, Return
                        // from row 5 moves to row 3, and Shift+Return from row 3 moves to row 5.
                        var minRowIndex = dataGrid.Items.IndexOf(dataGrid.SelectedItems[0]);
                        var maxRowIndex = dataGrid.Items.IndexOf(dataGrid.SelectedItems[dataGrid.SelectedItems.Count - 1]);
                        var currentSelectedRowIndex = sender.FindParent<DataGridRow>().GetIndex();

                        // this iterates to the next available column
                        var newCellDisplayIndex = e.Key == Key.Tab ?
                            (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift)) ?
                            Math.Max(currentCellDisplayIndex - 1, 0) :
                            Math.Min(currentCellDisplayIndex + 1, maxDisplayIndex) :
                            currentCellDisplayIndex;



                        // this iterates to the next row, loops back around if at the end of the list
                        var newSelectedRowIndex = e.Key == Key.Return ?
                            (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift)) ?
                            currentSelectedRowIndex - 1 < minRowIndex ? maxRowIndex : currentSelectedRowIndex - 1 :
                            currentSelectedRowIndex + 1 > maxRowIndex ? minRowIndex : currentSelectedRowIndex + 1 :
                            currentSelectedRowIndex;


                        // this updates the current cell and row with new index
                        var cell = new DataGridCellInfo(dataGrid.Items[newSelectedRowIndex], dataGrid.Columns.First(x => x.DisplayIndex == newCellDisplayIndex));

                        // Handling the key suppresses the grid's own Enter and Tab navigation.
                        // Only the current cell moves, so the selection stays intact for the next
                        // bulk edit.
                        e.Handled = true;
                        dataGrid.CurrentCell = cell;
                        dataGrid.CommitEdit();

                    }
                }

                catch (Exception ex)
                    { Log.Instance.Error(ex); }

            }
        }


        /// <summary>
        /// Writes the headers of non-collapsed columns in display order, one per line, creating the
        /// folder first. Headers are formatted by string interpolation, so a null header gives an
        /// empty line. Errors are swallowed, and the FileInfo is rebuilt after writing so its
        /// cached state reflects the written file.
        /// </summary>
        public static FileInfo ExportHeadersToTextFile(this DataGrid dataGridView, string filePath)
        {
            var headers = dataGridView.Columns.Where(x => x.Visibility != Visibility.Collapsed).OrderBy(x => x.DisplayIndex).Select(x => $"{x.Header}").ToArray();
            FileInfo info = new FileInfo(filePath);

            try
            {
                info.Directory.Create();
                System.IO.File.WriteAllLines(filePath, headers);
                info = new FileInfo(filePath);
            }

            catch (Exception)
            { }

            return info;
        }


        /// <summary>
        /// Yields the row container of each item. Rows that virtualization has not created are
        /// realized by updating the layout and scrolling the item into view, so enumeration moves
        /// the grid's scroll position. Items whose row still cannot be produced are skipped. With
        /// no ItemsSource, a single null is yielded before the loop over Items.
        /// </summary>
        public static IEnumerable<DataGridRow> GetDataGridRows(this DataGrid grid)
        {
            if (grid.ItemsSource == null) { yield return null; }

            for (int index = 0; index < grid.Items.Count; index++)
            {
                if (!(grid.ItemContainerGenerator.ContainerFromIndex(index) is DataGridRow row))
                {
                    grid.UpdateLayout();
                    grid.ScrollIntoView(grid.Items[index]);
                    row = grid.ItemContainerGenerator.ContainerFromIndex(index) as DataGridRow;
                }
                if (row != null) { yield return row; }
            }
        }

        /// <summary>
        /// Writes a header line and then one delimited line per item, returning the file, or null
        /// on a failed check or a write error. A DataRowView source is read from the DataRow fields
        /// named by the column bindings. Any other source is read from the text of the realized
        /// cells.
        /// </summary>
        internal static FileInfo ExportToDelimitedTextFile(this DataGrid grid, string filePath, string delimiter, bool excludeInvisibleColumns = true, string customHeaders = null)
        {
            // The checks are lambdas run in list order, and the first failure returns. Later
            // checks that dereference grid therefore run only once grid is known to be non-null.
            // An empty ItemsSource fails the last check because its enumerator has no first item.
            var errorConditions = new List<(Func<bool> Assertion, string Message)>()
            {
             ( () => grid == null,  $"DataGrid is null. Cannot export data from a null grid.")
            ,( () => string.IsNullOrWhiteSpace(filePath), $"FilePath is null or white space. Cannot export to empty path.")
            ,( () => string.IsNullOrEmpty(delimiter), $"Delimeter is null or empty. Cannot export data.")
            ,( () => !(grid?.Columns?.Count > 0), $"No columns to export")
            ,( () => grid.ItemsSource == null || !(grid.ItemsSource.GetEnumerator().MoveNext()), $"No rows to export")
            };

            foreach (var condition in errorConditions)
                if (condition.Assertion())
                { Log.Instance.Error(condition.Message); return null; }


            var lines = new List<string>();

            var cols = grid.Columns.Cast<DataGridColumn>().OrderBy(x => x.DisplayIndex).ToList();
            // This list holds column headers in display order. With excludeInvisibleColumns,
            // Hidden and Collapsed columns are left out, which matches the Visibility != Visible
            // test applied to fields below. A non-null customHeaders replaces the whole header
            // line verbatim.
            var rows = (excludeInvisibleColumns ? (new List<object>(grid.Columns.OrderBy(x => x.DisplayIndex)
            .Where(x => x.Visibility != Visibility.Collapsed && x.Visibility != Visibility.Hidden).Select(x => x.Header))) : new List<object>(cols.Select(x => x.Header)));

            var headerLine = customHeaders != null ? customHeaders : string.Join(delimiter, rows);

            lines.Add(headerLine);

            // columnMap is indexed by DisplayIndex; each slot holds the index of the DataRow field
            // that the column's binding names, or -1 to skip it.
            var columnMap = new int[cols.Count];
            for (int i = 0; i < columnMap.Length; i++)
            {
                columnMap[i] = -1;
            }


            var enumer = grid.ItemsSource.GetEnumerator();
            enumer.MoveNext();

            // The first item decides the route for the whole source.
            if (enumer.Current is System.Data.DataRowView)
            {
                foreach (var r in grid.ItemsSource)
                {
                    DataRow row = (r as DataRowView).Row;

                    int count = 0;
                    int enabledColumnCheck = 0;
                    foreach (var c in grid.Columns)
                    {
                        if (excludeInvisibleColumns && c.Visibility != Visibility.Visible)
                        {
                            columnMap[c.DisplayIndex] = -1;
                            count++;
                            enabledColumnCheck++;
                        }
                        else
                        {
                            // A shown column maps to the DataTable column named by its binding
                            // path; a path that matches no DataTable column maps to -1 and adds no
                            // field.
                            columnMap[c.DisplayIndex] = row.Table.Columns.IndexOf(c.GetBinding()?.Path?.Path);
                            count++;
                        }
                    }

                    // Sized for columns minus skipped columns, so each line has one field per
                    // header; a shown column bound to no field leaves an empty field at the end.
                    string[] cells = new string[cols.Count - enabledColumnCheck];

                    count = 0;
                    // Fields come out in display order because columnMap is indexed by
                    // DisplayIndex. DBNull fields become empty text through ToString.
                    foreach (var i in columnMap)
                    {
                        if (i != -1)
                            cells[count++] = (row.ItemArray[i].ToString());
                    }



                    string cellData = string.Join(delimiter, cells);
                    lines.Add(cellData);
                }

            }

            else
            {
                // This route reads what the grid displays, walking each column in display order
                // whatever its visibility. A cell contributes the TextBlock text, the IsChecked
                // value ("True", "False" or empty), or the ComboBox text. A cell showing any other
                // element adds no field.
                foreach (DataGridRow r in GetDataGridRows(grid))
                {

                    var cellCollector = new List<string>();


                    foreach (var c in cols)
                    {
                        var block = c.GetCellContent(r) as TextBlock;
                        if (block != null) { cellCollector.Add(block.Text); }

                        var check = c.GetCellContent(r) as CheckBox;
                        if (check != null) { cellCollector.Add($"{check.IsChecked}"); }

                        var comb = c.GetCellContent(r) as ComboBox;
                        if (comb != null) { cellCollector.Add(comb.Text); }
                    }

                    var line = string.Join(delimiter, cellCollector);
                    lines.Add(line);
                }

            }

            try
            {
                // Write errors are logged, and the method returns null in that case.
                System.IO.File.WriteAllLines(filePath, lines);
                return new FileInfo(filePath);
            }

            catch (Exception ex)
            { Log.Instance.Error(ex.Message); return null; }

        }

    }
}
