/*
 * Re-engineers hangers chosen by the user. It takes the selected or active-view elements and keeps
 * those that pass the hanger, connectable or seismic support filter. It then passes them to a
 * ModifyVM through SelectionChanged before calling ResizeHanger. Separate dialogs cover an empty
 * selection and one with nothing compatible. Exceptions from the view model are logged, and every
 * return reports Succeeded.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using MelleVik.HELPERS.ViewModels;
using MelleVik.MepSystems;
using System;
using System.Collections.Generic;
using System.Linq;
using static ObroLix.HELPERS.Selections;

namespace MelleVik.Commands
{
    public class ReEngineerHangers
    {
        internal Result Run(Document doc, UIDocument activeUIDoc)
        {
            var unvalidatedSelection = getValidSelectedElements(activeUIDoc);

            // null means nothing was selected, while an empty list means nothing selected was
            // compatible; the two cases get different dialogs.
            if (unvalidatedSelection == null)
            {
                TaskDialog.Show("Selection Required.", "Please select hangers to re-engineer.");
                return Result.Succeeded;
            }

            if (unvalidatedSelection.Count == 0)
            {
                TaskDialog.Show("Re-Selection Required.", "No compatible hangers found to re-engineer.");
                return Result.Succeeded;
            }

            try
            {
                var viewModel = new ModifyVM();
                // ResizeHanger works on the view model after SelectionChanged has given it the
                // document and the elements.
                viewModel.SelectionChanged(doc, unvalidatedSelection);
                viewModel.ResizeHanger();
            }
            catch (Exception ex)
            {
                BradeLia.Logging.Log.Instance.Error(ex);
            }
            return Result.Succeeded;
        }

        private List<Element> getValidSelectedElements(UIDocument activeUIDoc)
        {
            var selection = GetSelectedOrActiveViewElements(activeUIDoc, false, false);

            // This test is true only for a non-null empty list. A null selection continues, and
            // the null checks below turn it into an empty list, which shows the "no compatible
            // hangers" dialog.
            if (selection?.Count == 0)
            {
                return null;
            }

            var connectableFilter = new ConnectableFilter(true, true);
            var hangerFilter = new HangerFilter(true, true);
            var seismicFilter = new SeismicSupportFilter();

            // An element is kept if any one of the three filters allows it.
            var validatedSelection = selection?.Where(x => hangerFilter.AllowElement(x) || connectableFilter.AllowElement(x) || seismicFilter.AllowElement(x))?.ToList();
            if (validatedSelection == null || validatedSelection.Count == 0)
            {
                return new List<Element>();
            }

            return validatedSelection;
        }
    }
}
