/*
 * Backs a sheet-generation dialog and provides WPF value converters for its bindings. The colour
 * converter turns text into a brush and falls back to gray. The two weight converters turn a
 * stored double into display text and back, with any negative number standing for mixed values
 * shown as "*Varies*". Both weight converters read a static Document that must be assigned to get
 * project units; while it is null they fall back to plain three-decimal numbers.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using Autodesk.Revit.DB;
using ObroLix.HELPERS.Extensions;
using ObroLix.BRADELIA.WPF.Controls;

namespace ObroLix.BRATERIO.Revit.Views
{
    public partial class SheetsView : BIMProWindow
    {
        public SheetsView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Setting DialogResult to true closes a window opened with ShowDialog and makes that call
        /// return true.
        /// </summary>
        private void GenerateSheetsButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }

    public class StringToSolidColorBrushConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            try
            {
                // Accepts anything BrushConverter parses, such as a colour name or "#RRGGBB". A
                // null value throws inside the try, and like an unparsable string it ends in the
                // gray fallback.
                return (SolidColorBrush) new BrushConverter().ConvertFromString(value.ToString());
            }
            catch
            {
            }

            return new SolidColorBrush(System.Windows.Media.Color.FromRgb(128, 128, 128));
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            var s = value.ToString();
            // Drops the first three characters and puts "#" back, so a brush string such as
            // "#FF336699" becomes "#336699" without its alpha byte.
            return "#" + s.Substring(3);
        }
    }

    [ValueConversion(typeof(double), typeof(string))]
    public class WeightConverter : IValueConverter
    {
        public static Document Document { get; set; }

        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            var result = string.Empty;

            // Negative values mark mixed values, and ConvertBack maps "*Varies*" to -1, so the
            // marker survives a round trip through the text box.
            if ((double) value < 0)
            {
                result = "*Varies*";
            }
            else if (Document != null)
            {
                // The static Document is shared by every instance, so whichever project was
                // assigned last decides the units shown.
                result = Document.GetUnits().Format(RevitUnitType.Mass, (double) value,
                    true, false);
            }
            else
            {
                // Uses the current culture rather than the culture argument: 1234.5 in en-US gives
                // "1,234.500", and 0 gives "0.000".
                result = ConvertDoubleToString((double) value, 3);
            }

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            double dd = 0;

            if (value.ToString() == "*Varies*")
            {
                dd = -1;
            }
            else if (Document != null)
            {
                // A failed parse returns UnsetValue, so the binding leaves the source value
                // unchanged.
                if (!UnitFormatUtils.TryParse(
                    Document.GetUnits(),
                    RevitUnitExtensions.GetUnitType(RevitUnitType.Mass),
                    value.ToString(),
                    out dd))
                    return DependencyProperty.UnsetValue;
            }
            else
            {
                // double.TryParse accepts the group separators that N formatting adds. A parse
                // failure leaves the source untouched.
                if (!double.TryParse(value.ToString(), out dd))
                    return DependencyProperty.UnsetValue;
            }

            return dd;
        }

        /// <summary>
        /// Builds a format such as "{0:N3}" when numDecimals is 3. N adds group separators and
        /// rounds to that many decimals.
        /// </summary>
        public static string ConvertDoubleToString(double dValue, int numDecimals)
        {
            return string.Format("{0:N" + numDecimals + "}", dValue);
        }
    }

    /// <summary>
    /// Follows the same scheme as WeightConverter, but formats and parses with the mass-per-length
    /// unit.
    /// </summary>
    [ValueConversion(typeof(double), typeof(string))]
    public class WeightPerLengthConverter : IValueConverter
    {
        public static Document Document { get; set; }

        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            var result = string.Empty;

            if ((double) value < 0)
            {
                result = "*Varies*";
            }
            else if (Document != null)
            {
                result = Document.GetUnits().Format(RevitUnitType.MassPerUnitLength,
                    (double) value, true, false);
            }
            else
            {
                result = ConvertDoubleToString((double) value, 3);
            }

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            double dd = 0;

            if (value.ToString() == "*Varies*")
            {
                dd = -1;
            }
            else if (Document != null)
            {
                if (!UnitFormatUtils.TryParse(
                    Document.GetUnits(),
                    RevitUnitExtensions.GetUnitType(RevitUnitType.MassPerUnitLength),
                    value.ToString(),
                    out dd))
                    return DependencyProperty.UnsetValue;
            }
            else
            {
                if (!double.TryParse(value.ToString(), out dd))
                    return DependencyProperty.UnsetValue;
            }

            return dd;
        }

        public static string ConvertDoubleToString(double dValue, int numDecimals)
        {
            return string.Format("{0:N" + numDecimals + "}", dValue);
        }
    }
}
