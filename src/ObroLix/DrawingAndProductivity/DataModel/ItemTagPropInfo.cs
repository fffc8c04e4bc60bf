namespace ObroLix.DrawingAndProductivity.DataModel
{
    /// <summary> An item the dialog can number (a Revit element), kept by its id. </summary>
    public class ItemTagPropInfo
    {
        public ItemTagPropInfo(object item)
        {
            Item = item;
        }

        public object Item { get; }
    }
}
