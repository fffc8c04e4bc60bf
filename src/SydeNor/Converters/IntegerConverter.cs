/*
 * Displays a number as integer text and parses edited text back to an int.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace SydeNor.Converters
{
    [ValueConversion(typeof(int), typeof(string))]

    public class IntegerConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Convert.ToInt32 rounds a fractional double to the nearest integer with halves going
            // to even, so 2.5 shows as "2" and 3.5 as "4".
            return System.Convert.ToInt32(value).ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var strTrimmedVal = value.ToString();
            int i = 0;
            // Only integer text parses; "2.5" or an empty box yields
            // DependencyProperty.UnsetValue.
            if (!int.TryParse(strTrimmedVal, out i))
            {
                return DependencyProperty.UnsetValue;
            }
            else
            {
                return i;
            }
        }
    }
}
