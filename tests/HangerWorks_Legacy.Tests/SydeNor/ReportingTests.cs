/*
 * Tests the report builders on Open XML documents made in memory or taken from the resource
 * assembly. Word merges are checked by reading paragraph text back. Label grids are checked by
 * reading the cells of the first table in the output file. Excel reports are checked by opening
 * the produced workbook and resolving cell text through its shared string table. The last test
 * runs under a German culture to check that weights still carry a decimal point.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using W = DocumentFormat.OpenXml.Wordprocessing;
using SydeNor.MepSystems.Excel;
using SydeNor.Reporting;
using Xunit;
using Resources = BIM_Resources_HW.Properties.Resources;

namespace HangerWorks_Legacy.Tests.SydeNor
{
    public class ReportingTests
    {
        /// <summary>
        /// Builds a minimal docx in memory with one paragraph per string. The document is disposed
        /// before ToArray so that its parts have been written to the stream.
        /// </summary>
        static byte[] Docx(params string[] paragraphs)
        {
            using (var ms = new MemoryStream())
            {
                using (var doc = WordprocessingDocument.Create(ms, DocumentFormat.OpenXml.WordprocessingDocumentType.Document))
                {
                    doc.AddMainDocumentPart().Document = new W.Document(new W.Body(paragraphs.Select(p => new W.Paragraph(new W.Run(new W.Text(p))))));
                }
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Returns the text of every paragraph in body order, opening the bytes read-only.
        /// </summary>
        static List<string> Paragraphs(byte[] docx)
        {
            using (var doc = WordprocessingDocument.Open(new MemoryStream(docx), false))
            {
                return doc.MainDocumentPart.Document.Body.Descendants<W.Paragraph>().Select(p => p.InnerText).ToList();
            }
        }

        [Fact]
        public void MergeAppendsEachSectionAfterTheReportSoFar()
        {
            // The second argument is the report so far. The result reads Cover then Title, so the
            // first argument is appended after it.
            var report = MergeTool.MergeWordDocuments(Docx("Title"), Docx("Cover"));
            // The null entry in the list is skipped, and the other sections keep their order after
            // the existing content.
            report = MergeTool.MergeWordDocuments(new List<byte[]> { Docx("Section A"), null, Docx("Section B") }, report);

            Assert.Equal(new[] { "Cover", "Title", "Section A", "Section B" }, Paragraphs(report));
            Assert.True(MergeTool.ValidateDocumentBytes(report));
            // With nothing to add, whether null or an empty list, the very same array instance
            // comes back.
            Assert.Same(report, MergeTool.MergeWordDocuments((byte[])null, report));
            Assert.Same(report, MergeTool.MergeWordDocuments(new List<byte[]>(), report));
        }

        [Fact]
        public void LabelsFillTheTemplateGridAndBlankTheCellsLeftOver()
        {
            // The template is copied from resources into a random temp folder. The output path
            // points into an "out" subfolder that the test does not create.
            var dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            var template = Path.Combine(dir, "SmallLabel2x10Template.docx");
            Directory.CreateDirectory(dir);
            File.WriteAllBytes(template, Resources.SmallLabel2x10Template);
            // Only H-2 gets border colour FF0000, and [Size] is null on every item.
            var items = new[] { "H-1", "H-2", "H-3" }.Select(mark => new ReportItem
            {
                BorderRgbColor = mark == "H-2" ? "FF0000" : null,
                Parameters = { ["[Mark]"] = mark, ["[Level]"] = "L1", ["[Size]"] = null }
            }).ToList();

            var output = Path.Combine(dir, "out", "Labels.docx");
            new WordLabelGridProcessor().ProcessReportTemplateFile(template, output, new Dictionary<string, List<ReportItem>> { ["Labels"] = items }, out string errors);

            Assert.Equal(string.Empty, errors);
            using (var doc = WordprocessingDocument.Open(output, false))
            {
                var rows = doc.MainDocumentPart.Document.Body.GetFirstChild<W.Table>().Elements<W.TableRow>().ToList();
                // Three labels in two columns fill two rows, so the fourth cell has no label and
                // must be empty.
                Assert.Equal(2, rows.Count);
                var cells = rows.SelectMany(r => r.Elements<W.TableCell>()).ToList();
                Assert.Contains("Mark: H-1", cells[0].InnerText);
                Assert.Contains("Level: L1", cells[2].InnerText);
                // With [Size] null the cell reads "Size: Rod Dia", and [Elevation], which no item
                // supplies, stays as written in the template.
                Assert.Contains("Size: Rod Dia", cells[2].InnerText);
                Assert.Contains("Elevation: [Elevation]", cells[2].InnerText);
                Assert.Equal(string.Empty, cells[3].InnerText);
                // Only H-2's cell gets a colour on its top border; H-1's top border has none.
                Assert.Equal("FF0000", cells[1].Descendants<W.TopBorder>().Single().Color.Value);
                Assert.Null(cells[0].Descendants<W.TopBorder>().Single().Color);
            }
            Directory.Delete(dir, true);
        }

        [Fact]
        public void WeightReportAddsARowPerItemUnderTheRenamedHeaders()
        {
            var processor = new ExcelTableProcessor();
            // Twelve headers match the table's twelve columns. The second is renamed to "System
            // Type" before being set as overrides for the Weight table.
            var headers = new[] { "Unique ID", "System", "Family", "Fitting", "Material", "Trade Size (in)", "Width (in)", "Height (in)", "Wrap Thickness (in)", "Part Weight (lbs)", "Fill Weight (lbs)", "Total Weight (lbs)" };
            headers[1] = "System Type";
            processor.SetColumnHeaderNameOverrides("Weight", headers);
            var items = new List<ReportItem>
            {
                new ReportItem { Parameters = { ["Unique ID"] = "101", ["System Type"] = "Pipe", ["Total Weight (lbs)"] = 12.5 } },
                new ReportItem { Parameters = { ["Unique ID"] = "102", ["Total Weight (lbs)"] = 3 } },
            };

            // The extra "Missing" entry adds no sheet: the output keeps a single sheet with a
            // single table.
            var report = processor.ProcessReportTemplateBytes(Resources.Report, new Dictionary<string, List<ReportItem>> { ["Weight"] = items, ["Missing"] = items }, out _);

            using (var doc = SpreadsheetDocument.Open(new MemoryStream(report), false))
            {
                var wb = doc.WorkbookPart;
                var strings = wb.SharedStringTablePart.SharedStringTable.Elements<SharedStringItem>().Select(s => s.InnerText).ToList();
                var sheet = (WorksheetPart)wb.GetPartById(wb.Workbook.Sheets.Elements<Sheet>().Single().Id);
                var table = sheet.TableDefinitionParts.Single().Table;
                // One header row plus two items gives rows 1 to 3, and twelve columns give A to L.
                Assert.Equal("A1:L3", table.Reference.Value);
                Assert.Equal("System Type", table.TableColumns.Elements<TableColumn>().ElementAt(1).Name.Value);

                var rows = sheet.Worksheet.GetFirstChild<SheetData>().Elements<Row>().ToList();
                Assert.Equal(3, rows.Count);
                // Shared-string cells hold an index into the table read above, while other cells
                // hold their value directly.
                string Text(Cell c) => c.DataType?.Value == CellValues.SharedString ? strings[int.Parse(c.CellValue.Text)] : c.CellValue.Text;
                Assert.Equal("System Type", Text(rows[0].Elements<Cell>().ElementAt(1)));
                var first = rows[1].Elements<Cell>().ToList();
                Assert.Equal(12, first.Count);
                // Item 101 has no Family value, yet its row still has all twelve cells, with an
                // empty text in the Family column.
                Assert.Equal(new[] { "101", "Pipe", "" }, first.Take(3).Select(Text));
                // The total weight is written to column L as a number cell with text 12.5.
                Assert.Equal("L2", first[11].CellReference.Value);
                Assert.Equal(CellValues.Number, first[11].DataType.Value);
                Assert.Equal("12.5", first[11].CellValue.Text);
                Assert.Equal("3", Text(rows[2].Elements<Cell>().Last()));
            }
        }

        [Fact]
        public void WeightsKeepTheirDecimalPointUnderACommaCultureWithRichTextInTheTemplate()
        {
            byte[] template;
            // The template is copied into a writable stream and given one rich-text shared string.
            // Disposing the document before ToArray writes that change into the bytes.
            using (var ms = new MemoryStream())
            {
                ms.Write(Resources.Report, 0, Resources.Report.Length);
                using (var doc = SpreadsheetDocument.Open(ms, true))
                {
                    doc.WorkbookPart.SharedStringTablePart.SharedStringTable.AppendChild(new SharedStringItem(new Run(new Text("Note"))));
                }
                template = ms.ToArray();
            }
            // The thread culture is switched to de-DE, whose decimal separator is a comma, and
            // restored in finally.
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var items = new List<ReportItem> { new ReportItem { Parameters = { ["Unique ID"] = "101", ["Total Weight (lbs)"] = 12.5 } } };
                var report = new ExcelTableProcessor().ProcessReportTemplateBytes(template, new Dictionary<string, List<ReportItem>> { ["Weight"] = items }, out _);

                using (var doc = SpreadsheetDocument.Open(new MemoryStream(report), false))
                {
                    var weight = doc.WorkbookPart.WorksheetParts.Single().Worksheet.Descendants<Row>().ElementAt(1).Elements<Cell>().Last();
                    // The cell text keeps the point under de-DE, and CreateFromCell reads the cell
                    // back as 12.5.
                    Assert.Equal("12.5", weight.CellValue.Text);
                    Assert.Equal(12.5, ExcelCellData.CreateFromCell(null, weight, null).Data);
                }
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
