/*
 * Command that opens the report-generation dialog modally and returns Succeeded regardless of how
 * the dialog closes.
 */
using Autodesk.Revit.UI;
using ObroLix.HELPERS;
using BradeLia.Revit.Ribbon;
using ObroLix.HELPERS.Application;

namespace ObroLix.BRATERIO.Revit.Views
{
    public class ReportGeneratorTester : IHangerWorksCommand
    {
        internal override BradeLiaButton Button { get; }
        private protected override Result RunMethod()
        {
            GenerateReportView view = new GenerateReportView();
            view.ShowDialog();
            return Result.Succeeded;
        }
    }
}
