using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace CydeVio.TrackChanges
{
    /// <summary>
    /// Lays a source table over a target table as a TrackedTable (SyncedTable): a source row whose
    /// key matches a target row's key carries that row's values as its previous values, and each cell
    /// whose text differs is Modified; a source row with no match is New; target rows that no source
    /// row matches stay, Unmodified. With no target table (or no target key) every source row stands
    /// Unmodified. The changes start accepted when acceptChanges is set, else undecided.
    /// </summary>
    public class SyncMediator
    {
        public DataTable Sync_SourceTable { get; }
        public DataTable Sync_TargetTable { get; }
        public TrackedTable SyncedTable { get; }

        public SyncMediator(DataTable sourceTable, DataTable targetTable, string sourceKey, string targetKey, bool acceptChanges)
        {
            Sync_SourceTable = sourceTable;
            Sync_TargetTable = targetTable;
            SyncedTable = new TrackedTable();
            var columns = sourceTable.Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToList();
            if (targetTable != null)
                columns.AddRange(targetTable.Columns.Cast<DataColumn>().Select(c => c.ColumnName).Where(c => !columns.Contains(c)));
            foreach (string column in columns)
                SyncedTable.Columns.Add(column, typeof(TrackedItem));

            bool matching = targetTable != null && !string.IsNullOrEmpty(targetKey);
            var unmatched = new List<DataRow>(matching ? targetTable.Rows.Cast<DataRow>() : Enumerable.Empty<DataRow>());
            foreach (DataRow source in sourceTable.Rows)
            {
                DataRow target = null;
                if (matching)
                {
                    string key = source[sourceKey]?.ToString();
                    target = unmatched.FirstOrDefault(r => r[targetKey]?.ToString() == key);
                    unmatched.Remove(target);
                }
                addRow(source, target, matching ? (target == null ? TrackedStatus.New : TrackedStatus.Modified) : TrackedStatus.Unmodified, acceptChanges);
            }
            foreach (DataRow target in unmatched)
                addRow(target, null, TrackedStatus.Unmodified, acceptChanges);
        }

        private void addRow(DataRow source, DataRow previous, TrackedStatus rowStatus, bool acceptChanges)
        {
            var row = (TrackedRow)SyncedTable.NewRow();
            foreach (DataColumn column in SyncedTable.Columns)
            {
                object value = source.Table.Columns.Contains(column.ColumnName) ? source[column.ColumnName] : null;
                object previousValue = previous != null && previous.Table.Columns.Contains(column.ColumnName) ? previous[column.ColumnName] : null;
                TrackedStatus status = rowStatus;
                if (rowStatus == TrackedStatus.Modified && value?.ToString() == previousValue?.ToString())
                    status = TrackedStatus.Unmodified;
                var item = new TrackedItem(row, value, previousValue, status);
                if (status != TrackedStatus.Unmodified && acceptChanges)
                    item.Accepted = true;
                row[column] = item;
            }
            SyncedTable.Rows.Add(row);
        }
    }
}
