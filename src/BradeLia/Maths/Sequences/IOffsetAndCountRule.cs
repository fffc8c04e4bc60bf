/*
 * A sequence rule given by start and end offsets and a count.
 */
namespace BradeLia.Maths.Sequences
{
    public interface IOffsetAndCountRule : ISequenceRule
    {
        double OffsetStart { get; }
        double OffsetEnd { get; }
        int Count { get; }
    }
}
