/*
 * Provides the shared machinery that report sections use to turn a Word template into a filled
 * document. Subclasses load template bytes with ReadAllBytes, open them as a
 * WordprocessingDocument, and then call the token methods. Each of those methods turns a property
 * name and its declaring object into placeholder text by reading the property's
 * ReportTokenAttribute through reflection. It then replaces that text, or removes the table rows
 * or tables that hold it. Replacing text inside a table cell also copies the cell's width into the
 * table grid, image parts can be overwritten with a file's bytes, and header and footer text is
 * replaced in the first part holding a given token.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using BradeLia.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace MelleVik.HELPERS.Reports.EngineeringReport
{
    /// <summary>
    /// Base for each report section; the only state it holds is the ConsiderSeismic flag, and every
    /// helper works on the Open XML element passed to it.
    /// </summary>
    internal abstract class SectionBase
    {
        public bool ConsiderSeismic { get; set; }

        protected SectionBase() { }

        /// <summary>
        /// Returns the bytes of a complete Word document for this section; the subclasses shown
        /// build it from a template file and return the edited package.
        /// </summary>
        public abstract byte[] BuildSectionData();

        protected byte[] ReadAllBytes(string templateFilePath)
        {
            // A missing template fails here with the path as the exception message, before any
            // stream is opened.
            if (!File.Exists(templateFilePath))
                throw new FileNotFoundException(templateFilePath);

            // FileShare.ReadWrite lets the template be read even while another process holds it
            // open for writing.
            using (var fileStream = new FileStream(templateFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                // The whole file is read into one buffer sized from the stream length.
                byte[] stream = new byte[fileStream.Length];
                fileStream.Read(stream, 0, (int)fileStream.Length);
                fileStream.Close();
                return stream;
            }
        }

        #region Token access methods
        /// <summary>
        /// Resolves a property to its placeholder text: the named public property is looked up on
        /// the runtime type of o, and the Token of its ReportTokenAttribute is returned. An empty
        /// name, a null object or an unknown property yields an empty string, while a property
        /// without the attribute yields null.
        /// </summary>
        protected string GetReportToken(string propertyName, object o)
        {
            if (!string.IsNullOrEmpty(propertyName) && o != null)
            {
                PropertyInfo propertyInfo = o.GetType().GetProperty(propertyName);
                if (propertyInfo != null)
                    return propertyInfo.GetCustomAttribute<ReportTokenAttribute>()?.Token;
            }

            return string.Empty;
        }

        protected Footer GetFooterContainingToken(MainDocumentPart mainDocumentPart, string token)
        {
            // Picks the first footer part, in package order, that has any Text element containing
            // the token; returns null when none has it, which ReplaceTextWithValue then ignores.
            FooterPart footerPart = mainDocumentPart.FooterParts.FirstOrDefault(x => x.Footer.Descendants<Text>().Any(t => t.Text.Contains(token)));
            if (footerPart != null)
                return footerPart.Footer;

            return null;
        }

        protected Header GetHeaderContainingToken(MainDocumentPart mainDocumentPart, string token)
        {
            // Same search as for footers, run over the header parts.
            HeaderPart headerPart = mainDocumentPart.HeaderParts.FirstOrDefault(x => x.Header.Descendants<Text>().Any(t => t.Text.Contains(token)));
            if (headerPart != null)
                return headerPart.Header;

            return null;
        }

        /// <summary>
        /// Replaces every occurrence of token in each Text element under element, so a token is
        /// only found when it sits wholly inside one Text element. A null element is a no-op, which
        /// lets header and footer lookups that found nothing be passed straight in.
        /// </summary>
        protected void ReplaceTextWithValue(OpenXmlElement element, string token, string value, bool resetWidthOnTableCell = true)
        {
            if(element != null)
            {
                foreach (var item in element.Descendants<Text>().Where(x => x.Text.Contains(token)))
                {
                    item.Text = item.Text.Replace(token, value);
                    // By default the enclosing cell's width is pushed into the table grid after
                    // each replacement.
                    if (resetWidthOnTableCell)
                        ResetWidthIfParentIsTableCell(item);
                }
            }
        }

        /// <summary>
        /// Copies the width of the cell holding item into the matching GridColumn of its table, so
        /// the grid agrees with the cell. Nothing changes when the text is not in a cell, the cell
        /// has no TableCellWidth, or the table has no TableGrid. For example, text in the third
        /// cell of a row sets the width of the third gridCol.
        /// </summary>
        private void ResetWidthIfParentIsTableCell(Text item)
        {
            TableCell cell = item.Ancestors<TableCell>().FirstOrDefault();
            TableCellWidth width = cell?.TableCellProperties?.Descendants<TableCellWidth>().FirstOrDefault();

            if (width != null)
            {
                TableGrid grid = cell.Ancestors<Table>().FirstOrDefault()?.Descendants<TableGrid>().FirstOrDefault();

                if (grid != null)
                {
                    // -1 means the cell was not found in its row, and the grid is left alone.
                    int cellIndex = GetCellIndex(cell);

                    if (cellIndex >= 0)
                    {
                        int counter = 0;

                        // Walks the grid columns in order until it reaches the one at cellIndex;
                        // when there are fewer columns than that index, nothing is set.
                        foreach (var gridColumn in grid.Descendants<GridColumn>())
                        {
                            if (counter == cellIndex)
                            {
                                gridColumn.Width = width.Width;
                                break;
                            }

                            counter++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Zero-based position of cell among the cells under its nearest row, compared by
        /// reference; -1 if it is not among them.
        /// </summary>
        private int GetCellIndex(TableCell cell)
        {
            var row = cell.Ancestors<TableRow>().First();

            int counter = 0;
            foreach (var item in row.Descendants<TableCell>())
            {
                if (item == cell)
                    return counter;

                counter++;
            }

            return -1;
        }
        #endregion

        #region Table methods

        /// <summary>
        /// Finds the first Table in a OpenXmlElement collection containing the ReportTokenAttribute
        /// </summary>
        /// <param name="element">Collection to search within</param>
        /// <param name="propertyName">Name of the property with the ReportTokenAttribute</param>
        /// <param name="o">Object declaring the property</param>
        protected Table FindFirstTableContainingToken(OpenXmlElement element, string propertyName, object o)
        {
            // First table in document order whose text contains the token; null if none does.
            string token = GetReportToken(propertyName, o);
            foreach (var tableItem in element.Descendants<Table>())
            {
                if (tableItem.Descendants<Text>().Any(x => x.Text.Contains(token)))
                    return tableItem;
            }
            return null;
        }

        /// <summary>
        /// Finds the first TableRow in a Table containing the ReportTokenAttribute
        /// </summary>
        /// <param name="table">The table to search within</param>
        /// <param name="propertyName">Name of the property with the ReportTokenAttribute</param>
        /// <param name="o">Object declaring the property</param>
        protected TableRow FindFirstRowContainingToken(Table table, string propertyName, object o)
        {
            string token = GetReportToken(propertyName, o);
            foreach (var tableRow in table.Descendants<TableRow>())
            {
                if (tableRow.Descendants<Text>().Any(x => x.Text.Contains(token)))
                    return tableRow;
            }

            return null;
        }

        /// <summary>
        /// Removes a TableRow in a OpenXmlElement containing the ReportTokenAttribute
        /// </summary>
        /// <param name="element">Collection to search within</param>
        /// <param name="propertyName">Name of the property with the ReportTokenAttribute</param>
        /// <param name="o">Object declaring the property</param>
        protected void RemoveTableRowContainingToken(OpenXmlElement element, string propertyName, object o)
        {
            // The token comes from the property's attribute, and removal then follows the
            // text-based rules of RemoveTableRowContainingText.
            string token = GetReportToken(propertyName, o);
            RemoveTableRowContainingText(element, token);
        }

        /// <summary>
        /// Works like RemoveTableRowContainingText, but matches each row's whole trimmed InnerText
        /// against regEx, so a pattern can test text that is split across several Text elements.
        /// </summary>
        protected void RemoveTableRowMatchingRegularExpression(OpenXmlElement element, Regex regEx)
        {
            foreach (var tableItem in element.Descendants<Table>())
            {
                // Rows are gathered first and removed afterwards, because removing them during the
                // Descendants walk would disturb the enumeration.
                List<TableRow> removalList = new List<TableRow>();
                foreach (var tableRow in tableItem.Descendants<TableRow>())
                {
                    if (regEx.IsMatch(tableRow.InnerText.Trim()))
                        removalList.Add(tableRow);
                }

                if (removalList.Any())
                {
                    foreach (var tableRow in removalList)
                        tableRow.Remove();

                    // Only the first table with a matching row is changed; later tables are left
                    // as they are even if they match.
                    return;
                }
            }
        }

        /// <summary>
        /// Removes the TableRows containing the given text from the first Table in a OpenXmlElement that has any
        /// </summary>
        /// <param name="element">Collection to search within</param>
        /// <param name="text">Text to search for</param>
        protected void RemoveTableRowContainingText(OpenXmlElement element, string text)
        {
            foreach (var tableItem in element.Descendants<Table>())
            {
                // Rows are collected before removal for the same reason as in the
                // regular-expression variant.
                List<TableRow> removalList = new List<TableRow>();
                foreach (var tableRow in tableItem.Descendants<TableRow>())
                {
                    if (tableRow.Descendants<Text>().Any(x => x.Text.Contains(text)))
                        removalList.Add(tableRow);
                }

                if (removalList.Any())
                {
                    foreach (var tableRow in removalList)
                        tableRow.Remove();

                    return;
                }
            }
        }

        protected void RemoveTablesContainingToken(OpenXmlElement element, string propertyName, object o)
        {
            string token = GetReportToken(propertyName, o);
            RemoveTablesContainingText(element, token);
        }

        protected void RemoveTablesContainingText(OpenXmlElement element, string text)
        {
            // ToList takes a snapshot of the matching tables before any is removed, so every
            // matching table goes, unlike the row methods, which stop at the first table.
            foreach (var tableItem in element.Descendants<Table>().Where(x => x.Descendants<Text>().Any(t => t.Text.Contains(text))).ToList())
                tableItem.Remove();
        }
        #endregion

        /// <summary>
        /// A null value removes the row carrying the token; otherwise the number is written with
        /// two decimals, so 3.14159 becomes 3.14.
        /// </summary>
        protected void SetTextOrRemoveRowForNullValue(OpenXmlElement element, string propertyName, object o, double? value)
        {   
            if (value.HasValue)
                ReplaceTokenWithValue(element, propertyName, o, value.Value, 2);
            else
                RemoveTableRowContainingToken(element, propertyName, o);
        }

        #region Image methods

        protected void ReplaceFirstImagePartContents(MainDocumentPart mainDocumentPart, string imageFilePath)
        {
            ReplaceImagePartContents(mainDocumentPart, imageFilePath, 0);
        }

        /// <summary>
        /// Overwrites the bytes of the image part at imagePartIndex, counted in the order
        /// GetPartsOfType returns them, so the drawings that refer to that part show the new
        /// picture. An empty path, an index past the last part or a missing file leaves the
        /// template image unchanged.
        /// </summary>
        protected void ReplaceImagePartContents(MainDocumentPart mainDocumentPart, string imageFilePath, int imagePartIndex)
        {
            if (!string.IsNullOrEmpty(imageFilePath))
            {
                var imagePart = GetImagePartAtIndex(mainDocumentPart, imagePartIndex);
                if (imagePart != null)
                {
                    // Read or write failures are logged and swallowed, so report building carries
                    // on with the old image.
                    try
                    {
                        if (File.Exists(imageFilePath))
                        {
                            using (var fileStream = new FileStream(imageFilePath, FileMode.Open))
                                imagePart.FeedData(fileStream);
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Instance.Error(ex);                     
                    }
                }
            }
        }

        private static ImagePart GetImagePartAtIndex(MainDocumentPart mainDocumentPart, int imagePartIndex)
        {
            List<ImagePart> imageParts = mainDocumentPart.GetPartsOfType<ImagePart>().ToList();
            // An index equal to or beyond the count gives null instead of throwing.
            if(imageParts.Count > imagePartIndex)
                return imageParts[imagePartIndex];

            return null;
        }
        #endregion

        #region Token replacement methods
        /// <summary>
        /// A null or empty token, as from an unknown property or one without the attribute, means
        /// nothing is replaced.
        /// </summary>
        protected void ReplaceTokenWithValue(OpenXmlElement element, string propertyName, object o, string value)
        {
            string token = GetReportToken(propertyName, o);
            if (!string.IsNullOrEmpty(token))
                ReplaceTextWithValue(element, token, value);
        }

        protected void ReplaceTokenWithValue(OpenXmlElement element, string propertyName, object o, DateTime value)
        {
            // The short date format follows the current culture.
            ReplaceTokenWithValue(element, propertyName, o, value.ToShortDateString());
        }

        protected void ReplaceTokenWithValue(OpenXmlElement element, string propertyName, object o, DateTime? value)
        {
            if (value.HasValue)
            {
                // A value equal to 1900-01-01 prints as NA, any other date prints in short date
                // form, and null prints as empty text.
                if (DateTime.Compare(value.Value, new DateTime(1900, 1, 1)) != 0)
                    ReplaceTokenWithValue(element, propertyName, o, value.Value.ToShortDateString());
                else
                    ReplaceTokenWithValue(element, propertyName, o, "NA");
            }
            else
                ReplaceTokenWithValue(element, propertyName, o, string.Empty);
        }

        /// <summary>
        /// double.MaxValue prints as NA. Other values are rounded and formatted with group
        /// separators under the current culture, so 1234.567 with two decimals gives 1,234.57 in an
        /// English culture.
        /// </summary>
        protected void ReplaceTokenWithValue(OpenXmlElement element, string propertyName, object o, double value, int decimalPlaces = 2)
        {
            string stringValue = "NA";
            if (value != double.MaxValue)
                stringValue = Math.Round(value, decimalPlaces).ToString("N" + decimalPlaces.ToString());

            ReplaceTokenWithValue(element, propertyName, o, stringValue);
        }

        protected void ReplaceTokenWithValue(OpenXmlElement element, string propertyName, object o, int value)
        {
            ReplaceTokenWithValue(element, propertyName, o, value.ToString());
        }

        /// <summary>
        /// Only the first header part holding the token is edited; the same token in other headers
        /// stays.
        /// </summary>
        protected void SetHeaderText(MainDocumentPart mainDocumentPart, string token, string value)
        {
            Header header = GetHeaderContainingToken(mainDocumentPart, token);
            ReplaceTextWithValue(header, token, value);
        }

        protected void SetFooterText(MainDocumentPart mainDocumentPart, string token, string value)
        {
            Footer footer = GetFooterContainingToken(mainDocumentPart, token);
            ReplaceTextWithValue(footer, token, value);
        }
        #endregion

        #region Other Methods
        /// <summary>
        /// Removes the SectionProperties element that is a direct child of body, if there is one;
        /// section properties nested inside paragraphs are untouched.
        /// </summary>
        protected void RemoveSectionBreak(Body body)
        {
            body.GetFirstChild<SectionProperties>()?.Remove();
        }
        #endregion
    }
}
