/*
 * Shows a mass held in kilograms as pounds with two decimals and turns typed pounds back into
 * kilograms, using the same factor in both directions.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace SydeNor.Converters
{
    [ValueConversion(typeof(double), typeof(string))]

    public class KgToLbConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // 10 kg gives 22.0462262185, formatted as "22.05".
            return (System.Convert.ToDouble(value) * 2.20462262185).ToString("F2");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var strTrimmedVal = value.ToString();
            double d = 0;
            if (!double.TryParse(strTrimmedVal, out d))
            {
                return DependencyProperty.UnsetValue;
            }
            else
            {
                // Typing 22.05 stores about 10.0017 kg, because the displayed pounds were already
                // rounded.
                return d / 2.20462262185;
            }
        }
    }
}
