/*
 * Removes all analysis results held by the active view's spatial field manager, inside one
 * transaction that Revit records as a single undoable step.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Analysis;
using Autodesk.Revit.UI;

namespace MelleVik.Commands
{
    public class ClearHeatMap
    {
        internal Result Run(Document doc, UIDocument activeUIDoc)
        {
            using (Transaction tran = new Transaction(doc, "Clear HeatMap"))
            {
                tran.Start();
                SpatialFieldManager sfm = SpatialFieldManager.GetSpatialFieldManager(activeUIDoc.ActiveView);
                // GetSpatialFieldManager returns null when the view has never had one, and then
                // there is nothing to clear.
                if (sfm != null)
                {
                    sfm.Clear();
                }
                tran.Commit();
            }

            return Result.Succeeded;
        }
    }
}
