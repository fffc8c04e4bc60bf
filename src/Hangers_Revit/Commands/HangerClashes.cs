/*
 * Runs the hanger clash command for the active 3D view. It loads clash settings stored per model
 * and view, opens the clash dialog on a data model built from them, and after the dialog closes
 * saves the clashes back to XML and resets the display changes. All of this happens inside one
 * transaction group that is assimilated into a single undo step.
 */
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace Hangers_Revit.Commands
{
    internal static class HangerClashes
    {
        /// <summary>
        /// Opens the hanger clash dialog for the active 3D view and
        /// saves the resulting clashes to the view's settings.
        /// </summary>
        /// <param name="bradeliaCommand_Revit">The running command with the active view, documents and settings folder.</param>
        /// <returns></returns>
        internal static Result runHangerClashes(ObroLix.HELPERS.IBradeliaCommand_Revit bradeliaCommand_Revit)
        {
            Autodesk.Revit.DB.View viewActive = bradeliaCommand_Revit.ActiveView;
            UIDocument uidocActive = bradeliaCommand_Revit.ActiveUIDoc;
            Document docActive = bradeliaCommand_Revit.Doc;
            string settingsFolderPath = bradeliaCommand_Revit.SettingsFolderPath;
            string modelName = bradeliaCommand_Revit.ModelName;

            if (!(viewActive is View3D))
            {
                TaskDialog.Show("3D View Required For Clash", "Clash detection requires a 3d View. Please try again from a 3D view. ");
                return Result.Cancelled;
            }
            using (var tg = new TransactionGroup(docActive, "Hanger Clashes"))
            {
                tg.Start();

                // The settings live under the settings folder in HangerClash plus the model name,
                // with the active view's name passed as their name.
                BradeLia.XMLSettings.SettingsXML<ObroLix.Hangers.HangerClashesSettings> settings = new BradeLia.XMLSettings.SettingsXML<ObroLix.Hangers.HangerClashesSettings>(settingsFolderPath + @"\HangerClash\" + modelName, viewActive.Name, "Clashes"); 
                ObroLix.Hangers.DataModel.HangerClashes_DataModel hangerClashDataModel = new ObroLix.Hangers.DataModel.HangerClashes_DataModel(uidocActive, settings);
                ObroLix.Hangers.UI.RunHangerClashesDlg runHangerClashesDlg = new ObroLix.Hangers.UI.RunHangerClashesDlg(hangerClashDataModel);

                runHangerClashesDlg.ShowDialog();

                // This runs after the dialog closes, so the saved clashes are whatever the data
                // model holds at that point.
                hangerClashDataModel.Settings.XMLSettings.HangerClashes = hangerClashDataModel.HangerClashes;
                hangerClashDataModel.Settings.SerializeToXML();


                //reset all elements with color overrides
                hangerClashDataModel.DimNonClashes = false;
                // Both resets run inside the group, so they join the same undo step as the clash
                // work.
                hangerClashDataModel.ResetSectionBox();

                // When the dialog reports earlier selected ids, the selection is set to its
                // SelectedHangerIds, converted from integers to ElementIds.
                if (runHangerClashesDlg.PreviousSelectedIds != null && runHangerClashesDlg.PreviousSelectedIds.Count > 0)
                {
                    uidocActive.Selection.SetElementIds(runHangerClashesDlg.SelectedHangerIds.Select(x => new ElementId(x)).ToList());
                }

                tg.Assimilate();
            }
            return Result.Succeeded;
        }
    }
}
