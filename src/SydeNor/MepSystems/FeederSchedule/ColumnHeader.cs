/*
 * Describes one spreadsheet column by zero-based index, optional prefix and header text, and turns
 * them into a one-based display label.
 */
using System;

namespace SydeNor.MepSystems.FeederSchedule
{
    public class ColumnHeader
    {
        public int ColumnIndex { get; set; }
        public string HeaderPrefix { get; set; }
        public string HeaderText { get; set; }

        public ColumnHeader()
        {
            ColumnIndex = -1;
            HeaderPrefix = string.Empty;
            HeaderText = string.Empty;
        }

        public string Label
        {
            get
            {
                // Only exactly -1 counts as unassigned and gives an empty label.
                if (ColumnIndex == -1)
                {
                    return string.Empty;
                }
                else if (String.IsNullOrEmpty(HeaderPrefix))
                {
                    return string.Format("[{0}] {1}", ColumnIndex + 1, HeaderText);
                }
                else 
                {
                    // For example, index 2 with prefix "A" and text "Voltage" gives "[3] A:
                    // Voltage"; with no prefix the same column reads "[3] Voltage".
                    return string.Format("[{0}] {1}: {2}", ColumnIndex + 1, HeaderPrefix, HeaderText);
                }
            }
        }
    }
}
