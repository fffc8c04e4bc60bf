/*
 * Shows the modify dockable pane after briefly activating the view from GetHangerView and
 * switching back to the view that was active. Errors during the view switch are only logged, so
 * the pane is still shown and the command reports Succeeded.
 */
using Autodesk.Revit;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using BradeLia.Logging;
using BradeLia.Revit.Ribbon;
using BradeLia.Revit.Utilities;
using MelleVik.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using ObroLix.HELPERS.Extensions;
using ObroLix.BRATERIO.Revit.Views;
using ObroLix.HELPERS.Application;

namespace MelleVik.Commands
{
    public class ModifyView
    {
        internal Result Run(Document doc, UIDocument activeUIDoc)
        {
            var OpenUIViewIds = new HashSet<ElementId>();
            //Present3DView
            try
            {
                var view3d = doc.GetHangerView();
                OpenUIViewIds = new HashSet<ElementId>(
                    activeUIDoc.GetOpenUIViews().Select(p => p.ViewId));
                var originalView = activeUIDoc.ActiveView;
                // Activating the original view straight after leaves the user in the view they
                // started from.
                activeUIDoc.SetActiveView_Safe(view3d);
                activeUIDoc.SetActiveView_Safe(originalView);
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }

            //Showing hangerworkspro revitmodal DockableView
            var dockablePaneId = new DockablePaneId(ModifyDockableView.ModifyDockableViewGuid);

            var dockablePane = activeUIDoc.Application.GetDockablePane(dockablePaneId);
            dockablePane.Show();
            return Result.Succeeded;
        }
    }
}
