/*
 * Negates a boolean in both binding directions, so a two-way binding shows the inverse of a flag
 * and writes the inverse back.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace SydeNor.Converters
{
    [ValueConversion(typeof(Boolean), typeof(Boolean))]

    public class BooleanOppositeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
                              CultureInfo culture)
        {
            // Convert.ToBoolean treats null as false, so a null source shows as true.
            return !System.Convert.ToBoolean(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter,
                                  CultureInfo culture)
        {
            return !System.Convert.ToBoolean(value);
        }
    }
}
