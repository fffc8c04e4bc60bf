/*
 * Turns a double into display text, with the format left to the implementation.
 */
namespace SydeNor.MepSystems.Strings
{
    public interface IDoubleFormatter
    {
        string Format(double value);
    }
}
