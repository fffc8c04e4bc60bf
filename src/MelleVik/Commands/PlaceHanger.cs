/*
 * Runs an interactive Revit command that places hangers on picked cable tray, conduit, duct or
 * pipe elements. Run prepares the views, shows the settings and visibility prompts, initializes
 * parameters, refreshes weights and builds one ConnectableHelper. It then loops over points picked
 * along the first element's line and places one hanger per point in its own transaction. For each
 * point, GetCoordForHanger sets the hanger's bottom elevation and centre, GetHangerDefinition
 * builds a single-element or tiered definition (tiers come from calculateTierDict), and
 * placeHangerAttachment passes it to Standards with definitions rebuilt from the hangers already
 * in the graph. The GetTerminatingHangerDefinition overloads build the same definitions with an
 * added bounded line.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using ObjectType = Autodesk.Revit.UI.Selection.ObjectType;
using HangerWorks_OLD.ObroLix_Code;
using System;
using System.Collections.Generic;
using System.Linq;
using ObroLix.Hangers;
using ObroLix.HELPERS.Application;
using BradeLia.Common.Enumerations;
using BradeLia.Revit.Utilities;
using SydeNor.MepSystems.Model;
using MelleVik.Common;
using MelleVik.HELPERS;
using MelleVik.HELPERS.Extensions;
using MelleVik.HELPERS.Reports.Models;
using MelleVik.HELPERS.Updaters;
using MelleVik.MepSystems;
using System.Windows;

using ObroLix.HELPERS.Extensions;

namespace MelleVik.Commands
{
    public class PlaceHanger
    {
        /// <summary>
        /// Returns Cancelled if the user cancels the settings prompt or the element pick, and
        /// Failed if the visibility step throws or no connectables resolve. Otherwise it returns
        /// Succeeded, even when single placements were rolled back and logged.
        /// </summary>
        internal Autodesk.Revit.UI.Result Run(Autodesk.Revit.DB.Document doc, Autodesk.Revit.UI.UIDocument activeUIDoc)
        {
            // Declared outside the try so the CloseExtraViews_Safe call near the end always has a
            // set; it stays empty if the block throws before the open views are captured.
            HashSet<ElementId> preExistingViews = new HashSet<ElementId>();
            try
            {
                View3D view3d = ViewUtils.GetHangerView(doc);
                // Open views are captured after the hanger view is obtained but before it is
                // activated, so CloseExtraViews_Safe can later close views this command opened.
                preExistingViews = new HashSet<ElementId>(activeUIDoc.GetOpenUIViews().Select(p => p.ViewId));
                View view = activeUIDoc.ActiveView;

                // Activating the hanger view and then the original view opens the 3D view while
                // leaving the user in the view they started in.
                activeUIDoc.SetActiveView_Safe(view3d);
                activeUIDoc.SetActiveView_Safe(view);
            }
            catch (Exception ex)
            {
                // A failure while preparing views is only logged; the command goes on.
                BradeLia.Logging.Log.Instance.Error(ex);
            }

            try
            {
                // The settings reminder appears only when HangerInstancesExist reports none, so in
                // practice it comes before a project's first hanger; Cancel ends the command
                // before any change is made.
                if (!MelleVik.HELPERS.Updaters.FamilyTypesUpdater.HangerInstancesExist(doc))
                {
                    if (FabPro1.MessageBoxShow("IMPORTANT:  Prior to placing hangers, all HangerWorks project settings must be specified, especially those related to seismic.  The hanger engineering calculations depend on proper HangerWorks project settings.  Press OK to proceed or Cancel to end the command and review the settings.", MessageBoxButton.OKCancel, MessageBoxImage.Warning) == MessageBoxResult.Cancel)
                    {
                        return Result.Cancelled;
                    }
                }
            }
            catch (Exception e)
            {
                // Unlike the visibility step below, a failure here shows the full exception text
                // and lets the command continue.
                BradeLia.Logging.Log.Instance.Error(e);
                FabPro1.MessageBoxShow("There was a problem verifying project settings prior to placing hangers.\n\n" + e.ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
            }

            try
            {
                // Check generic models category visible if not, show category visible in active view to enable placing hanger
                if (!MelleVik.HELPERS.FamilyHelper.IsCategoryVisibleInActiveView(activeUIDoc, "Generic Models"))
                {
                    if (FabPro1.MessageBoxShow("Do you want the hanger family to be visible in the active view?", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        MelleVik.HELPERS.FamilyHelper.MakeCategoryVisibleInActiveView(activeUIDoc, "Generic Models");
                    }
                }
            }
            catch (Exception e)
            {
                BradeLia.Logging.Log.Instance.Error(e);
                FabPro1.MessageBoxShow("There was a problem placing the hanger.\n\n" + e.Message, MessageBoxButton.OK, MessageBoxImage.Error);
                // A failure while checking or changing category visibility ends the command with
                // Failed.
                return Result.Failed;
            }
            // Sits outside any try, so an exception here propagates out of Run.
            FabPro1.InitializeProjectParametersAndFilters(doc); // make sure all project params are there first

            try
            {
                var connectableIds = new List<ElementId>();
                try
                {
                    // Every exception from the pick, including the user pressing Esc, is treated
                    // as a cancel.
                    connectableIds = activeUIDoc.Selection.PickObjects(ObjectType.Element, new ConnectableFilter(true, false), "Please select cable tray, conduit, duct or pipe.").Select(p => p.ElementId).ToList();
                }
                catch
                {
                    return Result.Cancelled;
                }

                var selectedConnectables = connectableIds.Select(x => doc.GetElement(x)).ToList();
                // A system graph collection is built from the selection, and its element ids go to
                // UpdateWeight before the helper used for placement is created.
                var systemGraphCollection = SystemGraphCollectionExtensions.Create(doc, null, selectedConnectables);
                var updateWeight = new UpdateWeight();
                updateWeight.ExecuteInternal(activeUIDoc, doc, systemGraphCollection.GetSystemElementIdList());
                // The helper builds its own system graph collection; connectables are looked up in
                // its ConnectableDict by UniqueId, and an element missing there throws into the
                // outer catch.
                var helper = new ConnectableHelper(doc, connectableIds.Select(p => doc.GetElement(p)).ToList(), null);

                var connectables = connectableIds
                    .Select(p => doc.GetElement(p))
                    .ToList()
                    .Select(p => helper.systemGraphCollection.ConnectableDict[p.UniqueId])
                    .ToList();

                if (connectables.Count == 0)
                {
                    return Result.Failed;
                }

                // Start point, end point and direction come only from the first picked
                // connectable, so every pick is constrained to that element's line and each hanger
                // uses the same unit direction.
                var startPoint = connectables.FirstOrDefault().ConnectionStartPoint;
                var endPoint = connectables.FirstOrDefault().ConnectionEndPoint;
                var direction = endPoint - startPoint;
                direction = direction.Normalize();
                var rayTracer = new RayTracer(doc);

                // Loops until Select3DPointOnLine returns false (Esc or a pick error), so one run
                // can place many hangers.
                while (Select3DPointOnLine(activeUIDoc, startPoint, endPoint, "Select hanger insertion point.", out XYZ location))
                {
                    using (Transaction trans = new Transaction(doc))
                    {
                        trans.Start("BRATERIO HangerWorks - Place Hanger");
                        try
                        {
                            // Tag families are loaded inside the transaction because loading
                            // changes the document.
                            FamilyHelper.LoadTagFamilies(doc);
                            var coord = GetCoordForHanger(connectables, location, doc);
                            // A single connectable gets a width of Width plus twice WrapThickness
                            // and one Z, while several are grouped into elevation tiers with one Z
                            // per tier.
                            var hangerDefinition = connectables.Count == 1 ?
                                GetHangerDefinition(helper, connectables.FirstOrDefault(), direction, coord) :
                                GetHangerDefinition(helper, connectables, direction, coord);
                            placeHangerAttachment(helper, rayTracer, hangerDefinition);

                            trans.CommitAndLog();
                        }
                        catch (Exception ex)
                        {
                            // Only this hanger is rolled back and logged; the loop goes on to the
                            // next pick with no message.
                            trans.RollBack();
                            BradeLia.Logging.Log.Instance.Error(ex);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                BradeLia.Logging.Log.Instance.Error(ex);
                FabPro1.MessageBoxShow("There was a problem placing the hanger.\n\n" + ex.Message, MessageBoxButton.OK, MessageBoxImage.Error);
            }

            // Runs on normal exit and after the outer catch.
            activeUIDoc.CloseExtraViews_Safe(preExistingViews);

            return Result.Succeeded;
        }

        /// <summary>
        /// Z is the lowest Z among the Height outer points, insulation included; X and Y stay at
        /// the picked location unless two or more connectables span a width. Example: location
        /// (10,5,12), Height points at Z 11.2 and 11.6, and Width points (9,5,11.2) and (11,5,11.2)
        /// give (10,5,11.2).
        /// </summary>
        internal static XYZ GetCoordForHanger(
            List<ConnectableBase> connectables, 
            XYZ location, 
            Document doc)
        {
            var outerPointsZ = HangerHelpers.GetOuterPoints(
                connectables.Select(p => (p.Element, p.IsInsulationEnabled())).ToList(), 
                location,
                BradeLia.Common.Enumerations.OuterPointsCalcOption.Height);

            // When no outer points come back, the picked location's own Z is used.
            var zCoord = outerPointsZ.Count > 0 ? 
                outerPointsZ.Min(p => p.Z) : 
                location.Z;

            var coord1 = new XYZ(location.X, location.Y, zCoord);

            if (connectables.Count >= 2)
            {
                var outerPointsW = HangerHelpers.GetOuterPoints(
                    connectables.Select(p => (p.Element, p.IsInsulationEnabled())).ToList(),
                    coord1,
                    BradeLia.Common.Enumerations.OuterPointsCalcOption.Width);

                // Line.CreateBound throws for lines shorter than the short-curve tolerance, so
                // nearly coincident width points keep the picked X and Y.
                if (outerPointsW.FirstOrDefault().DistanceTo(outerPointsW.LastOrDefault()) > doc.Application.ShortCurveTolerance)
                {
                    var line = Line.CreateBound(
                        outerPointsW.FirstOrDefault(),
                        outerPointsW.LastOrDefault());

                    // With the normalized parameter 0.5, Evaluate returns the midpoint between the
                    // first and last width points.
                    var lineMid = line.Evaluate(0.5, true);
                    return new XYZ(lineMid.X, lineMid.Y, coord1.Z);
                }
            }

            return coord1;
        }

        /// <summary>
        /// Matches the single-connectable GetHangerDefinition but adds the unbounded line from
        /// startBounds to endBounds. Width is Width plus twice WrapThickness, e.g. 0.5 + 2 × 0.0833
        /// = 0.6667, and the element sits alone in tier 1.
        /// </summary>
        internal static TerminatingHangerDefinition GetTerminatingHangerDefinition(
            ConnectableHelper helper,
            ConnectableBase connectable,
            XYZ direction,
            XYZ location,
            XYZ startBounds,
            XYZ endBounds,
            StraightSpanDefinition straightSpanDefinition = null)
        {
            var coord = GetCoordForHanger(new List<ConnectableBase>() { connectable }, location, helper.Document);
            var hangerWidth = connectable.Width + (2 * connectable.WrapThickness);

            return new TerminatingHangerDefinition(
                straightSpanDefinition,
                direction,
                true,
                location,
                GeometryHelper.CreateLineBounded(startBounds, endBounds, false),
                hangerWidth,
                new List<double>() { coord.Z },
                new Dictionary<int, List<IConnectable>>() { { 1, new List<IConnectable>() { connectable } } },
                helper);
        }

        internal static TerminatingHangerDefinition GetTerminatingHangerDefinition(
            ConnectableHelper helper,
            List<ConnectableBase> connectables,
            XYZ direction,
            XYZ location,
            XYZ startBounds,
            XYZ endBounds,
            StraightSpanDefinition straightSpanDefinition = null)
        {
            // ProjectSettings supplies the HangerVerticalProximity used to split the connectables
            // into tiers.
            var tierDict = calculateTierDict(ProjectSettings.Instance(helper.Document), connectables.OfType<IConnectable>().ToList(), location);

            return GetTerminatingHangerDefinition(
                helper, 
                tierDict, 
                direction, 
                location, 
                startBounds, 
                endBounds, 
                straightSpanDefinition);
        }

        /// <summary>
        /// Adds one bottom Z per tier, in the order the dictionary yields its tiers, so the Z list
        /// lines up with the tiers. Width is computed once over the elements of every tier at the
        /// location.
        /// </summary>
        internal static TerminatingHangerDefinition GetTerminatingHangerDefinition(
            ConnectableHelper helper,
            Dictionary<int, List<IConnectable>> connectablesDict,
            XYZ direction,
            XYZ location,
            XYZ startBounds,
            XYZ endBounds,
            StraightSpanDefinition straightSpanDefinition = null)
        {
            List<double> zCoordList = new List<double>();
            foreach (var item in connectablesDict)
            {
                var coord = GetCoordForHanger(item.Value.OfType<ConnectableBase>().ToList(), location, helper.Document);
                zCoordList.Add(coord.Z);
            }

            var hangerWidth = HangerHelpers.CalculateHangerWidth(
                connectablesDict.SelectMany(p => p.Value)
                    .OfType<ConnectableBase>()
                    .ToList()
                    .Select(p => p.Element)
                    .ToList(), 
                location,
                true);

            return new TerminatingHangerDefinition(
              straightSpanDefinition,
              direction,
              true,
              location,
              GeometryHelper.CreateLineBounded(startBounds, endBounds, false),
              hangerWidth,
              zCoordList,
              connectablesDict,
              helper);
        }

        /// <summary>
        /// Single-element form: one tier keyed 1 and one Z. straightSpanDefinition stays null when
        /// the caller, such as Run, gives none.
        /// </summary>
        internal static HangerDefinition GetHangerDefinition(
            ConnectableHelper helper,
            ConnectableBase connectable,
            XYZ direction,
            XYZ location,
            StraightSpanDefinition straightSpanDefinition = null)
        {
            var coord = GetCoordForHanger(new List<ConnectableBase>() { connectable }, location, helper.Document);
            var hangerWidth = connectable.Width + (2 * connectable.WrapThickness);

            return new HangerDefinition(
                straightSpanDefinition,
                direction,
                true,
                location,
                hangerWidth,
                new List<double>() { coord.Z },
                new Dictionary<int, List<IConnectable>>() { { 1, new List<IConnectable>() { connectable } } },
                helper);
        }

        internal static HangerDefinition GetHangerDefinition(
            ConnectableHelper helper,
            List<ConnectableBase> connectables,
            XYZ direction,
            XYZ location,
            StraightSpanDefinition straightSpanDefinition = null)
        {
            var dict = calculateTierDict(ProjectSettings.Instance(helper.Document), connectables.OfType<IConnectable>().ToList(), location);
            // The multi-connectable path always goes through tier grouping, even when every
            // element ends up in one tier.
            return GetHangerDefinition(helper, dict, direction, location, straightSpanDefinition);
        }

        /// <summary>
        /// Same tier handling as the dictionary overload of GetTerminatingHangerDefinition, without
        /// bounds.
        /// </summary>
        internal static HangerDefinition GetHangerDefinition(
            ConnectableHelper helper,
            Dictionary<int, List<IConnectable>> connectablesDict,
            XYZ direction,
            XYZ location,
            StraightSpanDefinition straightSpanDefinition = null)
        {
            List<double> zCoordList = new List<double>();
            foreach (var item in connectablesDict)
            {
                var coord = GetCoordForHanger(item.Value.OfType<ConnectableBase>().ToList(), location, helper.Document);
                zCoordList.Add(coord.Z);
            }

            var connectables = connectablesDict.SelectMany(p => p.Value).OfType<ConnectableBase>().ToList();
            var hangerWidth = HangerHelpers.CalculateHangerWidth(connectables.Select(p => p.Element).ToList(), location, true);

            return new HangerDefinition(
               straightSpanDefinition,
               direction,
               true,
               location,
               hangerWidth,
               zCoordList,
               connectablesDict,
               helper);
        }

        /// <summary>
        /// Rebuilds a definition for every HangerAttachment in the helper's graph. Width is the
        /// length of the first tier line (0 with no tiers), each tier gives the Z of its start
        /// point, and the straight span is null.
        /// </summary>
        internal static List<HangerDefinition> PopulateHangerAttachments(ConnectableHelper helper)
        {
            var hangerAttachments = helper.systemGraphCollection.AttachmentDict.Values.Where(a => a is HangerAttachment).OfType<HangerAttachment>();
            var hangerDefinitions = new List<HangerDefinition>();
            foreach (var hangerAttachment in hangerAttachments)
            {
                var hangerWidth = 0d;
                var line = hangerAttachment.TierList.FirstOrDefault();
                if (line != null)
                {
                    hangerWidth = line.Length;
                }

                var zCoordList = new List<double>();
                foreach (var tier in hangerAttachment.TierList)
                {
                    zCoordList.Add(tier.GetEndPoint(0).Z);
                }

                hangerDefinitions.Add(new HangerDefinition(
                    null,
                    hangerAttachment.Direction,
                    true,
                    hangerAttachment.Location,
                    hangerWidth,
                    zCoordList,
                    hangerAttachment.ConnectablesByTierDict,
                    helper));
            }

            return hangerDefinitions;
        }

        /// <summary>
        /// The new definition is appended to those of existing hangers so that PlaceHanger gets
        /// every hanger's definition along with the new one. Its message and tier outputs are
        /// dropped, and Run ignores the returned attachment.
        /// </summary>
        private static HangerAttachment placeHangerAttachment(
            ConnectableHelper helper,
            RayTracer rayTracer,
            HangerDefinition hangerDefinition)
        {
            var totalHangerDefinitions = PopulateHangerAttachments(helper);
            totalHangerDefinitions.Add(hangerDefinition);
            var attachment = Standards.Instance(helper.Document).PlaceHanger(
                hangerDefinition,
                totalHangerDefinitions,
                helper.systemGraphCollection,
                rayTracer,
                out var tempMsg,
                out var tierInfo);

            return attachment;
        }

        /// <summary>
        /// A throwaway transaction sets a sketch plane through startPoint so PickPoint can work in
        /// 3D, then the picked point is projected onto the bounded segment. True is returned only
        /// after a successful pick, with the projected point in selectedPt.
        /// </summary>
        private bool Select3DPointOnLine(UIDocument uiDocument, XYZ startPoint, XYZ endPoint, string sPrompt, out XYZ selectedPt)
        {
            bool success = false;
            selectedPt = XYZ.Zero;

            using (Transaction trans = new Transaction(uiDocument.Document))
            {
                trans.Start("BRATERIO HangerWorks - Select 3D Point");                

                var lineDirection = endPoint - startPoint;
                var planeNormal = XYZ.BasisZ;

                // A line with Z change of 0.001 or less keeps a horizontal plane. For a sloped
                // line, (d × h) × d is perpendicular to d and lies in d's vertical plane, so the
                // plane contains the line. Example: d = (1,0,1) gives (1,0,-1), flipped to
                // (-1,0,1).
                if (Math.Abs(lineDirection.Z) > 0.001)
                {
                    var horizontalOnly = new XYZ(lineDirection.X, lineDirection.Y, 0);
                    planeNormal = lineDirection.CrossProduct(horizontalOnly).CrossProduct(lineDirection);
                    // The flip keeps the normal pointing upward, so the plane faces up in the
                    // view.
                    if (planeNormal.Z < 0) planeNormal = -planeNormal;
                    planeNormal = planeNormal.Normalize();
                }

                var plane = Plane.CreateByNormalAndOrigin(planeNormal, startPoint);
                var sketchPlane = SketchPlane.Create(uiDocument.Document, plane);

                // PickPoint picks on the active view's work plane, so the sketch plane has to be
                // assigned before picking.
                uiDocument.ActiveView.SketchPlane = sketchPlane;
                uiDocument.ActiveView.ShowActiveWorkPlane();

                try
                {
                    selectedPt = uiDocument.Selection.PickPoint(sPrompt);

                    var line = GeometryHelper.CreateLineBounded(startPoint, endPoint, false);
                    // Projection onto the bounded line yields the nearest point on the segment, so
                    // a pick beyond the ends falls back to an endpoint.
                    var intresult = line.Project(selectedPt);
                    selectedPt = intresult.XYZPoint;

                    success = true;
                }
                catch (Autodesk.Revit.Exceptions.OperationCanceledException)
                {
                    // no-op
                }
                catch (Exception ex)
                {
                    BradeLia.Logging.Log.Instance.Error(ex);
                }

                // The rollback always runs, discarding the sketch plane and the view's work-plane
                // assignment.
                trans.RollBack();
            }

            return success;
        }

        private static Dictionary<int, List<IConnectable>> calculateTierDict(ProjectSettings projectSettings, List<IConnectable> connectables, XYZ pt)
        {
            // Groups elements by elevation, then maps each tier's elements back to their
            // connectables.
            return convertTierDict(connectables, calculateElementTierDict(projectSettings, connectables, pt));
        }

        // this method sorts elements into tiers based on elevation between elements (so they are vertically ordered) and then 
        // based on whether the elevation change beyond the project setting
        private static Dictionary<int, List<Element>> calculateElementTierDict(ProjectSettings projectSettings, List<IConnectable> connectables, XYZ pt)
        {
            var elementTierDict = new Dictionary<int, List<Element>>();// KEY=Tier, VALUE=List of Elements in that Tier

            // the items are 'vertically ordered' from lowest to highest by elevation
            var supportedElementsWithElevations = HangerAttachment.GetSupportedElementsWithElevations(pt, connectables.OfType<ConnectableBase>().Select(p => p.Element).ToList()).OrderBy(p => p.elevation).ToList();

            // The first tier's base is the lowest elevation; with no elements the loop never runs
            // and the result is empty.
            var _currentTierElevation = supportedElementsWithElevations.Count > 0 ? supportedElementsWithElevations.FirstOrDefault().elevation : 0; // let's start out with the lowest elevation element

            var currentTier = new List<Element>();

            foreach (var supportedElement in supportedElementsWithElevations)
            {
                // Each element is compared with the first elevation of the current tier, not with
                // its neighbour. Example: proximity 0.5 and elevations 10.0, 10.3, 10.6, 11.5 give
                // tiers {1: 10.0, 10.3}, {2: 10.6}, {3: 11.5}, because 10.6 − 10.0 = 0.6.
                bool isElevationWithinProximity = supportedElement.elevation - _currentTierElevation <= projectSettings.HangerVerticalProximity;

                if (isElevationWithinProximity)
                {
                    currentTier.Add(supportedElement.element);
                }
                else
                {
                    // Keys are assigned as Count + 1, so tiers are numbered 1, 2, 3… from lowest
                    // to highest.
                    elementTierDict.Add(elementTierDict.Count + 1, currentTier);
                    _currentTierElevation = supportedElement.elevation;
                    currentTier = new List<Element>() { supportedElement.element };
                }
            }


            if (currentTier.Count > 0)
            {
                // The last tier only closes here, after the loop.
                elementTierDict.Add(elementTierDict.Count + 1, currentTier);
            }

            return elementTierDict;
        }

        /// <summary>
        /// Maps each tier's elements back to ConnectableBase items by element id. Items keep the
        /// order of the input list, not elevation order, and connectables that are not
        /// ConnectableBase are dropped.
        /// </summary>
        private static Dictionary<int, List<IConnectable>> convertTierDict(List<IConnectable> connectables, Dictionary<int, List<Element>> tierDict)
        {
            var convertedDict = new Dictionary<int, List<IConnectable>>();
            var conns = connectables.OfType<ConnectableBase>().ToList();
            foreach (var item in tierDict)
            {
                var tierConnectableIds = new HashSet<ElementId>(item.Value.Select(p => p.Id).Distinct());

                var tierConnectables = conns.Where(p => tierConnectableIds.Contains(p.Element.Id))
                    .ToList()
                    .OfType<IConnectable>().ToList();

                convertedDict.Add(item.Key, tierConnectables);
            }

            return convertedDict;
        }
    }
}
