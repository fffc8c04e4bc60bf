/*
 * Entry point for the anchor command. It refuses any view that is not 3D, then builds the anchor
 * data model and shows its dialog inside one transaction group. Every transaction made while
 * building the model and while using the dialog is therefore merged into a single undo step.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ObroLix.HELPERS;

namespace Hangers_Revit.Commands
{
    internal static class CalculateAnchors
    {
        internal static Result runCalculateAnchors(IBradeliaCommand_Revit bradeliaCommand_Revit)
        {
            Autodesk.Revit.DB.View viewActive = bradeliaCommand_Revit.ActiveView;
            UIDocument uidocActive = bradeliaCommand_Revit.ActiveUIDoc;
            Document docActive = bradeliaCommand_Revit.Doc;

            if (!(viewActive is View3D))
            {
                TaskDialog.Show("3D View Required For Anchor Calculation", "Anchor calculation requires a 3d View. Please try again from a 3D view. ");
                return Result.Cancelled;
            }
            using (var tg = new TransactionGroup(docActive, "Calculate Anchors"))
            {
                tg.Start();

                // Create and open the dialog.
                ObroLix.Hangers.RunCalculateAnchorsDlg runCalculateAnchorsDlg = new ObroLix.Hangers.RunCalculateAnchorsDlg(new CalculateAnchors_DataModel(uidocActive));

                // Toggle dialog.
                runCalculateAnchorsDlg.ShowDialog();


                // Assimilate folds the inner transactions into one undo entry named "Calculate
                // Anchors".
                tg.Assimilate();
            }
            return Result.Succeeded;
        }
    }
}
