/*
 * Shows an element only when the bound value's text has a non-whitespace character, and hides it
 * otherwise.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace SydeNor.Converters
{
    [ValueConversion(typeof(string), typeof(Visibility))]

    public class NonEmptyStringToVisibililtyConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null && !string.IsNullOrWhiteSpace(value.ToString()))
            {
                return Visibility.Visible;
            }
            // Null, empty and whitespace-only values give Hidden, so the element keeps its layout
            // space instead of collapsing.
            return Visibility.Hidden;

        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
