/*
 * Each method hands its arguments to the BradeLia.UI.Extensions method of the same name unchanged.
 * Defaults such as a null converter, hidden columns left out and no custom headers are applied
 * here before the call. All are internal except GetDataGridRows.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace EvteRex.Extensions
{
    /// <summary>
    /// The DataGrid helpers under the name EvteRex's callers use; each hands on to BradeLia.UI.Extensions.DataGridExtensions.
    /// </summary>
    static class DataGridExtensions
    {
        /// <summary>
        /// A null converter is passed through as null; how edited values are changed before they
        /// reach the other selected rows is left to the library.
        /// </summary>
        internal static void UpdateSelectedRows_CellEditEnding(this DataGrid dataGrid, DataGridCellEditEndingEventArgs e, Func<object, object> converter = null) => BradeLia.UI.Extensions.DataGridExtensions.UpdateSelectedRows_CellEditEnding(dataGrid, e, converter);

        internal static void UpdateSelectedRows_LeftMousePreviewMouseDown(this DataGrid dataGrid, MouseButtonEventArgs e) => BradeLia.UI.Extensions.DataGridExtensions.UpdateSelectedRows_LeftMousePreviewMouseDown(dataGrid, e);

        /// <summary>
        /// Extends DependencyObject rather than DataGrid, so it can be called on whatever element
        /// raised the key event.
        /// </summary>
        internal static void UpdateSelectedRows_KeyDown(this DependencyObject sender, KeyEventArgs e) => BradeLia.UI.Extensions.DataGridExtensions.UpdateSelectedRows_KeyDown(sender, e);

        internal static Binding GetBinding(this DataGridColumn column) => BradeLia.UI.Extensions.DataGridExtensions.GetBinding(column);

        public static IEnumerable<DataGridRow> GetDataGridRows(this DataGrid grid) => BradeLia.UI.Extensions.DataGridExtensions.GetDataGridRows(grid);

        /// <summary>
        /// Returns the library's FileInfo for the written file; delimiter and headers are passed as
        /// given.
        /// </summary>
        internal static FileInfo ExportToDelimitedTextFile(this DataGrid grid, string filePath, string delimiter, bool excludeInvisibleColumns = true, string customHeaders = null)
            => BradeLia.UI.Extensions.DataGridExtensions.ExportToDelimitedTextFile(grid, filePath, delimiter, excludeInvisibleColumns, customHeaders);
    }
}
