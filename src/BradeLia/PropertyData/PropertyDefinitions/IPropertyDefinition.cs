/*
 * Combines the retrieve, read, display and write operations under a single PropertyKey.
 */
namespace BradeLia.PropertyData.PropertyDefinitions
{
    public interface IPropertyDefinition : 
        IPropertyRetrievable,
        IPropertyDisplayValueReadable,
        IPropertyValueReadable,
        IPropertyValueWritable
    {
        PropertyKey PropertyKey { get; }
    }
}
