/*
 * A sequence rule given by start and end offsets and a spacing.
 */
namespace BradeLia.Maths.Sequences
{
    public interface IOffsetAndSpacingRule : ISequenceRule
    {
        double OffsetStart { get; }
        double OffsetEnd { get; }
        double Spacing { get; }
    }
}
