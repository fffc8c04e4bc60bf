/*
 * A typed property definition that reads a TValue from a source and its property.
 */
namespace BradeLia.PropertyData.PropertyDefinitions
{
    public interface IFunctionPropertyDefinition<TSource, TProp, TValue> :
        IPropertyDefinition<TSource, TProp>,
        IFunctionPropertyDefinition
    { 
        TValue ReadPropertyValue(TSource source, TProp prop);
    }
}
