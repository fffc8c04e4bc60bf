using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using BradeLia.Revit.ElementData;
using BradeLia.XMLSettings;
using HangerWorksPro.FormData;
using HangerWorksPro.HangerServices;
using HangerWorksPro.Settings;
using HangerWorksPro.UI;
using HangerWorksPro.ViewModels;
using HangerWorksPro_Revit;
using HangerWorksPro_Revit.HangerPlacement;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Families;

namespace ObroLix.Hangers.Commands
{
    /// <summary>
    /// Hanger Placement and Hanger Setup: places hangers along the selected runs (those of the
    /// active view when nothing is selected) by the quick hanger rule of the command's settings
    /// folder. Setup (a command with a UI), or a first run without a rule, opens QuickHangerDlg
    /// on the rule first; the rule is saved when the dialog asks for it and after placing (the
    /// hanger numbering goes on from where it stopped).
    /// </summary>
    internal class HangerPlacement
    {
        internal const string Title = "Hanger Placement";

        private readonly IBradeliaCommand_Revit _command;

        public HangerPlacement(IBradeliaCommand_Revit command)
        {
            _command = command;
        }

        public Result RunMethod()
        {
            Document doc = _command.Doc;
            var settingsXml = new SettingsXML<QuickHangerSettings>(_command.SettingsFolderPath);
            QuickHangerSettings settings = settingsXml.XMLSettings;

            if (_command.HasUI || settings.QuickHangerRule?.HangerSelection?.Hanger == null)
            {
                var dialog = new QuickHangerDlg(new QuickHanger_ViewModel(settings, GetFormData(doc)));
                dialog.ShowDialog();
                if (dialog.Save || dialog.PlaceHangers)
                    settingsXml.SerializeToXML();
                if (!dialog.PlaceHangers)
                    return Result.Cancelled;
            }

            List<Element> runs = GetRunElements(_command.ActiveUIDoc);
            if (runs.Count == 0)
            {
                TaskDialog.Show(Title, "No pipes, ducts, conduits, cable trays or fabrication straights are selected or in the active view.");
                return Result.Cancelled;
            }

            HangerRule_Settings rule = settings.QuickHangerRule;
            EnsureHangerSettings(doc, _command.SettingsFolderPath);
            HangerPlacementResult result = new HangerPlacementOperator(_command, new MEPElementPool(doc))
                .ExecutePlacement(runs, FindHanger(doc, rule.HangerSelection?.Hanger), rule);
            if (!result.IsSuccess)
            {
                TaskDialog.Show(Title, result.Message);
                return Result.Failed;
            }
            settingsXml.SerializeToXML();
            return Result.Succeeded;
        }

        /// <summary> The hanger settings placement sizes with, read from the settings folder once per document. </summary>
        internal static void EnsureHangerSettings(Document doc, string settingsFolderPath)
        {
            if (!HWPSettingsPool.Instances.ContainsKey(doc))
                HWPSettingsPool.Instances[doc] = new HWPSettingsPool(new SettingsXML<HWPSettings>(settingsFolderPath).XMLSettings);
        }

        /// <summary>
        /// The elements hangers go on: the selected straights (pipes, ducts, conduits, cable trays
        /// and fabrication straights) with their fittings, which join and end the runs, or those of
        /// the active view when nothing is selected.
        /// </summary>
        internal static List<Element> GetRunElements(UIDocument uiDoc)
        {
            Document doc = uiDoc.Document;
            ICollection<ElementId> selected = uiDoc.Selection.GetElementIds();
            IEnumerable<Element> elements = selected.Count > 0
                ? selected.Select(doc.GetElement)
                : new FilteredElementCollector(doc, uiDoc.ActiveView.Id).WhereElementIsNotElementType().ToElements();
            return elements.Where(x => IsRunElement(x) || (x is FamilyInstance && fittingCategories.Contains(x.Category?.BuiltInCategory ?? BuiltInCategory.INVALID))
                || (x is FabricationPart part && !part.IsAHanger())).ToList();
        }

        private static readonly BuiltInCategory[] fittingCategories =
            { BuiltInCategory.OST_PipeFitting, BuiltInCategory.OST_DuctFitting, BuiltInCategory.OST_ConduitFitting, BuiltInCategory.OST_CableTrayFitting };

        internal static bool IsRunElement(Element element)
            => element is MEPCurve || (element is FabricationPart part && part.IsAStraight() && !part.IsAHanger());

        /// <summary>
        /// The hangers a rule can pick: the family types whose family names itself a hanger, by
        /// their full name ("Family: Type").
        /// </summary>
        internal static HangerFormData GetFormData(Document doc)
        {
            return new HangerFormData()
            {
                Hangers = new FilteredElementCollector(doc).OfClass(typeof(FamilySymbol)).Cast<FamilySymbol>()
                    .Where(x => x.FamilyName.IndexOf("Hanger", System.StringComparison.OrdinalIgnoreCase) >= 0)
                    .Select(x => new Hanger_Settings()
                    {
                        Name = BIMProFamilyName.GetFullName(x.FamilyName, x.Name),
                        HangerType = new HangerType() { Name = x.FamilyName, IsFamilyHanger = true },
                    })
                    .OrderBy(x => x.Name).ToList(),
            };
        }

        /// <summary> The family type of the rule's hanger, by its full name; null when the model has none of that name. </summary>
        internal static object FindHanger(Document doc, Hanger_Settings hanger)
        {
            if (hanger?.Name == null)
                return null;
            return new FilteredElementCollector(doc).OfClass(typeof(FamilySymbol)).Cast<FamilySymbol>()
                .FirstOrDefault(x => BIMProFamilyName.GetFullName(x.FamilyName, x.Name) == hanger.Name);
        }
    }
}
