using Autodesk.Revit.DB;
using BradeLia.Logging;
using MelleVik.Common;
using MelleVik.HELPERS.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelleVik.HELPERS
{
    internal static class ViewHelper
    {
        /// <summary>
        /// Get a 3D view for BRATERIO HangerWorks.  Since it's a 3D view, it must use the 3D view type.
        /// </summary>
        /// <param name="document"></param>
        /// <returns></returns>
        public static View3D GetView3D(Document document)
        {
            Transaction t = null;
            var view3D = document.GetFirstOrDefaultView3D("BRATERIO HangerWorks System");
            bool transactionCommitted = false;

            if (view3D == null)
            {
                //
                // We always make the system view a 3D view so that it can be 
                // easily rotated in the future
                //
                try
                {
                    // Opens a transaction only when no outer one is open. Inside a caller's
                    // transaction, the changes commit or roll back with that caller.
                    if (!document.IsModifiable)
                    {
                        t = new Transaction(document);
                        t.Start("BRATERIO HangerWorks - Create View 3D for Processing Graphics");
                    }

                    Log.Instance.Info("View [BRATERIO HangerWorks System] is missing from the project so it is being added.");

                    // Uses the first 3D view family type. The template is cleared so view settings
                    // such as detail level stick.
                    view3D = View3D.CreateIsometric(document, document.GetFirstViewFamilyType(ViewFamily.ThreeDimensional).Id);
                    view3D.Name = "BRATERIO HangerWorks System";
                    view3D.ViewTemplateId = ElementId.InvalidElementId;
                    view3D.DetailLevel = ViewDetailLevel.Fine;
                    view3D.Name = "BRATERIO HangerWorks System";
                    // Set only once every step has succeeded, so any exception makes the finally
                    // block roll back.
                    transactionCommitted = true;

                    Log.Instance.Info("Added view [BRATERIO HangerWorks System] to project.");
                }
                catch (Exception ex)
                {
                    Log.Instance.Error(ex);
                    Log.Instance.Error(ex, "Error adding view [BRATERIO HangerWorks System] to project.");
                }
                finally
                {
                    if (t != null)
                    {
                        if (transactionCommitted)
                        {
                            t.CommitAndLog();
                        }
                        else
                        {
                            t.RollBack();
                        }
                        t.Dispose();
                    }
                }
            }

            return view3D;
        }

        /// <summary>
        /// Create a temporary view for reports.  Unfortunately, this was required due to the selection problems
        /// with Section views.  We cannot selet the elements w/o this operation thus HELPERS.ViewHelper was created
        /// to handle this scenarion.
        /// </summary>
        /// <param name="document"></param>
        /// <param name="viewName"></param>
        /// <param name="elementIds"></param>
        /// <returns></returns>
        public static View3D Create3DView(Document document, string viewName, List<ElementId> elementIds, DisplayStyle displayStyle, Element boundingBoxElement = null)
        {
            if (document == null || elementIds == null || elementIds.Count == 0)
            {
                return null;
            }

            var view3D = GetView3D(document);
            if (view3D == null)
            {
                Log.Instance.Error("Call to get the system view failed.  Cannot get 3D View.");
                return null;
            }

            //
            // switch the application background color to white temporially so that
            // the new view's background is white
            //
            var orig = document.Application.BackgroundColor;
            Autodesk.Revit.DB.Color bkgroundColor = new Autodesk.Revit.DB.Color(255, 255, 255);
            // The original colour is restored in finally on every path, including the early
            // return.
            document.Application.BackgroundColor = bkgroundColor; 

            try
            {
                // Works on a copy so the shared system view is never hidden or renamed.
                var duplicatedViewId = view3D.Duplicate(ViewDuplicateOption.Duplicate);
                view3D = document.GetElement(duplicatedViewId) as View3D;
                if (view3D == null)
                {
                    Log.Instance.Error("Call to get the system view failed.  Cannot create 3D View.");
                    return null;
                }

                var subComponentIds = new List<ElementId>();

                foreach (var elementId in elementIds)
                {
                    var element = document.GetElement(elementId) as FamilyInstance;
                    if (element != null)
                    {
                        foreach (var subComponentId in element.GetSubComponentIds())
                        {
                            // Nested sub-components are kept visible along with their parent
                            // instances.
                            FamilyHelper.RecursivelyAddSubComponents(document, subComponentId, subComponentIds);
                        }
                    }
                }

                elementIds.AddRange(subComponentIds);

                view3D.DisplayStyle = displayStyle;

                //
                // the TransformColor at http://thebuildingcoder.typepad.com/blog/2016/05/creating-a-color-doodle-in-the-revit-ui.html
                // is the angle I arrived at using the 3D rotation in all axis
                //
                view3D.OrientTo(new XYZ(1, 1, -1).Normalize());

                if (boundingBoxElement != null)
                {
                    var bb = boundingBoxElement.get_BoundingBox(view3D);
                    // get_BoundingBox may return null for an element not visible in this view.
                    if (bb != null)
                    {
                        view3D.SetSectionBox(bb);
                    }
                }

                //
                // hide every other element that can be hidden in the view
                //
                var hiddenElements = new FilteredElementCollector(document, view3D.Id).WhereElementIsNotElementType().ToList().Where(p => p.CanBeHidden(view3D) && !p.IsHidden(view3D)).Select(p => p.Id).Distinct().Except(elementIds).Distinct().ToList();
                if (hiddenElements.Any())
                {
                    view3D.HideElements(hiddenElements);
                }

                if (!string.IsNullOrEmpty(viewName))
                {
                    // Revit throws on a duplicate view name. This is caught below, and null is
                    // returned.
                    view3D.Name = $"{viewName}-3D";
                }

                return view3D;
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }
            finally
            {
                document.Application.BackgroundColor = orig;
            }

            return null;
        }
    }
}
