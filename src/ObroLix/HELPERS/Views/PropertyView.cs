using System.Collections.Generic;
using BradeLia.Data;
using BradeLia.Net.Extensions.Primitives;

namespace ObroLix.HELPERS.Views
{
    /// <summary>
    /// A property of the model's elements as lists show and settings keep it: its key, name, where
    /// it comes from, and the parts of an assembly (components) that have it.
    /// </summary>
    public class PropertyView
    {
        public string Key { get; set; }
        public string PropertyName { get; set; }
        /// <summary> The kind of property, e.g. "Revit Shared Parameter". </summary>
        public string Source { get; set; }
        public List<DataComponent> Components { get; set; } = new List<DataComponent>();

        public PropertyView() { }

        public PropertyView(ItemProperty itemProperty) : this(itemProperty, new List<DataComponent>()) { }

        public PropertyView(ItemProperty itemProperty, List<DataComponent> components)
        {
            Key = itemProperty.Key;
            PropertyName = itemProperty.PropertyName;
            Source = itemProperty.PropertySource.GetDescription();
            Components = components ?? new List<DataComponent>();
        }
    }
}
