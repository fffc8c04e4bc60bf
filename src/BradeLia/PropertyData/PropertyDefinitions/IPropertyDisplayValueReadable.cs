/*
 * Reads a property's display string, either untyped or through a generic overload that takes a
 * typed source and property.
 */
namespace BradeLia.PropertyData.PropertyDefinitions
{
    public interface IPropertyDisplayValueReadable
    {
        string ReadDisplayValue(object source, object prop);
    }

    public interface IPropertyDisplayValueReadable<TSource, TProp> : IPropertyDisplayValueReadable
    {
        string ReadDisplayValue(TSource source, TProp prop);
    }
}
