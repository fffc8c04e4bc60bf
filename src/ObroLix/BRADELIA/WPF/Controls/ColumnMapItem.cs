namespace ObroLix.BRADELIA.WPF.Controls
{
    /// <summary>
    /// How one column of a DataListView's table is shown: its header and whether it can be edited.
    /// </summary>
    public class ColumnMapItem
    {
        public string ColumnName { get; set; }
        public string ColumnHeader { get; set; }
        public bool IsEditable { get; set; } = true;
    }
}
