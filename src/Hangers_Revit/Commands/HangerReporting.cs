using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using BradeLia.XMLSettings;
using MelleVik.MepSystems;
using ObroLix.Hangers.Views;

namespace Hangers_Revit.Commands
{
    /// <summary>
    /// Reports the selected hangers (with nothing selected, those the active view shows): their
    /// names, marks and sizes and the rods and bearers cut for them, in the hanger reporting
    /// dialog, which keeps its column settings per model.
    /// </summary>
    internal class HangerReporting
    {
        private readonly ObroLix.HELPERS.IBradeliaCommand_Revit bradeliaCommand_Revit;

        internal HangerReporting(ObroLix.HELPERS.IBradeliaCommand_Revit bradeliaCommand_Revit)
        {
            this.bradeliaCommand_Revit = bradeliaCommand_Revit;
        }

        internal Result RunHangerReporting()
        {
            Document docActive = bradeliaCommand_Revit.Doc;
            List<Element> hangers = GetHangers(bradeliaCommand_Revit.ActiveUIDoc);
            if (hangers.Count == 0)
            {
                TaskDialog.Show("Hanger Reporting", "No hangers are selected or shown in the active view.");
                return Result.Cancelled;
            }

            var hangerReport = new HangerReport(docActive, hangers);
            var settings = new SettingsXML<HangerReportFormSettings>(Path.Combine(bradeliaCommand_Revit.SettingsFolderPath, "HangerReporting"), bradeliaCommand_Revit.ModelName);
            new ObroLix.Hangers.UI.RunHangerReportingDlg(hangerReport, new HangerRodAndBearerReport(hangerReport), docActive, settings).ShowDialog();
            return Result.Succeeded;
        }

        /// <summary>
        /// The fabrication hangers and hanger families among the selection, or among the active
        /// view's elements when nothing is selected.
        /// </summary>
        internal static List<Element> GetHangers(UIDocument uiDocument)
        {
            Document document = uiDocument.Document;
            IEnumerable<Element> elements = uiDocument.Selection.GetElementIds().Select(document.GetElement);
            if (!elements.Any())
            {
                elements = new FilteredElementCollector(document, document.ActiveView.Id).WhereElementIsNotElementType().ToElements();
            }
            return elements.Where(e => e != null && (HangerAttachment.IsAHanger(e)
                || e is FabricationPart && e.Category?.Id.IntegerValue == (int)BuiltInCategory.OST_FabricationHangers)).ToList();
        }
    }
}
