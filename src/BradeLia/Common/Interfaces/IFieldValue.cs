/*
 * Pairs a field definition with its value, held untyped as object.
 */
namespace BradeLia.Common.Interfaces
{
    public interface IFieldValue
    {
        IFieldDefinition FieldDefinition { get; set; }
        object Value { get; set; }
    }
}
