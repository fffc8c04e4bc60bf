/*
 * Exposes insulation thickness as a read-only Length value.
 */
using BradeLia.Maths.Units;

namespace BradeLia.Elements
{
    public interface IInsulation
    {
        Length InsulationThickness { get; }
    }
}
