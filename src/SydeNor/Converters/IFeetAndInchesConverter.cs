/*
 * Converts a value to feet-and-inches text, optionally ignoring zeros, and converts such a value
 * back to a double.
 */
using System;

namespace SydeNor.Converters
{
    public interface IFeetAndInchesConverter
    {
        string Convert(object value, bool ignoreZeros);
        double ConvertBack(object value);
    }
}
