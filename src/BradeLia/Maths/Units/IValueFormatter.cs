/*
 * Turns a double value into its display string.
 */
namespace BradeLia.Maths.Units
{
    public interface IValueFormatter
    {
        string Format(double value);
    }
}
