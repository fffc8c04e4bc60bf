using System.Reflection;
using System.Windows.Controls;
using System.Windows.Data;

namespace CydeVio.UserControls.MultiEditDataGridColumns
{
    /// <summary>
    /// Reflection over a bindable column's binding path: the bound property of a row's item, its
    /// value, a value along any dotted path, and writing a value to every selected row.
    /// </summary>
    internal static class DataGridColumnBindableExtensions
    {
        internal static PropertyInfo GetColumnBindingProperty(this IDataGridColumnBindable column, object dataItem)
        {
            string path = (column.ColumnBinding as Binding)?.Path?.Path;
            return string.IsNullOrEmpty(path) || dataItem == null ? null : dataItem.GetType().GetProperty(path);
        }

        internal static object GetColumnBindingPropertyValue(this IDataGridColumnBindable column, object dataItem)
            => column.GetColumnBindingProperty(dataItem)?.GetValue(dataItem);

        /// <summary> The value at a dotted property path of source; source itself for an empty path, null where a step is missing. </summary>
        internal static object GetPropertyValueFromPath(this IDataGridColumnBindable column, object source, string path)
        {
            if (string.IsNullOrEmpty(path))
                return source;
            foreach (string name in path.Split('.'))
            {
                if (source == null)
                    return null;
                source = source.GetType().GetProperty(name)?.GetValue(source);
            }
            return source;
        }

        /// <summary> Writes value to the bound property of every selected row. </summary>
        internal static void UpdateSelectedRows(this DataGrid dataGrid, BindingBase binding, object value)
            => BradeLia.UI.Extensions.DataGridExtensions.UpdateSelectedRows(dataGrid, (binding as Binding)?.Path?.Path, value);
    }
}
