using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using System.Collections.Generic;

namespace SydeNor.MepSystems.Excel
{

    /// <summary>
    /// Caches the index of each shared string it has found or appended, so repeated lookups skip
    /// rescanning the table. The cache sees only changes made through this instance.
    /// </summary>
    class SharedStringManager
    {
        private Dictionary<string, int> foundStrings;
        private SharedStringTable sharedStringTable;

        public SharedStringManager(SharedStringTablePart sharedStringTablePart)
        {
            this.foundStrings = new Dictionary<string, int>();
            this.sharedStringTable = sharedStringTablePart.SharedStringTable;
        }

        /// <summary>
        /// Using the specified shared string table part, gets the index of the current value in the shared string column.  
        /// If the value doesn't exist, it is added to the end of the shared strings file.
        /// </summary>
        /// <param name="value">The value of the shared string to add or retrieve.</param>
        /// <returns>The index of the found or added value.</returns>
        public string GetSharedStringIndex(string value)
        {
            // The cache is checked first. An index recorded earlier stays valid only while no
            // other code inserts or removes items ahead of it.
            if (foundStrings.ContainsKey(value))
                return foundStrings[value].ToString();

            int index = 0;
            SharedStringItem item = sharedStringTable.GetFirstChild<SharedStringItem>();
            while (item != null)
            {
                // Items stored as rich-text runs have no direct Text, so they never match here,
                // and the same value gets appended as a new item.
                if (item.Text != null && item.Text.Text == value)
                {
                    foundStrings[value] = index;
                    return index.ToString();
                }
                item = item.NextSibling<SharedStringItem>();
                index++;
            }
            // add the new value to the shared strings file
            item = new SharedStringItem();
            item.Text = new Text(value);
            sharedStringTable.AppendChild(item);
            foundStrings[value] = index;
            return index.ToString();
        }

        /// <summary>
        /// Walks the table in order and returns null when the index is negative or past the end.
        /// </summary>
        public string GetSharedStringValue(int index)
        {
            int cnt = 0;
            foreach (SharedStringItem item in sharedStringTable)
            {
                if (cnt == index)
                    return GetItemText(item);
                cnt++;
            }
            return null;
        }

        private string GetItemText(SharedStringItem item)
        {
            // Cell value can be referenced directly as a item's text, or as a group of "Runs"; we handle both cases here.  
            if (item.Text != null)
            {
                return item.Text.InnerText;
            }
            else
            {
                string text = string.Empty;
                Run run = item.GetFirstChild<Run>();
                while (run != null)
                {
                    Text t = run.GetFirstChild<Text>();
                    if (t != null)
                        text += t.InnerText;

                    run = run.NextSibling<Run>();
                }
                return text;
            }
        }

        /// <summary>
        /// Returns an empty string rather than null when the cell text is not an integer.
        /// </summary>
        public string GetSharedStringValue(CellValue cellValue)
        {
            int id;
            if (int.TryParse(cellValue.Text, out id))
                return GetSharedStringValue(id);
            return string.Empty;
        }
    }
}
