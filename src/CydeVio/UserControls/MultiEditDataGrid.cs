using System.Windows.Controls;
using System.Windows.Input;
using BradeLia.UI.Extensions;

namespace CydeVio.UserControls
{
    /// <summary>
    /// A DataGrid whose edits apply to every selected row: a click on a selected bool cell sets it
    /// on all selected rows, a committed edit is written to all of them, and Tab, Enter and Escape
    /// move within the selection (BradeLia.UI.Extensions.DataGridExtensions does the work).
    /// </summary>
    public class MultiEditDataGrid : DataGrid
    {
        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            this.UpdateSelectedRows_LeftMousePreviewMouseDown(e);
            if (!e.Handled)
                base.OnPreviewMouseLeftButtonDown(e);
        }

        protected override void OnCellEditEnding(DataGridCellEditEndingEventArgs e)
        {
            this.UpdateSelectedRows_CellEditEnding(e);
            base.OnCellEditEnding(e);
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            (e.OriginalSource as System.Windows.DependencyObject)?.UpdateSelectedRows_KeyDown(e);
            if (!e.Handled)
                base.OnPreviewKeyDown(e);
        }
    }
}
