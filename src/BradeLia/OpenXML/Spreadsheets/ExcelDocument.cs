/*
 * Indexes an open spreadsheet package's worksheets by sheet name once, when constructed; the
 * WorksheetPart looked up is what GetDataTableFromExcel reads.
 */
using System.Collections.Generic;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;

namespace BradeLia.OpenXML.Spreadsheets
{
    /// <summary> An open .xlsx document; Workbook gives its worksheets by sheet name. </summary>
    public class ExcelDocument
    {
        public ExcelDocument(SpreadsheetDocument document)
        {
            WorkbookPart workbookPart = document.WorkbookPart;
            // Each key is a sheet's name, and each value is the part that the sheet's relationship
            // Id points to.
            Workbook = workbookPart.Workbook.Sheets.Elements<Sheet>()
                                   .ToDictionary(x => x.Name.Value, x => (WorksheetPart)workbookPart.GetPartById(x.Id.Value));
        }

        public IReadOnlyDictionary<string, WorksheetPart> Workbook { get; }
    }
}
