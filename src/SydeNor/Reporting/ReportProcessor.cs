/*
 * Fills a table in a Word template with report items and manages an Excel shared string table.
 * WordLabelGridProcessor keeps the first row of the template's first table as a pattern, removes
 * all rows, and appends clones of that row. In each clone, every cell takes the next item whose
 * parameter names appear in its text, and cells left over after the items run out are emptied.
 * Each item's border color is applied to tables nested in its cell, and the finished package is
 * validated, with the errors returned as text. SharedStringManager maps strings to their positions
 * in a spreadsheet shared string table and appends new ones.
 */
using System;
using System.IO;
using System.Collections.Generic;
using DocumentFormat.OpenXml.Wordprocessing;
using DocumentFormat.OpenXml.Packaging;
using System.Text;
using System.Linq;
using DocumentFormat.OpenXml.Validation;
using SharedStringTable = DocumentFormat.OpenXml.Spreadsheet.SharedStringTable;
using SharedStringItem = DocumentFormat.OpenXml.Spreadsheet.SharedStringItem;
using CellValue = DocumentFormat.OpenXml.Spreadsheet.CellValue;
namespace SydeNor.Reporting
{
    /// <summary>
    /// Remembers positions it has already looked up, so the table must not be reordered or changed
    /// elsewhere while an instance is in use.
    /// </summary>
    internal class SharedStringManager
    {


        Dictionary<string, int> foundStrings;
        SharedStringTable sharedStringTable;

        public SharedStringManager(SharedStringTablePart sharedStringTablePart)
        {

            foundStrings = new Dictionary<string, int>();
            sharedStringTable = sharedStringTablePart.SharedStringTable;


        }

        /// <summary>
        /// Returns the position as text, the form spreadsheet cells store. Positions count only
        /// SharedStringItem children. For example, with items "a" and "b", asking for "c" appends
        /// it and returns "2", and a repeat call returns "2" from the cache without scanning.
        /// </summary>
        public string GetSharedStringIndex(string value)
        {
            if (foundStrings.ContainsKey(value))
            {
                return foundStrings[value].ToString();
            }
            else
            {
                int count = 0;

                SharedStringItem sharedStringItem = sharedStringTable.GetFirstChild<SharedStringItem>();

                while (sharedStringItem != null)
                {
                    if (sharedStringItem.Text != null && sharedStringItem.Text.Text == value)
                    {
                        foundStrings[value] = count;
                        return count.ToString();
                    }

                    sharedStringItem = sharedStringItem.NextSibling<SharedStringItem>();
                    count += 1;
                }
                sharedStringItem = new SharedStringItem();
                sharedStringItem.Text = new DocumentFormat.OpenXml.Spreadsheet.Text(value);
                sharedStringTable.AppendChild(sharedStringItem);
                foundStrings[value] = count;
                return count.ToString();
            }

        }

        public string GetSharedStringValue(int index)
        {
            int currindex = 0;
            foreach (SharedStringItem item in sharedStringTable)
            {
                if (currindex == index)
                {
                    // Rich-text items have no direct Text child, so the combined inner text of all
                    // their runs is returned instead.
                    return item.Text != null ? item.Text.InnerText : item.InnerText;

                }
                currindex += 1;
            }
            // An index past the end of the table returns null.
            return null;
        }

        public string GetSharedStringValue(CellValue cellValue)
        {
            int i;
            if (int.TryParse(cellValue.Text, out i))
            {
                return GetSharedStringValue(i);
            }

            // A cell value that is not a number yields an empty string rather than null.
            return string.Empty;
        }
    }




    /// <summary>
    /// Builds a label/report grid document from a Word template.
    /// </summary>
    public class WordLabelGridProcessor : WordTemplateProcessor
    {
        #region WordLabelGridProcessor Members

        /// <summary>
        /// Throws when the template is null or the set holds no lists; only the first list in the
        /// set is used.
        /// </summary>
        public override byte[] ProcessReportTemplateBytes(byte[] reportTemplate, Dictionary<string, List<ReportItem>> reportItemSet, out string validationErrors)
        {

            if (reportTemplate == null)
            {
                throw new ArgumentNullException("reportTemplate");
            }

            if (reportItemSet == null || reportItemSet.Values.Count == 0)
            {
                throw new ArgumentNullException("reportItemSet is null or empty");
            }

            List<ReportItem> reportItems = reportItemSet.Values.First();

            validationErrors = null;
            using (var ms = new MemoryStream())
            {

                // The template is copied into an expandable stream because the document is opened
                // for editing and may grow beyond the template's size.
                ms.Write(reportTemplate, 0, reportTemplate.Length);

                using (WordprocessingDocument wordDoc = WordprocessingDocument.Open(ms, true))
                {

                    Table table = wordDoc.MainDocumentPart.Document.Body.GetFirstChild<Table>();
                    TableRow row = table.GetFirstChild<TableRow>();
                    // The first row is kept as the pattern before all rows, including that one,
                    // are removed.
                    table.RemoveAllChildren<TableRow>();

                    int reportItemCount = 0;
                    // Each cloned row consumes at least one item only when a cell matches or is
                    // blanked; a row whose cells find no placeholder moves past that item.
                    while (reportItemCount < reportItems.Count)
                    {
                        int countBeforeRow = reportItemCount;
                        table.Append(CloneTableRow(row, reportItems, ref reportItemCount));
                        if (reportItemCount == countBeforeRow)
                        {
                            reportItemCount++;
                        }
                    }

                    // Records the current Windows user name as the last modifier.
                    wordDoc.PackageProperties.LastModifiedBy = Environment.UserName;
                    OpenXmlValidator validator = new OpenXmlValidator();
                    StringBuilder validationErrorStringBuilder = new StringBuilder();
                    try
                    {
                        // Each error adds a line holding its description and XPath. An exception
                        // during validation is swallowed, and the lines gathered so far are kept.
                        foreach (ValidationErrorInfo error in validator.Validate(wordDoc))
                        {
                            validationErrorStringBuilder.AppendFormat("{0} {1}", error.Description, error.Path.XPath);
                            validationErrorStringBuilder.AppendLine();
                        }
                    }
                    catch
                    {
                    }

                    validationErrors = validationErrorStringBuilder.ToString();
                    wordDoc.Close();
                }
                // The stream is read only after the document has been disposed, so everything the
                // document saved is in it.
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Walks the clone's cells in order and advances itemIndex past each item a cell consumes.
        /// For example, with five items and a pattern row of three matching cells, the first row
        /// takes items 0–2; the second row takes items 3 and 4, and its third cell is emptied.
        /// </summary>
        TableRow CloneTableRow(TableRow row, List<ReportItem> reportItems, ref int itemIndex)
        {
            TableRow newRow = row.Clone() as TableRow;
            TableCell cell = newRow.GetFirstChild<TableCell>();
            while (cell != null)
            {
                ReportItem reportItem = null;
                if (itemIndex < reportItems.Count)
                {
                    reportItem = reportItems[itemIndex];
                }

                if (SetTableCellContentsFromItem(cell, reportItem))
                {
                    itemIndex++;
                }

                cell = cell.NextSibling<TableCell>();
            }

            return newRow;
        }

        /// <summary>
        /// Returns true when the item was used up. An absent item empties the cell, keeping its
        /// properties and adding an empty paragraph, since a Word table cell needs one.
        /// </summary>
        bool SetTableCellContentsFromItem(TableCell cell, ReportItem item)
        {
            bool didFindWord = false;
            if (item == null)
            {
                TableCellProperties props = cell.GetFirstChild<TableCellProperties>();
                cell.RemoveAllChildren();
                cell.AppendChild(props);
                cell.AppendChild(new Paragraph());

                return true;
            }

            foreach (Run run in cell.Descendants<Run>())
            {
                Text text = run.GetFirstChild<Text>();
                if (text != null)
                {
                    // Within one run, only the first key found in its text is replaced, in all its
                    // occurrences. A placeholder split across runs does not match, and other keys
                    // in the same run stay as they are.
                    foreach (string key in item.Parameters.Keys)
                    {
                        if (text.Text.Contains(key))
                        {
                            // A null parameter value removes the placeholder text.
                            if (item.Parameters[key] == null)
                            {
                                text.Text = text.Text.Replace(key, "");
                            }
                            else
                            {
                                text.Text = text.Text.Replace(key, item.Parameters[key].ToString());
                            }
                            didFindWord = true;
                            break;
                        }
                    }
                }
            }

            // The border color is applied whether or not any placeholder matched.
            SetBorderColor(cell, item.BorderRgbColor);

            return didFindWord;
        }
        #endregion WordLabelGridProcessor Members
    }

    /// <summary>
    /// Contains objects and methods that are common to Word documents.
    /// </summary>
    public abstract class WordTemplateProcessor : BaseTemplateProcessor
    {
        #region WordTemplateProcessor Members

        internal void SetBorderColor(TableCell cell, string rgbColor)
        {
            // Only a table nested directly in the cell is recolored; a cell without one, or a null
            // color, is left unchanged.
            Table cellTable = cell.GetFirstChild<Table>();
            if (cellTable != null && rgbColor != null)
            {
                TableBorders borders = cellTable.GetFirstChild<TableProperties>().GetFirstChild<TableBorders>();
                if (borders != null)
                {
                    BorderType borderType = borders.GetFirstChild<BorderType>();
                    while (borderType != null)
                    {
                        SetBorderColor(borderType, rgbColor);
                        borderType = borderType.NextSibling<BorderType>();
                    }
                }
            }
        }

        internal void SetBorderColor(BorderType borderType, string rgbColor)
        {
            if (borderType != null)
            {
                borderType.Color = rgbColor;
                // The theme attributes are removed because in WordprocessingML a theme color takes
                // precedence over the explicit color set above.
                borderType.RemoveAttribute("themeColor", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                borderType.RemoveAttribute("themeShade", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            }
        }
        #endregion WordTemplateProcessor Members
    }
}
