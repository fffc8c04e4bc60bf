using BradeLia.ViewModels;

namespace ObroLix.DrawingAndProductivity.DataModel
{
    /// <summary> A property of the items by name, with where it comes from (e.g. "Instance", "Type"); IsSelected where a list picks fields. </summary>
    public class FilterFieldWithSource : IViewModel
    {
        public FilterFieldWithSource() { }

        public FilterFieldWithSource(string name, string source)
        {
            Name = name;
            Source = source;
        }

        public string Name { get; set; }
        public string Source { get; set; }

        public bool IsSelected
        {
            get => Get<bool>();
            set => SetNotify(value);
        }
    }
}
