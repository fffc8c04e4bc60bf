/*
 * Writes a value to a source's property; both forms take the value as object, and only the source
 * and property are typed.
 */
namespace BradeLia.PropertyData.PropertyDefinitions
{
    public interface IPropertyValueWritable
    {
        void WriteValue(object source, object prop, object value);
    }

    public interface IPropertyValueWritable<TSource, TProp> : IPropertyValueWritable
    {
        void WriteValue(TSource source, TProp prop, object value);
    }
}
