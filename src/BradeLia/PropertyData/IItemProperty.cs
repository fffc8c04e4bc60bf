using BradeLia.PropertyData.PropertyDefinitions;

namespace BradeLia.PropertyData
{
    /// <summary> Interface for item property. </summary>
    public interface IItemProperty
    {
        /// <summary> Gets the source object. </summary>
        object SourceObject { get; }
        /// <summary> Gets the property definition. </summary>
        IPropertyDefinition PropertyDefinition { get; }

        /// <summary> Gets the value. </summary>
        object Value { get; }
        /// <summary> Gets the display value. </summary>
        string DisplayValue { get; }
    }
}
