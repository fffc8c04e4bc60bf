namespace ObroLix.BRADELIA.WPF.Controls
{
    /// <summary>
    /// The row filter of a DataListView, made when the list is initialized.
    /// </summary>
    class DataTableFilter
    {
        internal DataListView ListView { get; }

        internal DataTableFilter(DataListView listView)
        {
            ListView = listView;
        }
    }
}
