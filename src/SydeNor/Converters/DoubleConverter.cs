/*
 * Formats a number with two decimal places for display and parses edited text back to a double;
 * for example 3.14159 shows as "3.14".
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace SydeNor.Converters
{
    [ValueConversion(typeof(double), typeof(string))]

    public class DoubleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return System.Convert.ToDouble(value).ToString("F2");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var strTrimmedVal = value.ToString();
            double d = 0;
            // Parsing uses the current culture, not the culture argument; text that is not a
            // number yields DependencyProperty.UnsetValue.
            if (!double.TryParse(strTrimmedVal, out d))
            {
                return DependencyProperty.UnsetValue;
            }
            else
            {
                return d;
            }
        }
    }
}
