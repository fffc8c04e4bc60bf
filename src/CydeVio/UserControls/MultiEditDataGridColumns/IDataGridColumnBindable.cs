/*
 * Exposes the WPF binding a data-grid column uses, read-only to callers.
 */
using System.Windows.Controls;
using System.Windows.Data;

namespace CydeVio.UserControls.MultiEditDataGridColumns
{
    internal interface IDataGridColumnBindable
    {
        BindingBase ColumnBinding { get; }

    }
}
