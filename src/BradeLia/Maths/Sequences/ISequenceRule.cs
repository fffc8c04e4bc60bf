/*
 * Base for sequence rules; each one reports its SequenceType.
 */
namespace BradeLia.Maths.Sequences
{
    public interface ISequenceRule
    {
        SequenceType Type { get; }
    }
}
