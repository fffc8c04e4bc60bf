/*
 * Maps a bound bool to a WPF Visibility, with a semicolon-separated converter parameter that can
 * pick Collapsed instead of Hidden for the false state and can swap the two states.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace SydeNor.Converters
{
    [ValueConversion(typeof(bool), typeof(Visibility))]
    public class BoolToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {

            var parms = new string[] { };
            if (parameter != null)
            {
                // Tokens are matched exactly and case-sensitively with no trimming, so
                // "Collapsed;Invert" is read as two tokens while "Collapsed; Invert" yields "
                // Invert", which matches nothing.
                parms = parameter.ToString().Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            }
            Visibility falseValue = Visibility.Hidden;
            if(parms.Contains("Collapsed"))
            {
                falseValue = Visibility.Collapsed;
            }

            // Only a boxed true counts as true; null, false and non-bool values all take the false
            // path. Example: with "Collapsed;Invert", true gives Collapsed and false gives
            // Visible.
            if (true.Equals(value))
            {
                if (parms.Contains("Invert"))
                {
                    return falseValue;
                }
                else
                {
                    return Visibility.Visible;
                }
            }
            else if (parms.Contains("Invert"))
            {
                return Visibility.Visible;
            }
            return falseValue;

        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
