/*
 * Takes the current Revit selection, or one element the user picks when nothing is selected, and
 * turns each cable tray, conduit, duct or pipe in it into a matching connectable object. It then
 * writes the shared parameters for each of those objects inside one transaction. Run reads the
 * selection and passes it to ExecuteInternal, which does the work. Failures for single elements
 * are gathered so the rest still get processed, but any failure rolls back the whole transaction.
 * The static CommandIsActive flag is true only while ExecuteInternal runs, and its finally block
 * clears it.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using SydeNor.Common.UI;
using SydeNor.MepSystems.Model;
using MelleVik.HELPERS;
using MelleVik.HELPERS.Extensions;
using MelleVik.HELPERS.Reports;
using MelleVik.HELPERS.Reports.Models;
using MelleVik.HELPERS.Reports.ParameterDefinitions;
using MelleVik.MepSystems;
using ObroLix.HELPERS.Application;
using BradeLia.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace MelleVik.Commands;

public class UpdateWeight
{
    /// <summary>
    /// Public and static so it can be read outside the command; ExecuteInternal sets it before
    /// opening the transaction and clears it in a finally block, so it is reset even after an
    /// exception.
    /// </summary>
    public static bool CommandIsActive;

    internal Result Run(UIDocument activeUIDoc)
    {
        try
        {
            // ToList gives a list that can grow, which ExecuteInternal needs because it adds the
            // picked element when the selection is empty.
            var selectedElementIDs = activeUIDoc.Selection.GetElementIds()
                                                          .ToList();

            return ExecuteInternal(activeUIDoc, activeUIDoc.Document, selectedElementIDs);
        }
        catch (Exception ex)
        {
            Log.Instance.Error(ex);
            FabPro1.MessageBoxShow($"There was a problem executing the Update Systems command.\n\n{ex.Message}", MessageBoxButton.OK, MessageBoxImage.Error);
        }

        // Reached only after an exception has been logged and shown to the user; the normal path
        // returns ExecuteInternal's result instead.
        return Result.Succeeded;
    }

    public Result ExecuteInternal(UIDocument activeUIDocument, Document document, ICollection<ElementId> selectedElementIDs)
    {
        FabPro1.InitializeProjectParametersAndFilters(document);

        ProgressDialog ucProgress = null;
        Transaction tran = null;

        try
        {
            CommandIsActive = true;

            using (tran = new Transaction(document))
            {
                // When the document is already modifiable, a caller already has a transaction
                // open, so none is started here; the later HasStarted checks then skip both commit
                // and rollback and leave the changes to that outer transaction.
                if (!document.IsModifiable)
                    tran.Start("BRATERIO HangerWorks - Update Systems");

                var connectableFilter = new ConnectableFilter(true, true);

                if (selectedElementIDs.Count == 0)
                {
                    try
                    {
                        // With no UI document there is no prompt, the list stays empty, and the
                        // loops below do nothing.
                        if (activeUIDocument != null)
                        {
                            selectedElementIDs.Add(activeUIDocument.Selection.PickObject(ObjectType.Element, connectableFilter,
                                                                                         "Please select a cable tray, conduit, duct or pipe.")
                                                   .ElementId);
                        }
                    }
                    catch
                    {
                        // PickObject throws when the user cancels the pick; leaving here disposes
                        // the transaction through the using block.
                        return Result.Cancelled;
                    }
                }

                var cableTrayFilter = new CableTrayFilter(true, true);
                var conduitFilter = new ConduitFilter(true, true, false);
                var ductFilter = new DuctFilter(true, true);
                var pipeFilter = new PipeFilter(true, true);

                var connectables = new List<IConnectable>();

                // The filters are tried in the order tray, conduit, duct, pipe and the first match
                // wins; an element matching none of them is skipped without any message.
                foreach (var elementId in selectedElementIDs)
                {
                    var element = document.GetElement(elementId);
                    if (cableTrayFilter.AllowElement(element))
                    {
                        connectables.Add(new CableTrayConnectable(element, null, SystemMappingManager.Instance(document), ProjectSettings.Instance(document)));
                    }
                    else if (conduitFilter.AllowElement(element))
                    {
                        connectables.Add(new ConduitConnectable(element, null, SystemMappingManager.Instance(document), ProjectSettings.Instance(document)));
                    }
                    else if (ductFilter.AllowElement(element))
                    {
                        connectables.Add(new DuctConnectable(element, null, SystemMappingManager.Instance(document), ProjectSettings.Instance(document)));
                    }
                    else if (pipeFilter.AllowElement(element))
                    {
                        connectables.Add(new PipeConnectable(element, null, SystemMappingManager.Instance(document), ProjectSettings.Instance(document)));
                    }
                }

                ucProgress = new ProgressDialog("BRATERIO HangerWorks - Process Connectables", connectables.Count) { Title = "BRATERIO HangerWorks" };
                ucProgress.Show();

                var errorMessages = new List<string>();

                foreach (ConnectableBase connectable in connectables)
                {
                    try
                    {
                        try
                        {
                            SystemParameterDefinition.SetAllSharedParameters(connectable);
                        }
                        catch (Exception ex)
                        {
                            Log.Instance.Error(ex);
                            // Messages are deduplicated, so ten elements failing with the same
                            // message add one line to the final dialog.
                            if (!errorMessages.Contains(ex.Message))
                                errorMessages.Add(ex.Message);
                        }
                    }
                    finally
                    {
                        // Done in finally so the progress bar still advances for an element whose
                        // update failed.
                        ucProgress.Increment();
                    }
                }

                ucProgress.Close();
                ucProgress = null;

                // All or nothing: a single collected error rolls back every element's changes, not
                // just the failed one.
                if (errorMessages.Count == 0)
                {
                    if (tran.HasStarted())
                        tran.CommitAndLog();
                }
                else
                {
                    if (tran.HasStarted())
                        tran.RollBack();

                    FabPro1.MessageBoxShow($"There was a problem updating the connectable weight.\n\n{string.Join("\n", errorMessages)}", MessageBoxButton.OK, MessageBoxImage.Error);
                }

            }
        }
        catch (Exception ex)
        {
            Log.Instance.Error(ex);

            FabPro1.MessageBoxShow($"There was a problem updating the connectable weight.\n\n{ex.Message}", MessageBoxButton.OK, MessageBoxImage.Error);

            // Closes the dialog only if the exception came before the normal close, which sets
            // ucProgress to null.
            ucProgress?.Close();
        }
        finally
        {
            CommandIsActive = false;
        }

        return Result.Succeeded;
    }
}
