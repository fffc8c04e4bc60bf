/*
 * A sequence entry holding one readable and writable double value.
 */
namespace BradeLia.Maths.Sequences
{
    public interface ISequenceItem
    {
        double Value { get; set; }
    }
}
