/*
 * Expands a selection of MEP elements to the whole systems they belong to, then selects those. It
 * uses the current selection, or prompts the user to pick elements through ConnectableFilter when
 * nothing is selected. It builds a SystemGraphCollection from the elements and replaces the
 * selection with the collection's element IDs. Errors are logged and shown in a message box, and
 * the command still reports Succeeded.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using ObroLix.HELPERS.Application;
using BradeLia.Logging;
using MelleVik.Common;
using MelleVik.HELPERS;
using MelleVik.HELPERS.ViewModels;
using MelleVik.MepSystems;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using static ObroLix.HELPERS.Selections;

namespace MelleVik.Commands
{
    public class SelectSystems
    {
        internal Result Run(Document doc, UIDocument activeUIDoc)
        {
            // This is the only path that returns Failed.
            if (activeUIDoc == null)
            {
                return Result.Failed;
            }

            try
            {
                List<ElementId> selectedIds = activeUIDoc.Selection.GetElementIds().ToList();

                if (selectedIds.Count == 0)
                {
                    // The bare catch treats any exception from the pick prompt, including the user
                    // cancelling it, as Cancelled rather than as an error.
                    try
                    {
                        selectedIds.AddRange(activeUIDoc.Selection.PickObjects(ObjectType.Element, new ConnectableFilter(true, true), "Please select a cable tray, conduit, duct or pipe.")
                            .Select(r => r.ElementId));
                    }
                    catch
                    {
                        return Result.Cancelled;
                    }
                }

                SystemGraphCollection systems = SystemGraphCollectionExtensions.Create(doc, null, selectedIds.Select(x => doc.GetElement(x)).ToList());
                // SetElementIds replaces the whole selection, so the originally picked elements
                // stay selected only if they are part of the collection.
                activeUIDoc.Selection.SetElementIds(systems.GetSystemElementIdList());
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
                // The exception text is appended after a blank line so the user sees the cause.
                FabPro1.MessageBoxShow("There was a problem selecting the system.\n\n" + ex.Message, MessageBoxButton.OK, MessageBoxImage.Error);
            }

            return Result.Succeeded;
        }
    }
}
