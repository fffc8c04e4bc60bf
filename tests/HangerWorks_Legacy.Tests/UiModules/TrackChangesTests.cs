/*
 * Checks the merge of imported point rows into existing ones. SyncMediator pairs rows whose named
 * key columns match. Each cell of the merged table becomes a tracked item that records a status, a
 * previous value, an accepted flag and a selected flag. A rejected change displays its previous
 * value. The table can report the items selected in one column.
 */
using System.Data;
using System.Linq;
using CydeVio.TrackChanges;
using Xunit;

namespace HangerWorks_Legacy.Tests.UiModules
{
    public class TrackChangesTests
    {
        /// <summary>
        /// Builds a table with ElementId, Name and X columns, all holding strings, and adds one row
        /// per tuple.
        /// </summary>
        static DataTable points(params (string id, string name, string x)[] rows)
        {
            var table = new DataTable();
            table.Columns.Add("ElementId");
            table.Columns.Add("Name");
            table.Columns.Add("X");
            foreach (var r in rows)
                table.Rows.Add(r.id, r.name, r.x);
            return table;
        }

        [Fact]
        public void ImportedPointsPairWithExistingOnesByNameAndShowWhatChanged()
        {
            var existing = points(("10", "A1", "1'"), ("11", "A2", "2'"), ("12", "A3", "3'"));
            var imported = points(("-1", "A1", "1'"), ("-2", "A2", "5'"), ("-3", "B1", "9'"));
            // Rows are matched by the Name column on both sides. The imported ids are negative, so
            // only the names link A1 and A2 to the existing rows.
            var sync = new SyncMediator(imported, existing, "Name", "Name", true);

            var rows = sync.SyncedTable.Rows.Cast<TrackedRow>().ToDictionary(r => r["Name"].ToString(), r => r.Tracked_Items);
            // In the merged order, imported rows come first in their own order, and then the
            // existing rows with no import, which here is A3. The check relies on the Dictionary
            // returning keys in the order they were added.
            Assert.Equal(new[] { "A1", "A2", "B1", "A3" }, rows.Keys);
            Assert.Equal(TrackedStatus.Unmodified, rows["A1"]["X"].TrackedStatus);
            // A Modified item keeps the old value as PreviousValue, and its text is the imported
            // value.
            Assert.Equal((TrackedStatus.Modified, "2'", "5'"), (rows["A2"]["X"].TrackedStatus, rows["A2"]["X"].PreviousValue, rows["A2"]["X"].ToString()));
            Assert.Equal(TrackedStatus.New, rows["B1"]["X"].TrackedStatus);
            Assert.Equal(TrackedStatus.Unmodified, rows["A3"]["X"].TrackedStatus);
            Assert.True(rows["A2"]["X"].Accepted);

            // A rejected change stands at its previous value; the table reports the items the grid selected.
            rows["A2"]["X"].Accepted = false;
            Assert.Equal("2'", rows["A2"]["X"].ToString());
            rows["B1"]["X"].Selected = true;
            Assert.Same(rows["B1"]["X"], sync.SyncedTable.Tracked_GetSelectedTrackedItemsByColumn("X").Single());
            // A column name that is not in the table gives an empty result rather than an
            // exception.
            Assert.Empty(sync.SyncedTable.Tracked_GetSelectedTrackedItemsByColumn("Nothing"));
        }

        [Fact]
        public void WithoutImportsTheExistingPointsStandUnchangedAndUndecided()
        {
            // There is no existing table and the second key column is an empty string. Every row
            // therefore stands Unmodified, with Accepted null.
            var sync = new SyncMediator(points(("10", "A1", "1'")), null, "Name", string.Empty, false);
            var item = sync.SyncedTable.Rows.Cast<TrackedRow>().Single().Tracked_Items["X"];
            Assert.Equal((TrackedStatus.Unmodified, (bool?)null, "1'"), (item.TrackedStatus, item.Accepted, item.ToString()));
        }
    }
}
