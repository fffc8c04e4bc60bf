/*
 * Converts HVAC density values between doubles and display text for WPF bindings. A negative value
 * stands for a mixed selection and shows as *Varies*, and that text converts back to -1. When the
 * static Document is set, Revit's project units format and parse the value; otherwise plain number
 * formatting with three decimals is used.
 */
using System.Windows.Data;
using System;
using ObroLix.HELPERS.Extensions;
using Autodesk.Revit.DB;

namespace ObroLix.BRATERIO.Revit.Views
{
    [ValueConversion(typeof(double), typeof(string))]
    public class DensityConverter : IValueConverter
    {
        /// <summary>
        /// Shared by every instance of the converter, so set it before bindings convert if values
        /// should follow the project's units.
        /// </summary>
        public static Document Document { get; set; } = null;
        public DensityConverter() : base() { }
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string temp = string.Empty;
            if ((double)value < 0)
            {
                temp = "*Varies*";
            }
            else if (Document != null)
            {
                temp = Document.GetUnits().Format(RevitUnitType.HVAC_Density, (double)value);
            }
            else
            {
                temp = ConvertDoubleToString((double)value);
            }
            return temp;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double temp = 0.0;
            if (value.ToString() == "*Varies*")
            {
                temp = -1;
            }
            else if (Document != null)
            {
                UnitFormatUtils.TryParse(Document.GetUnits(), RevitUnitExtensions.GetUnitType(RevitUnitType.HVAC_Density), value.ToString(), out temp);
            }
            else
            {
                double.TryParse(value.ToString(), out temp);
            }
            return temp;
        }
        public static string ConvertDoubleToString(double dValue, int numDecimals = 3)
        {
            // The format string is built as {0:N3} by default, so 1234.5 gives 1,234.500 under an
            // English culture; the current culture supplies the separators.
            return String.Format("{0:N" + numDecimals.ToString() + "}", dValue);
        }
    }
}
