/*
 * Shows angles held in radians as whole degrees with a degree sign, either for one value or, with
 * the parameter "List", for a comma-separated List<double>, and parses typed degrees back into
 * radians for single values only.
 */
using SydeNor.Extensions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace SydeNor.Converters
{
    [ValueConversion(typeof(double), typeof(string))]

    public class DegreesConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (parameter != null && parameter.ToString() == "List")
            {
                if (value is List<double> list)
                {
                    var output = "";
                    foreach (var item in list)
                    {
                        if (!string.IsNullOrEmpty(output))
                            output += ", ";
                        // Each element uses the same radians-to-degrees formula; for example [0,
                        // π/2] gives "0°, 90°".
                        output += (item * 180.0 / Math.PI).ToString("F0") + "°";
                    }
                    return output;
                }
            }
            else
            {
                var v = System.Convert.ToDouble(value);
                if (v == 0 && parameter != null && parameter.ToString() == "IgnoreZeros")
                {
                    return string.Empty;
                }
                else
                {
                    // F0 rounds to a whole degree in the current culture; π/4 gives "45°".
                    return (v * 180.0 / Math.PI).ToString("F0") + "°";
                }
            }
            // Reached only when "List" is given but the value is not a List<double>.
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (parameter != null && parameter.ToString() == "List")
            {
                throw new NotImplementedException();
            }
            else
            {
                // The degree sign is optional on input, so "90°" and "90" both give π/2; text that
                // does not parse yields DependencyProperty.UnsetValue instead of a number.
                var strTrimmedVal = value.ToString().Replace("°", "");
                double d = 0;
                if (!double.TryParse(strTrimmedVal, out d))
                {
                    return DependencyProperty.UnsetValue;
                }
                else
                {
                    return d * Math.PI / 180.0;
                }
            }
        }
    }
}
