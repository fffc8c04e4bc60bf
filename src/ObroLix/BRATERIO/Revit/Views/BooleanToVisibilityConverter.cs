/*
 * Maps a bool to a WPF Visibility for bindings: true gives Visible and false gives Collapsed, and
 * the mapping is swapped when the converter parameter's text is Invert.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace ObroLix.BRATERIO.Revit.Views
{
    class BooleanToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null parameter, or any text other than Invert, keeps the normal mapping; the value
            // must be a boxed bool, or the cast throws.
            if (parameter != null && parameter.ToString() == "Invert")
                return (bool)value ? Visibility.Collapsed : Visibility.Visible;
            else
                return (bool)value ? Visibility.Visible : Visibility.Collapsed;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
