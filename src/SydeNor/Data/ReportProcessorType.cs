
/*
 * Chooses the report processor: an Excel hanger report or a Word hanger label.
 */
namespace SydeNor.Data
{
    public enum ReportProcessorType
    {
        ExcelHangerReportProcessor,
        WordHangerLabelProcessor
    }
}
