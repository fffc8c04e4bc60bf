namespace ViewFrames_Revit.Schedules.ViewTemplateFactory
{
    /// <summary> A field (column) of a schedule view template, by parameter name. </summary>
    internal class Field
    {
        public string Name { get; set; }
    }

    /// <summary> A filter of a schedule view template: the field it tests and the value. </summary>
    internal class Filter
    {
        public string FieldName { get; set; }
        public string Value { get; set; }
    }

    /// <summary> A sort/group field of a schedule view template. </summary>
    internal class SortGroupField
    {
        public string FieldName { get; set; }
        public bool Ascending { get; set; } = true;
    }
}
