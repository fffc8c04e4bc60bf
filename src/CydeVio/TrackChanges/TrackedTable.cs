using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace CydeVio.TrackChanges
{
    /// <summary>
    /// A DataTable whose rows are TrackedRows and whose cells hold TrackedItems.
    /// </summary>
    public class TrackedTable : DataTable
    {
        protected override Type GetRowType() => typeof(TrackedRow);

        protected override DataRow NewRowFromBuilder(DataRowBuilder builder) => new TrackedRow(builder);

        /// <summary> The items of the column that the grid has selected. </summary>
        public IEnumerable<TrackedItem> Tracked_GetSelectedTrackedItemsByColumn(string columnName)
        {
            if (!Columns.Contains(columnName))
                return Enumerable.Empty<TrackedItem>();
            return Rows.Cast<DataRow>().Select(r => r[columnName] as TrackedItem).Where(i => i != null && i.Selected).ToList();
        }
    }

    /// <summary>
    /// A row of a TrackedTable; Tracked_Items are its cells by column name.
    /// </summary>
    public class TrackedRow : DataRow
    {
        protected internal TrackedRow(DataRowBuilder builder) : base(builder) { }

        public Dictionary<string, TrackedItem> Tracked_Items
            => Table.Columns.Cast<DataColumn>().ToDictionary(c => c.ColumnName, c => this[c] as TrackedItem);
    }
}
