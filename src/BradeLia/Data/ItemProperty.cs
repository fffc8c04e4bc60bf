using System;
using BradeLia.PropertyData;
using BradeLia.PropertyData.PropertyDefinitions;

namespace BradeLia.Data
{
    /// <summary>
    /// One property of one item, read through its definition. Two item properties are equal when
    /// they are the same property (same Key), whatever their items and values, so they group the
    /// items that have a property.
    /// </summary>
    public class ItemProperty : IItemProperty, IEquatable<ItemProperty>
    {
        private readonly PropertyDirector _director;
        private readonly Lazy<object> _property;

        public ItemProperty(IPropertyDefinition propertyDefinition, object sourceObject, PropertyDirector director = null)
        {
            PropertyDefinition = propertyDefinition;
            SourceObject = sourceObject;
            _director = director;
            _property = new Lazy<object>(() => PropertyDefinition.RetrieveProperty(SourceObject));
        }

        public object SourceObject { get; }

        public IPropertyDefinition PropertyDefinition { get; }

        public string Key => PropertyDefinition.PropertyKey?.Key;

        public string PropertyName => PropertyDefinition.PropertyKey?.Name;

        public PropertySource PropertySource => PropertyDefinition.PropertyKey?.Source ?? PropertySource.None;

        /// <summary> True for the properties that are parameters of the model element (not class, custom data or calculated values). </summary>
        public bool IsRevitParameter
        {
            get
            {
                switch (PropertySource)
                {
                    case PropertySource.BIMProSharedParameter:
                    case PropertySource.BIMProFamilyParameter:
                    case PropertySource.HangerWorksSharedParameter:
                    case PropertySource.HangerWorksFamilyParameter:
                    case PropertySource.RevitSharedParameter:
                    case PropertySource.RevitBuiltInParameter:
                    case PropertySource.RevitFamilyParameter:
                    case PropertySource.SysQueSharedParameter:
                    case PropertySource.VictaulicSharedParameter:
                        return true;
                    default:
                        return false;
                }
            }
        }

        public object Value => PropertyDefinition.ReadValue(SourceObject, _property.Value);

        public string DisplayValue => PropertyDefinition.ReadDisplayValue(SourceObject, _property.Value);

        /// <summary> Writes value to the item, in a change set of its own when inTransaction is true. </summary>
        public void SetModelValue(object value, bool inTransaction)
        {
            Action write = () => PropertyDefinition.WriteValue(SourceObject, _property.Value, value);
            if (_director != null)
                _director.Write(write, inTransaction);
            else
                write();
        }

        public bool Equals(ItemProperty other) => other != null && Key == other.Key;

        public override bool Equals(object obj) => Equals(obj as ItemProperty);

        public override int GetHashCode() => Key?.GetHashCode() ?? 0;

        public override string ToString() => PropertyName + " = " + DisplayValue;
    }

    /// <summary> A property kept in settings by its key, under the name shown for it. </summary>
    public class ItemProperty_Settings : IEquatable<ItemProperty_Settings>
    {
        public ItemProperty_Settings()
        {
        }

        public ItemProperty_Settings(ItemProperty itemProperty)
        {
            Key = itemProperty?.Key;
            PropertyName = itemProperty?.PropertyName;
        }

        public string Key { get; set; }

        public string PropertyName { get; set; }

        public bool Equals(ItemProperty_Settings other) => other != null && Key == other.Key && PropertyName == other.PropertyName;

        public override bool Equals(object obj) => Equals(obj as ItemProperty_Settings);

        public override int GetHashCode() => (Key?.GetHashCode() ?? 0) ^ (PropertyName?.GetHashCode() ?? 0);

        public override string ToString() => PropertyName;
    }
}
