/*
 * Drives placeholder visibility from two bound booleans, first focus and then whether there is
 * text.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

namespace EvteRex.Utilities 
{
    public class TextBoxPlaceholderConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Both values must be bools or the casts throw. The placeholder is visible only for
            // (true, false); (false, any) and (true, true) collapse it.
            bool containsFocus = (bool)values[0];
            bool hasText = (bool)values[1];

            return !containsFocus || hasText ? Visibility.Collapsed : Visibility.Visible;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }


} //End of namespace
