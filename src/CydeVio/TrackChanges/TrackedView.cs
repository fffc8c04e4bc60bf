using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;

namespace CydeVio.TrackChanges
{
    /// <summary>
    /// A column the user added to a TrackedView.
    /// </summary>
    public class TrackedViewColumn
    {
        public string ColName { get; set; }
        public DataGridColumn Column { get; set; }
    }

    /// <summary>
    /// A tracked grid over its DataContext's TrackedTable whose columns the user picks one by one:
    /// AddorBuildColumn adds a column (once), RemoveColumn takes it away; Columns keeps their order.
    /// </summary>
    public class TrackedView : UserControl
    {
        private readonly TrackedGrid _grid = new TrackedGrid { AutoGenerateColumns = false, LastColumnFill = false };

        public TrackedView()
        {
            _grid.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("TrackedTable"));
            Content = _grid;
        }

        public List<TrackedViewColumn> Columns { get; } = new List<TrackedViewColumn>();

        public void AddorBuildColumn(string colName)
        {
            if (Columns.Any(c => c.ColName == colName))
                return;
            var column = new TrackedViewColumn { ColName = colName, Column = _grid.Tracked_GenerateTextColumn(colName) };
            Columns.Add(column);
            _grid.Columns.Add(column.Column);
        }

        public void RemoveColumn(string colName)
        {
            var column = Columns.FirstOrDefault(c => c.ColName == colName);
            if (column == null)
                return;
            Columns.Remove(column);
            _grid.Columns.Remove(column.Column);
        }
    }
}
