/*
 * Places hangers one at a time where the user picks on runs, under a hanger rule read from and
 * saved to the "Single" settings file of the command's folder. The dialog runs first when the
 * command has a UI or the rule names no hanger, and closing it without asking to place ends the
 * command. The rule's family type is then looked up and the document's hanger settings loaded.
 * Each pick is brought onto the run's axis and handed to one placement operator, which is reused
 * across picks. The loop ends on Escape or on the first failed placement.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using BradeLia.Revit.ElementData;
using BradeLia.XMLSettings;
using HangerWorksPro.Settings;
using HangerWorksPro.UI;
using HangerWorksPro.ViewModels;
using HangerWorksPro_Revit;
using HangerWorksPro_Revit.HangerPlacement;
using ObroLix.HELPERS;

namespace ObroLix.Hangers.Commands
{
    /// <summary>
    /// Single Hanger Placement: the user picks points on runs until Escape, and a hanger of the
    /// single hanger rule goes at each (on the picked run's axis). The rule is kept apart from the
    /// quick hanger rule ("Single" settings file); a first run without one opens
    /// QuickHangerSingleDlg on it.
    /// </summary>
    internal class SingleHangerPlacement
    {
        internal const string Title = "Single Hanger Placement";

        private readonly IBradeliaCommand_Revit _command;

        public SingleHangerPlacement(IBradeliaCommand_Revit command)
        {
            _command = command;
        }

        public Result RunMethod()
        {
            Document doc = _command.Doc;
            UIDocument uiDoc = _command.ActiveUIDoc;
            var settingsXml = new SettingsXML<QuickHangerSettings>(_command.SettingsFolderPath, "Single");
            QuickHangerSettings settings = settingsXml.XMLSettings;

            // Save alone writes the rule but still returns Cancelled; asking to place also writes
            // it, before any hanger goes in.
            if (_command.HasUI || settings.QuickHangerRule?.HangerSelection?.Hanger == null)
            {
                var dialog = new QuickHangerSingleDlg(new QuickHangerSingle_ViewModel(settings, HangerPlacement.GetFormData(doc)));
                dialog.ShowDialog();
                if (dialog.Save || dialog.PlaceHangers)
                    settingsXml.SerializeToXML();
                if (!dialog.PlaceHangers)
                    return Result.Cancelled;
            }

            HangerRule_Settings rule = settings.QuickHangerRule;
            // Null when no family type in the model has the rule's full name; it is passed on to
            // the operator as is.
            object hanger = HangerPlacement.FindHanger(doc, rule.HangerSelection?.Hanger);
            HangerPlacement.EnsureHangerSettings(doc, _command.SettingsFolderPath);
            var placementOperator = new HangerPlacementOperator(_command, new MEPElementPool(doc));
            // Counts hangers, not picks: each pick adds result.Hangers.Count.
            int placed = 0;
            while (true)
            {
                Reference picked;
                try
                {
                    // Only MEPCurves and non-hanger fabrication straights can be picked; fittings,
                    // which GetRunElements takes, cannot.
                    picked = uiDoc.Selection.PickObject(ObjectType.PointOnElement, new RunElementFilter(), "Pick a point on a run for the hanger, Esc to finish");
                }
                catch (Autodesk.Revit.Exceptions.OperationCanceledException)
                {
                    break;
                }
                Element run = doc.GetElement(picked);
                XYZ point = GetPointOnRun(run, picked.GlobalPoint);
                HangerPlacementResult result = placementOperator.ExecuteSinglePlacement(new List<Element> { run }, hanger, rule, run.Id, point);
                if (!result.IsSuccess)
                {
                    TaskDialog.Show(Title, result.Message);
                    // A failure ends the loop; hangers already placed stay, and the command still
                    // returns Succeeded if any were placed.
                    break;
                }
                placed += result.Hangers.Count;
            }
            // Written only when something was placed, so Escape at the first pick leaves the file
            // as the dialog left it.
            if (placed > 0)
                settingsXml.SerializeToXML();
            return placed > 0 ? Result.Succeeded : Result.Cancelled;
        }

        /// <summary> The picked point brought onto the run's axis (a run without an axis keeps the point). </summary>
        internal static XYZ GetPointOnRun(Element run, XYZ picked)
        {
            if (picked == null || !(run?.Location is LocationCurve location))
                return picked;
            // Projects onto the bounded curve: a run from (0,0,0) to (10,0,0) picked at
            // (3,0.2,0.1) gives (3,0,0).
            return location.Curve.Project(picked)?.XYZPoint ?? picked;
        }

        private class RunElementFilter : ISelectionFilter
        {
            public bool AllowElement(Element elem) => HangerPlacement.IsRunElement(elem);

            public bool AllowReference(Reference reference, XYZ position) => true;
        }
    }
}
