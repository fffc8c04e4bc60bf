/*
 * Resolves conflicts between FabPro drawings and Revit assemblies on the Revit side.
 * resolveSelectedConflicts passes the checked conflict views to resolveConflicts. That method
 * renames any assembly already using a view's drawing name, then has NameSpoolsToRevitItems break
 * the elements' spools through BreakSpools and reassemble them under that name; removeUnusedViews
 * then deletes 3D views left without an assembly. The delegates given to the base constructor
 * reassign FabPro parameters and rerun the sync, and the remaining conflicts are shown again.
 * exportToCSV writes the listed conflicts to a file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.UI;
using ObroLix.Spools;
using System.Windows;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using View = Autodesk.Revit.DB.View;
using BradeLia.Revit.Utilities;
using BradeLia.Logging;
using BradeLia.Common.Enumerations;
using Revit_Core.Extensions;

namespace Spooling
{
    public class SyncFabProModel_Revit : SyncFabProModel<object>
    {
        /// <summary>
        /// Document whose assemblies and views are read and changed by the methods here.
        /// </summary>
        public UIDocument UiDoc;
        /// <summary>
        /// Caller-supplied; receives the ids of elements about to be reassembled and runs before
        /// the new assembly is created.
        /// </summary>
        public Func<List<ElementId>, List<ElementId>> BreakSpools;

        /// <summary>
        /// Keeps the two Revit-specific values; the conflicts and the other two delegates go to the
        /// base constructor.
        /// </summary>
        public SyncFabProModel_Revit(List<DataConflict> conflicts, UIDocument _uiDoc, Func<List<DataConflict>> syncWithRevitItems, Func<List<ElementId>, List<ElementId>> breakSpools, Action assignFabProParametersToElements) : base(conflicts, syncWithRevitItems, assignFabProParametersToElements)
        {
            this.UiDoc = _uiDoc;
            this.BreakSpools = breakSpools;
        }

        /// <summary>
        /// The collector is scoped to the view, so this returns the first assembly instance among
        /// that view's elements, or null when there is none.
        /// </summary>
        public AssemblyInstance GetAssemblyInstanceFromView3D(View3D view3D, Document doc)
        {
            return new FilteredElementCollector(doc, view3D.Id).OfClass(typeof(AssemblyInstance)).Cast<AssemblyInstance>().ToList().FirstOrDefault();
        }

        /// <summary>
        /// Deletes each 3D view holding no assembly instance, except views whose name contains the
        /// FP hanger view name. The views are collected into a list before anything is deleted. A
        /// view that cannot be deleted, such as the open one, produces a message and a log entry,
        /// and its transaction is still committed.
        /// </summary>
        public void removeUnusedViews()
        {
            Document revitDoc = UiDoc.Document;

            foreach (View3D currentView in new FilteredElementCollector(revitDoc).OfClass(typeof(View3D)).Cast<View3D>().Where(x => !x.Name.Contains(ViewUtils.FPHangerViewName)).ToList())
            {
                if (GetAssemblyInstanceFromView3D(currentView, revitDoc) == null)
                {
                    using (Transaction trans = new Transaction(revitDoc, "Delete 3DView"))
                    {
                        trans.Start();
                        try
                        {
                            revitDoc.Delete(currentView.Id);
                        }
                        catch (Exception e)
                        {
                            System.Windows.Forms.MessageBox.Show("The 3D View: " + currentView.Name + " needs to be closed before it can be deleted.\n Switch to the Default 3D View before resolving another conflict or manually delete it.", "Close 3D View");
                            Log.Instance.Error(e);
                        }
                        trans.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// Resolves the checked views, reapplies FabPro parameters, then reruns the Revit sync and
        /// rebuilds the conflict views from its result. Returns false only when the sync finds no
        /// remaining conflicts; with no selection it returns true without touching the model.
        /// </summary>
        public override bool resolveSelectedConflicts(object sender, RoutedEventArgs e)
        {
            if (!FabProSyncViews.Any(p => p.IsChecked))
            {
                System.Windows.Forms.MessageBox.Show("A conflict must be selected.", "No Conflict Selected");
                return true;
            }

            List<SyncFabProView> selected = FabProSyncViews.Where(p => p.IsChecked).ToList();

            resolveConflicts(selected);

            AssignFabProParametersToElements();

            List<DataConflict> dataConflicts = SyncWithRevitItems();
            if (!dataConflicts.Any())
            {
                System.Windows.Forms.MessageBox.Show("No Conflicts Remain", "Success");
                return false;
            }
            CreateConflictViews(dataConflicts);


            return true;
        }

        /// <summary>
        /// Given a conflict view, the elements that it represents will be assembled into a Revit Assembly Element.
        /// The assembly type name will be that conflict view's Fabpro Drawing.
        /// </summary>
        /// <param name="view">Given conflict view</param>
        /// <returns>Assembly instance represented by the conflict view</returns>
        private AssemblyInstance NameSpoolsToRevitItems(SyncFabProView view)
        {
            // Each unique ID that no longer resolves to an element gets its own message and is
            // skipped, so the assembly is built only from elements that still exist.
            List<Element> selectedElements = new List<Element>();

            foreach (string uniqueId in view.UniqueIds)
            {
                Element element = UiDoc.Document.GetElement(uniqueId);
                if (element == null)
                {
                    System.Windows.Forms.MessageBox.Show("Element for " + view?.FabProDrawing + " does not exist", "In Confliction Resolution");
                    continue;
                }
                else { selectedElements.Add(element); }
            }

            // Unassemble only relevant spools  
            BreakSpools(selectedElements.Select(x => x.Id).ToList());

            // Stays null, and is returned as null, when creation fails; resolveConflicts ignores
            // the return value.
            AssemblyInstance newAssembly = null;

            using (Transaction trans = new Transaction(UiDoc.Document, "Reassemble_Resolve"))
            {
                try
                {
                    // Creation and naming run as two commits of one transaction object. The
                    // assembly is first committed under the category from SpoolCreator; then its
                    // type name and fabrication part spool names are set to the FabPro drawing.
                    trans.Start("Creating Assembly Instance");
                    ElementId destinationId = SpoolCreator.GetSpoolNamingCategory(selectedElements);
                    newAssembly = AssemblyInstance.Create(UiDoc.Document, selectedElements.Select(x => x.Id).ToList(), destinationId);
                    trans.Commit();

                    trans.Start("Modify Assembly Instance");
                    newAssembly.AssemblyTypeName = view.FabProDrawing;
                    newAssembly.SetAssemblyFabPartSpoolNames(view.FabProDrawing);
                    trans.Commit();
                }
                catch (Exception e)
                {
                    // On failure the active phase is rolled back, and the error is logged and
                    // shown. An assembly committed in the first phase stays in the model without
                    // the drawing name.
                    trans.RollBack();
                    Log.Instance.Error(e);
                    System.Windows.Forms.MessageBox.Show("\nError: "+ e.Message, "Error in Conflict Resolution");
                }
            }
            return newAssembly;
        }

        /// <summary>
        /// Exports the current conflicts to a .csv file in a user-selected folder.
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event</param>
        public override void exportToCSV(object sender, RoutedEventArgs e)
        {
            string userPath = "";
            string defaultFileName = "ExportedConflicts.csv";

            // Open dialog box to user to select a folder
            using (FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog())
            {
                if (folderBrowserDialog.ShowDialog() == DialogResult.OK && !string.IsNullOrEmpty(folderBrowserDialog.SelectedPath))
                {
                    userPath = folderBrowserDialog.SelectedPath;
                }
            }

            // An empty path means the dialog was cancelled or no folder was chosen, and nothing is
            // written.
            if (string.IsNullOrEmpty(userPath))
            {
                return;
            }

            // Define path to save the .csv file
            string fullFilePath = System.IO.Path.Combine(userPath, defaultFileName);

            // File.Create replaces any existing ExportedConflicts.csv in the chosen folder.
            try
            {
                // Save to .csv file
                using (System.IO.FileStream file = System.IO.File.Create(fullFilePath))
                using (System.IO.StreamWriter writer = new System.IO.StreamWriter(file))
                {
                    // Headers
                    string conflictType = "Conflict Type";
                    string fpDrawing = "FabPro Drawing";
                    string bimproDrawing = "BimPro Drawing(s)";
                    writer.WriteLine($"{conflictType},{fpDrawing},{bimproDrawing}");

                    // Entries
                    foreach (SyncFabProView viewModel in FabProSyncViews)
                    {
                        string conflictTypeDescription = viewModel.ConflictTypeDescription;
                        // Line breaks in drawing names become spaces so each conflict stays on one
                        // row; fields are joined with plain commas.
                        string fpDrawingEntry = viewModel.FabProDrawing.Replace("\n", " ");
                        string bimproDrawingEntry = viewModel.RevitDrawingsConcat.Replace("\n", " ");
                        string row = $"{conflictTypeDescription},{fpDrawingEntry},{bimproDrawingEntry}";

                        writer.WriteLine(row);
                    }
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("An error occurred when writing to CSV.\n" + ex.Message, "Error");
                Log.Instance.Error(ex);
                // After a write error the folder is not opened.
                return;
            }

            // Open the folder containing the .csv file
            System.Diagnostics.Process.Start(userPath);
        }


        /// <summary>
        /// For each given view that does not report missing elements, renames any existing assembly that already
        /// uses the view's Fabpro Drawing name and assembles the view's elements into a Revit Assembly Element
        /// named after that Fabpro Drawing. Unused 3D views are removed afterwards.
        /// </summary>
        /// <param name="views">Given conflict views</param>
        private void resolveConflicts(List<SyncFabProView> views)
        {

            // Views are handled in order. The first exception is logged and ends the method, so
            // later views stay unresolved and removeUnusedViews is not called.
            foreach (SyncFabProView view in views) 
            {

                // There's nothing to do when elements don't exist, notify the user. 
                if (view.ConflictType == ConflictType.NoExist)
                {
                    // NoExist conflicts have no elements to assemble, so each one only shows a
                    // message.
                    System.Windows.Forms.MessageBox.Show("Elements do not exist. Please check the following drawings:\n" + view.FabProDrawing, "Issue");
                    continue;
                }

                try
                {
                    // Check for conflicts with existing assembly names
                    List<AssemblyInstance> list = new FilteredElementCollector(UiDoc.Document).OfClass(typeof(AssemblyInstance)).Cast<AssemblyInstance>().ToList();
                    // The assembly list is taken once per view, before any renaming, so it
                    // includes assemblies created for earlier views.
                    AssemblyInstance conflictingAssembion = list.Where(x => x.AssemblyTypeName == view.FabProDrawing).FirstOrDefault();
                    if (conflictingAssembion != null)
                    {
                        // Generate alternate name
                        string replacementName = conflictingAssembion.AssemblyTypeName + "(1)";
                        // Suffixes stack until the name is unused. If S-01 and S-01(1) both exist,
                        // the existing S-01 becomes S-01(1)(1), which frees S-01 for the new
                        // assembly.
                        while(list.Where(x  => x.AssemblyTypeName == replacementName).Any())
                        {
                            replacementName += "(1)";
                        }

                        // Rename spool
                        using (Transaction trans = new Transaction(UiDoc.Document, "NameConflict_Resolve"))
                        {
                            trans.Start();
                            // The type name and the fabrication part spool names are both changed
                            // so they keep matching.
                            conflictingAssembion.AssemblyTypeName = replacementName;
                            conflictingAssembion.SetAssemblyFabPartSpoolNames(replacementName);
                            trans.Commit();
                        }
                    }
                    // Create the spool
                    NameSpoolsToRevitItems(view);

                }
                catch (Exception e)
                {
                    Log.Instance.Error(e);
                    return;
                }
            }
            // Runs once, after all views, and only when no exception stopped the loop.
            removeUnusedViews();

            return;
        }

    }

}
