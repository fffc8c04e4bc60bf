/*
 * Names the kinds of sequence rule with fixed values and Description labels; None is zero, the
 * default value.
 */
namespace BradeLia.Maths.Sequences
{
    public enum SequenceType
    {
        [System.ComponentModel.Description("None")]
        None = 0,
        [System.ComponentModel.Description("Maxed Spacing")]
        MaxedSpacing = 1,
        [System.ComponentModel.Description("Last Equal")]
        LastEqual = 2,
        [System.ComponentModel.Description("Even")]
        Even = 3,
    }
}
