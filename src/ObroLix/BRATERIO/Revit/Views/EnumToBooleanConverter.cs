/*
 * Binds a radio-style check to an enum value: it is checked when the bound value has the
 * parameter's flag set, and checking it writes the parameter back.
 */
using System;
using System.Windows.Data;

namespace ObroLix.BRATERIO.Revit.Views
{
    public class EnumToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return ((Enum)value).HasFlag((Enum)parameter);
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Unchecking returns Binding.DoNothing, so the source keeps its value.
            return value.Equals(true) ? parameter : Binding.DoNothing;
        }
    }
}
