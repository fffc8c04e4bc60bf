using System;
using System.Globalization;

namespace BradeLia.Revit.PropertyData
{
    public static class DateExtensions
    {
        /// <summary>
        /// The date as the spool properties keep it (yyyy-MM-dd), the form DateTime.TryParse reads back.
        /// </summary>
        public static string FormatFPDate(this DateTime date) => date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
    }
}
