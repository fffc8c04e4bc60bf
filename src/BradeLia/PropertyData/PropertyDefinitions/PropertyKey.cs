using System;
using BradeLia.Data;

namespace BradeLia.PropertyData.PropertyDefinitions
{
    /// <summary>
    /// What identifies a property among others: its Key (unique, e.g. "Parameter:Prefab ID"),
    /// the name it is shown under and where its value comes from. Equal when the Keys are.
    /// </summary>
    public class PropertyKey : IEquatable<PropertyKey>
    {
        public PropertyKey()
        {
        }

        public PropertyKey(string key, string name, PropertySource source)
        {
            Key = key;
            Name = name;
            Source = source;
        }

        public string Key { get; set; }

        public string Name { get; set; }

        public PropertySource Source { get; set; }

        public bool Equals(PropertyKey other) => other != null && Key == other.Key;

        public override bool Equals(object obj) => Equals(obj as PropertyKey);

        public override int GetHashCode() => Key?.GetHashCode() ?? 0;

        public override string ToString() => Key;
    }
}
