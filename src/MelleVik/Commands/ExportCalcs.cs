/*
 * Runs the engineering report command. A dialog collects the output folder, whether to open the
 * result, and how elements are chosen. Those choices are kept for the next run and passed on.
 * ProcessReports resolves the element set from the current or picked selection. It narrows that
 * set with GetReportableElements to elements in a fixed category list that pass a connectable,
 * hanger or seismic support filter, then hands them to EngineeringReportProcessor. Errors are
 * logged and shown in message boxes rather than returned, so Run reports success even when no
 * report is produced.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using ObroLix.BRATERIO.Revit.Views;
using ObroLix.HELPERS.Application;
using BradeLia.Revit.Utilities;
using MelleVik.Common;
using MelleVik.HELPERS;
using MelleVik.HELPERS.Reports;
using MelleVik.HELPERS.ViewModels;
using MelleVik.HELPERS.Reports.Models;
using MelleVik.MepSystems;
using Document = Autodesk.Revit.DB.Document;

namespace MelleVik.Commands
{
    public class ExportCalcs
    {
        /// <summary>
        /// Static, so the dialog's last choice survives between runs of the command in the same
        /// process.
        /// </summary>
        private static bool _LaunchReportsWhenComplete = true;
        /// <summary>
        /// The first run starts with picking on screen. Later runs start from whatever the dialog
        /// last returned.
        /// </summary>
        private static SelectionSetMode _SelectionSetMode = SelectionSetMode.SelectOnScreen;

        internal Result Run(Document doc, UIDocument activeUIDoc)
        {
            var projectFolder = FabPro1.GetSafeDocumentPathInfo(doc);

            // The dialog starts from the remembered settings, with the document's folder as the
            // default output location.
            var reportVM = new GenerateReportVM
            {
                SelectionSetMode = _SelectionSetMode,
                LaunchReportsWhenComplete = _LaunchReportsWhenComplete,
                ReportOutputFolder = projectFolder.DirectoryName
            };

            var v = new GenerateReportView
            {
                DataContext = reportVM,
                Title = "Generate Engineering Report"
            };
            // Parents the dialog to the application window so that CenterOwner has an owner to
            // center on.
            WindowOwnerHelper.SetOwnerToApplicationWindow(v);
            v.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // Cancelling or closing the dialog skips all work and leaves the remembered settings
            // unchanged.
            if (v.ShowDialog() == true)
            {
                _LaunchReportsWhenComplete = reportVM.LaunchReportsWhenComplete;
                _SelectionSetMode = reportVM.SelectionSetMode;
                
                ProcessReports(activeUIDoc, reportVM.ReportOutputFolder, _SelectionSetMode, _LaunchReportsWhenComplete);
            }

            return Result.Succeeded;
        }

        private void ProcessReports(UIDocument uiDoc, string reportOutputFolder, SelectionSetMode selectionSetMode, bool launchReports)
        {
            var doc = uiDoc.Document;
            // Stays null unless on-screen mode is chosen, and is passed in that state to
            // GetReportableElements.
            ICollection<ElementId> selection = null;
            if (selectionSetMode == SelectionSetMode.SelectOnScreen)
            {
                selection = uiDoc.Selection.GetElementIds();

                // An existing selection is used as it is. The picker only appears when nothing is
                // already selected.
                if (!selection.Any())
                {
                    try
                    {
                        foreach (var r in uiDoc.Selection.PickObjects_Safe(ObjectType.Element,
                            "Please select systems, hangers, and supports."))
                        {
                            selection.Add(r.ElementId);
                        }
                    }
                    catch (Exception ex)
                    {
                        BradeLia.Logging.Log.Instance.Error(ex);
                        // A failed or cancelled pick is logged and discards any partial picks,
                        // which leads to the no-parts message below.
                        selection.Clear();
                    }
                }

                if (!selection.Any())
                {
                    FabPro1.MessageBoxShow("No parts were selected.", MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }
            }

            var elements = new List<Element>();
            try
            {
                // If the query throws, the error is logged and the list stays empty, so the user
                // sees the no-applicable-parts message instead.
                elements = GetReportableElements(doc, selection);
            }
            catch (Exception ex)
            {
                BradeLia.Logging.Log.Instance.Error(ex);
            }

            if (!elements.Any())
            {
                FabPro1.MessageBoxShow("There were no applicable parts found in the current project.", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

           
            try
            {
                // Empties the Revit selection before the report is built.
                uiDoc.Selection.SetElementIds(new List<ElementId>());
                var p = new EngineeringReportProcessor(doc);
                // A null result means the report failed, so there is no file to open.
                if (p.ProcessReport(elements, reportOutputFolder) != null && launchReports)
                {
                    // The path to open is rebuilt from the folder, the document and a fixed name
                    // and extension, not taken from the processor's return value.
                    Process.Start(PathHelper.BuildAndValidateReportFullPath(reportOutputFolder, doc, "Engineering Report", "docx"));
                }
            }
            catch (Exception ex)
            {
                BradeLia.Logging.Log.Instance.Error(ex);
                FabPro1.MessageBoxShow($"Error processing engineering report: {ex.Message}", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }



        /// <summary>
        /// Keeps elements from the listed categories that are connectable, hangers or seismic
        /// supports. An element that passes any one of the three filters is added once.
        /// </summary>
        private List<Element> GetReportableElements(Document doc, ICollection<ElementId> selection)
        {
            var ret = new List<Element>();
            var connectableFilter = new ConnectableFilter(true, true);
            var hangerFilter = new HangerFilter(true, true);
            var supportFilter = new SeismicSupportFilter();

            var cats = new List<BuiltInCategory>()
            {
                BuiltInCategory.OST_GenericModel,
                BuiltInCategory.OST_CableTray,
                BuiltInCategory.OST_CableTrayFitting,
                BuiltInCategory.OST_Conduit,
                BuiltInCategory.OST_ConduitFitting,
                BuiltInCategory.OST_DuctCurves,
                BuiltInCategory.OST_DuctFitting,
                BuiltInCategory.OST_PipeCurves,
                BuiltInCategory.OST_PipeFitting,
                BuiltInCategory.OST_FabricationPipework,
                BuiltInCategory.OST_FabricationDuctwork,
            };

            var cf = new ElementMulticategoryFilter(cats);
            // The selection, which may be null, is passed straight through to narrow the category
            // query.
            var categoryElements = doc.GetElements(cf, selection, true);

            foreach (var element in categoryElements)
            {
                if (connectableFilter.AllowElement(element) || hangerFilter.AllowElement(element) || supportFilter.AllowElement(element))
                {
                    ret.Add(element);
                }
            }

            return ret;
        }
    }
}
