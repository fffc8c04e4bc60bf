using System.Collections.Generic;

namespace SydeNor.Reporting
{
    /// <summary>
    /// One output row; Parameters maps header text to the value for that column.
    /// </summary>
    public class ReportItem
    {
        /// <summary>
        /// Value containing an RGB color for the border.
        /// </summary>
        public string BorderRgbColor { get; set; }

        /// <summary>
        /// A dictionary of strings (headers) to the requested value to be shown.
        /// </summary>
        public Dictionary<string, object> Parameters { get; set; }
        public ReportItem()
        {
            BorderRgbColor = null;
            Parameters = new Dictionary<string, object>();
        }
    }
}
