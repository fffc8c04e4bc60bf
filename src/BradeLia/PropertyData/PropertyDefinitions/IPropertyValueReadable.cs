/*
 * Reads a property value from a source; even the generic form returns object.
 */
namespace BradeLia.PropertyData.PropertyDefinitions
{
    public interface IPropertyValueReadable
    {
        object ReadValue(object source, object prop);
    }

    public interface IPropertyValueReadable<TSource, TProp> : IPropertyValueReadable
    {
        object ReadValue(TSource source, TProp prop);
    }
}
