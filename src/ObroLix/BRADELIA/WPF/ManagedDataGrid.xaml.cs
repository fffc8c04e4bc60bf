using ObroLix.BRADELIA.WPF.Controls;
using BradeLia.Common.Attributes;
using BradeLia.Common.Extensions;
using BradeLia.Logging;
using BradeLia.UI.Extensions;
using MelleVik.HELPERS.ViewModels;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ObroLix.BRADELIA.WPF
{
    /// <summary>
    /// Interaction logic for ManagedDataGrid.xaml
    /// </summary>
    public partial class ManagedDataGrid : BIMProWindow
    {
        internal ManagedDataGridDataModel<dynamic> DataModel { get; set; }

        internal ManagedDataGrid(ManagedDataGridDataModel<dynamic> dataModel)
        {
            InitializeComponent();
            // The window and its bindings share one model instance, so binding changes and the
            // visibility lookups below see the same state.
            DataContext = DataModel = dataModel;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            showHideAllColumns();
        }

        #region DataGrid
        private void objects_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            try
            {
                // If the descriptor is not a PropertyDescriptor, it is null and the next line
                // throws. The catch then logs the error and leaves the generated header as it was.
                var descriptor = e.PropertyDescriptor as System.ComponentModel.PropertyDescriptor;
                var headerAttribute = descriptor.Attributes.OfType<DataTableColumnNameAttribute>().FirstOrDefault();
                // The header string chosen here is the key later used by GetIsVisible and by the
                // toggle buttons. Renaming a column through the attribute changes the text those
                // lookups must match.
                var columnHeader = headerAttribute == null ? descriptor.Name : headerAttribute.GetColumnName();
                e.Column.Header = columnHeader;

            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }
        }

        private void objects_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var dataGrid = sender as DataGrid;
            if (!(sender is DataGrid))
            {
                return;
            }
            dataGrid.UpdateSelectedRows_LeftMousePreviewMouseDown(e);
        }

        private void objects_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            var dataGrid = sender as DataGrid;
            if (!(sender is DataGrid))
            {
                return;
            }
            dataGrid.UpdateSelectedRows_CellEditEnding(e);
        }

        private void DataGridCell_KeyDown(object sender, KeyEventArgs e)
        {
            var dataGridCell = sender as DataGridCell;
            if (!(sender is DataGridCell))
            {
                return;
            }
            dataGridCell.UpdateSelectedRows_KeyDown(e);
        }
        #endregion


        private void showHideAllColumns()
        {
            var dataGridColumns = objects.Columns.ToList();

            // A null or empty ColumnNames leaves this list empty, so every column is collapsed.
            // Otherwise only columns whose header GetIsVisible accepts stay untouched. For
            // example, with columns A, B and C and only "A" visible, B and C are collapsed.
            var trueVisibleColumns = DataModel.ColumnNames == null || DataModel.ColumnNames.Count == 0
                ? new System.Collections.Generic.List<DataGridColumn>()
                : dataGridColumns.Where(p => DataModel.GetIsVisible(p.Header.ToString())).ToList();

            // This only collapses columns; it never sets any column back to Visible.
            dataGridColumns
                .Except(trueVisibleColumns)
                .ToList()
                .ForEach(_column => _column.Visibility = Visibility.Collapsed);
        }

        private void tglBtn_HideShowHangersColumn_Click(object sender, RoutedEventArgs e)
        {
            var toggle = sender as System.Windows.Controls.Primitives.ToggleButton;
            // The toggle's label text is the header to look up. The sender must be a ToggleButton
            // with a non-null IsChecked, or the next line throws.
            var header = toggle?.GetChildOfType<TextBlock>()?.Text;
            showHideColumns(toggle.IsChecked.Value, header, objects);
        }

        private void showHideColumns(bool isChecked, string header, DataGrid dataGrid)
        {
            // Matches on the header's string form. Only the first match changes, and no match
            // leaves the grid as it is.
            var column = dataGrid.Columns.FirstOrDefault(x => x.Header.ToString() == header);

            if (column is null)
            {
                return;
            }

            column.Visibility = isChecked
                ? Visibility.Visible
                : Visibility.Collapsed;

        }
    }

    public class MultiSelectListBox : ListBox
    {
        /// <summary>
        /// Items that are already MultiSelectListBoxItem are used as their own container; any other
        /// item gets a new MultiSelectListBoxItem from GetContainerForItemOverride.
        /// </summary>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is MultiSelectListBoxItem;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new MultiSelectListBoxItem();
        }

        protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            base.ClearContainerForItemOverride(element, item as MultiSelectListBoxItem);
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item as MultiSelectListBoxItem);
        }
    }

    public class MultiSelectListBoxItem : ListBoxItem
    {
        /// <summary>
        /// Defaults to false and binds two-way by default, so a checkbox in the item template can
        /// write the checked state back to the source.
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty =
            DependencyProperty.Register(
                "IsChecked",
                typeof(bool),
                typeof(MultiSelectListBoxItem),
                new FrameworkPropertyMetadata(
                    default(bool),
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault
                )
            );

        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }
    }
}
