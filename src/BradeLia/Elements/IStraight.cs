/*
 * Connectable element that also reports its length as a Length.
 */
using BradeLia.Maths.Units;

namespace BradeLia.Elements
{
    public interface IStraight : IConnectable, IElement
    {
        Length Length { get; }
    }
}
