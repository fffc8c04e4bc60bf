namespace BradeLia.PropertyData.PropertyDefinitions
{
    /// <summary> A property definition for sources of type TSource whose property object is a TProp. </summary>
    public interface IPropertyDefinition<TSource, TProp> :
        IPropertyDefinition,
        IPropertyRetrievable<TSource, TProp>,
        IPropertyDisplayValueReadable<TSource, TProp>,
        IPropertyValueReadable<TSource, TProp>,
        IPropertyValueWritable<TSource, TProp>
    {
    }

    /// <summary> A property definition whose value is computed by a function rather than read. </summary>
    public interface IFunctionPropertyDefinition : IPropertyDefinition
    {
    }
}
