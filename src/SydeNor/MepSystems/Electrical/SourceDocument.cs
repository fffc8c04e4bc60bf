using SydeNor.MepSystems.FeederSchedule;
using System;

namespace SydeNor.MepSystems.Electrical
{
    public class SourceDocument
    {

        public string Name { get; set; }
        /// <summary>
        /// Stored with the source document and written to the project file with it.
        /// </summary>
        public DateTime LastSavedDateTime { get; set; }

        // A map of the individual property names from the excel titles to the fields.  The ConfigurationEditor should
        // be built upon this schema and allow the user to specify which column header from an excel spreadsheet to be
        // filled with the data from this field.  The user can type a column header in the box next to this field on the editor.
        // This is to accommodate varied header spellings from different users.  For example, the main requirements is to
        // calculate a pipe length. In one excel file, this data is contained in a column called 'Pipe_Size' and the next
        // column is 'Pipe_Length'. In another file, the data is contained in 'Size' and 'Length'... Because the user will
        // alter these fields, we need to hard-code a general configuration. An actual instance of the excel data import class
        // will contain a list of mappings like ('Pipe_Size', PipeSize) where PipeSize is the data field.
        public ExcelImportConfiguration Configuration { get; set; }
    }
}
