/*
 * Formats a length held in decimal feet as a feet-and-inches string, handing both directions to
 * the ExternalConverters.FeetAndInchesConverter hook whenever it is set and otherwise formatting
 * the value itself.
 */
using SydeNor.Extensions;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace SydeNor.Converters
{
    [ValueConversion(typeof(double), typeof(string))]
    public class FeetAndInchesConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {

            if (ExternalConverters.FeetAndInchesConverter != null)
            {
                var ignoreZeros = false;
                // The "IgnoreZeros" parameter only reaches the external converter as a flag; the
                // local formatting below does not look at it.
                if (parameter != null && parameter.ToString() == "IgnoreZeros")
                {
                    ignoreZeros = true;
                }
                return ExternalConverters.FeetAndInchesConverter.Convert(value, ignoreZeros);
            }

            double dblDecFt;
            double dblRoundedDecFt;
            double wholeFeet;
            double inches;
            if (double.TryParse(value.ToString(), out dblDecFt))
            {

                // The value is first passed through RoundUpToNearest with a step of 1/12 ft, one
                // inch, before being split into feet and inches.
                dblRoundedDecFt = dblDecFt.RoundUpToNearest(1 / 12.0);
                wholeFeet = Math.Floor(dblRoundedDecFt);
                // The leftover fraction of a foot becomes inches; a rounded value of 5.5 gives 5
                // whole feet and 6 inches, shown as 5' 6".
                inches = Math.Round((12 * (dblRoundedDecFt - wholeFeet)), 0);
                return string.Format("{0}' {1}\"", wholeFeet, inches);
            }
            // Text that does not parse as a double is shown unchanged.
            return value.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (ExternalConverters.FeetAndInchesConverter != null)
            {
                return ExternalConverters.FeetAndInchesConverter.ConvertBack(value);
            } else
            {
                throw new NotImplementedException();
            }
        }
    }
}
