/*
 * Gets a property object from a source, either untyped or as a typed TProp.
 */
namespace BradeLia.PropertyData.PropertyDefinitions
{
    public interface IPropertyRetrievable
    {
        object RetrieveProperty(object sourceObject);
    }

    public interface IPropertyRetrievable<TSource, TProp> : IPropertyRetrievable
    {
        TProp RetrieveProperty(TSource source);
    }
}
