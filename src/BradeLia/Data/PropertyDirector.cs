using System;
using System.Collections.Generic;
using System.Linq;
using BradeLia.PropertyData.PropertyDefinitions;

namespace BradeLia.Data
{
    /// <summary>
    /// Knows which properties an item (e.g. a model element) has and how to read and write them;
    /// ItemDataSet asks it. The host's director (PropertyDirector_Revit) knows the host's items.
    /// </summary>
    public abstract class PropertyDirector
    {
        /// <summary> The definitions of the properties item has. </summary>
        public abstract IEnumerable<IPropertyDefinition> GetPropertyDefinitions(object item);

        /// <summary> The definition of the property key names on item, or null when it has none. </summary>
        public virtual IPropertyDefinition GetPropertyDefinition(object item, KeyDefinition key)
            => key == null ? null : GetPropertyDefinitions(item).FirstOrDefault(x => x.PropertyKey?.Key == key.Key);

        /// <summary> Runs a write to the model, in a change set of its own when inTransaction is true. </summary>
        public virtual void Write(Action write, bool inTransaction) => write();
    }
}
