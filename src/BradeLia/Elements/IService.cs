/*
 * Service with a read-only name and a fill weight as Weight.
 */
using BradeLia.Maths.Units;

namespace BradeLia.Elements
{
    public interface IService
    {
        string Name { get; }
        Weight FillWeight { get; }
    }
}
