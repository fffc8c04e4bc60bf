/*
 * Lets callers ask a data-grid column to refresh itself, with no arguments or result.
 */
using System.Windows.Controls;

namespace CydeVio.UserControls.MultiEditDataGridColumns
{
    internal interface IDataGridColumnRefreshable
    {
        void RefreshColumn();
    }
}
