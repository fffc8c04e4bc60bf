/*
 * Runs the interactive hanger-placement command. It first briefly activates a hanger 3D view and
 * then returns to the user's view. It asks the user to confirm project settings when the model has
 * no hanger instances yet, and offers to show the Generic Models category. It then takes the
 * current selection, or prompts for one if nothing is selected. From that selection it builds a
 * system graph, updates weights over the graph's elements and places hangers. Views opened during
 * the command are then closed.
 */
using Autodesk.Revit.UI;
using BradeLia.Logging;
using ObroLix.HELPERS.Extensions;
using HangerWorksPro;
using SydeNor.Common.UI;
using MelleVik.HELPERS;
using MelleVik.MepSystems;
using System;
using System.Collections.Generic;
using System.Linq;
using BradeLia.Revit.Utilities;
using Autodesk.Revit.DB;
using System.Security.Policy;
using Autodesk.Revit.DB.Visual;
using Application = ObroLix.HELPERS.Application.FabPro1;
using MelleVik.HELPERS.Updaters;
using System.Windows;

namespace MelleVik.Commands
{
    public class PlaceHangers
    {
        /// <summary>
        /// Returns Failed if any argument is null; uiApp is only checked here and is not passed on.
        /// </summary>
        internal Result Run(UIApplication uiApp, Document doc, UIDocument activeUIDoc)
        {
            if(uiApp == null || activeUIDoc == null || doc == null)
            {
                return Result.Failed;
            }

            return Execute(doc, activeUIDoc);
        }

        public Result Execute(Document Doc, UIDocument uiDocument)
        {

            // Created empty before the try so that CloseExtraViews_Safe still gets a set if
            // reading the open views throws.
            HashSet<ElementId> openViews = new HashSet<ElementId>(); 
            try
            {
                View3D view3D = ViewUtils.GetHangerView(Doc);
                // The open view IDs must be captured before the hanger view is activated, or that
                // view would count as already open and would not be closed at the end.
                openViews = new HashSet<ElementId>(uiDocument.GetOpenUIViews().Select(p => p.ViewId));
                View av = uiDocument.ActiveView;
                // Switching to the hanger view and back opens it in the UI without leaving it
                // active. A failure in this block is only logged, and the command continues.
                uiDocument.SetActiveView_Safe(view3D);
                uiDocument.SetActiveView_Safe(av);
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }

            #region User Confirmation 

            try
            {
                // The prompt appears only when no hanger instances exist yet. If this check
                // throws, the error is shown and the command carries on, unlike the visibility
                // block below.
                if (!FamilyTypesUpdater.HangerInstancesExist(uiDocument.Document))
                {
                    if (Application.MessageBoxShow("IMPORTANT:  Prior to placing hangers, all HangerWorks project settings must be specified, especially those related to seismic.  The hanger engineering calculations depend on proper HangerWorks project settings.  Press OK to proceed or Cancel to end the command and review the settings.",
                        MessageBoxButton.OKCancel, MessageBoxImage.Warning) == MessageBoxResult.Cancel)
                    {
                        return Result.Cancelled;
                    }
                }
            }
            catch(Exception ex)
            {
                Log.Instance.Error(ex);
                Application.MessageBoxShow("There was a problem verifying project settings prior to placing hangers.\n\n" + ex.ToString(),
                    MessageBoxButton.OK, MessageBoxImage.Error);
            }
                
            // set visibility of hanger category
            try
            {
                // Any exception while checking or changing visibility ends the command with
                // Failed.
                if (!MelleVik.HELPERS.FamilyHelper.IsCategoryVisibleInActiveView(uiDocument, "Generic Models"))
                {
                    if (Application.MessageBoxShow("Do you want the hanger family to be visible in the active view?",
                        MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        MelleVik.HELPERS.FamilyHelper.MakeCategoryVisibleInActiveView(uiDocument, "Generic Models");
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
                Application.MessageBoxShow("There was a problem placing the hangers.\n\n" + ex.Message,
                    MessageBoxButton.OK, MessageBoxImage.Error);
                return Result.Failed;
            }
            #endregion
            // Sits outside any try, so an exception here propagates to the caller.
            Application.InitializeProjectParametersAndFilters(uiDocument.Document);

            // get selected elements (if any)
            var selection = ElementSelections.GetSelectedElements(uiDocument, true).Select(x => x.Id).ToList();

            // When nothing is preselected, the user picks elements through ConnectableFilter. Any
            // exception, including the one PickObjects raises when the user presses Escape,
            // returns Cancelled.
            if(selection.Count == 0)
            {
                try
                {
                    selection.AddRange(uiDocument.Selection.PickObjects(Autodesk.Revit.UI.Selection.ObjectType.Element, new MepSystems.ConnectableFilter(true, true), "Please select cable tray, conduit, duct and/or pipe.").Select(r => r.ElementId));
                }
                catch { return Result.Cancelled; }
            }

            try
            {
                MelleVik.HELPERS.FamilyHelper.LoadTagFamilies(Doc);

                // IDs are turned back into elements. Weights are updated for every element the
                // graph collects, which can be more than the picked elements, before hangers are
                // placed on the selection.
                SystemGraphCollection systemGraphCollection = SystemGraphCollectionExtensions.Create(Doc, null, selection.Select(x => Doc.GetElement(x)).ToList());
                UpdateWeight updater = new UpdateWeight();
                updater.ExecuteInternal(uiDocument, Doc, systemGraphCollection.GetSystemElementIdList());
                MelleVik.HELPERS.ConnectableHelper.PlaceHangers(uiDocument, selection);
            }
            catch(AbortCommandException)
            {
                // An abort returns Cancelled at once and skips closing the extra views.
                Application.MessageBoxShow("The hanger placement command has been cancelled.", 
                    MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return Result.Cancelled;
            }
            catch (Exception ex)
            {
                // Other errors are shown, then execution falls through to close views and return
                // Succeeded.
                Log.Instance.Error(ex);
                Application.MessageBoxShow("There was a problem placing the hangers.\n\n" + ex.ToString(),
                    MessageBoxButton.OK, MessageBoxImage.Error);
            }

            #region Set Views Active State
            uiDocument.CloseExtraViews_Safe(openViews);

            #endregion

            return Result.Succeeded;
        }
    }
}
