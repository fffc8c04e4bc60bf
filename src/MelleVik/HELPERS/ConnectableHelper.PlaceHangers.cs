/*
 * Refines a shared list of hanger definitions and then places hangers for them in a Revit
 * document. The seismic pass walks each unique straight run and flags hangers that should carry
 * transverse or longitudinal seismic supports. The merge passes combine nearby hangers into a new,
 * wider definition and switch the originals off through IsPlaceHanger. The expand passes grow the
 * definitions still marked for placement to cover further straight spans, and the overlap pass
 * switches off one of any two hangers that sit too close together. All of these passes share
 * hangerDefinitionList and the progress dialog, and each filter on IsPlaceHanger sees the results
 * of earlier passes. PlaceHangers then turns every definition still enabled into an attachment or
 * reuses a locked one, places seismic supports, validates zones of influence and reports any
 * errors together.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using SydeNor.Common.UI;
using SydeNor.MepSystems.Model;
using MelleVik.Commands;
using MelleVik.HELPERS.Extensions;
using MelleVik.HELPERS.Reports.Models;
using MelleVik.MepSystems;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelleVik.HELPERS
{
    internal partial class ConnectableHelper
    {
        #region Helper Methods For Mergin Hangers

        /// <summary>
        /// Runs only when seismic calculations are enabled in the project settings, and only sets
        /// the IsPlaceTransverseSeismicSupport and IsPlaceLongitudinalSeismicSupport flags. Hangers
        /// for which IsSeismicExempt returns true are never flagged, but they still count for
        /// spacing.
        /// </summary>
        private void LocateSeismicSupports()
        {
            if (Reports.Models.ProjectSettings.Instance(document).IsEnableSeismicCalculations)
            {
                foreach (StraightRunDefinition srd in GetUniqueStraightRuns(hangerDefinitionList, systemGraphCollection))
                {
                    // First() and Last() throw if a run has no hangers, so each run is expected to
                    // hold at least one. With a single hanger, the first and last are the same
                    // definition.
                    HangerDefinition previousHangerDefinition = srd.Hangers.First();
                    if (!previousHangerDefinition.IsSeismicExempt())
                    {
                        previousHangerDefinition.IsPlaceTransverseSeismicSupport = true;
                    }

                    HangerDefinition hangerDefinitionLast = srd.Hangers.Last();
                    if (!hangerDefinitionLast.IsSeismicExempt())
                    {
                        hangerDefinitionLast.IsPlaceTransverseSeismicSupport = true;
                    }

                    double maxTransverseSpacing = 0.0D;
                    double maxLongitudinalSpacing = 0.0D;
                    double maxSpacing = 0.0D;

                    GetMaxSeismicSpacing(Document, srd.Connectables, srd.Hangers, out maxTransverseSpacing, out maxLongitudinalSpacing, out maxSpacing);

                    // Measures the run length along the first hanger's direction, so any sideways
                    // offset between the end hangers does not add to the length. The absolute
                    // value keeps the result positive whichever way the direction points.
                    double srdLength = Math.Abs(previousHangerDefinition.Direction.DotProduct(hangerDefinitionLast.Location - previousHangerDefinition.Location));

                    // A zero-length run gets only its end flags, set above. Skipping it also keeps
                    // the divisions below from working on a zero length.
                    if (srdLength == 0.0D)
                    {
                        continue;
                    }

                    if (maxSpacing > 0.0D)
                    {
                        // Works out how many equal intervals are needed so that no interval is
                        // longer than maxSpacing. For example, a length of 100 with a maxSpacing
                        // of 40 gives ceil(2.5) = 3 intervals, so the target spacing is 33.33. A
                        // result of 1 means the end supports alone are enough.
                        int numExcessHangersTransverse = (int)Math.Ceiling(srdLength / maxSpacing);

                        {
                            if (numExcessHangersTransverse > 1)
                            {
                                double optimalTransverseSpacing = srdLength / numExcessHangersTransverse;
                                HangerDefinition hangerPrevious = previousHangerDefinition;

                                // Walks the hangers after the first and measures each one's
                                // distance from the last hanger chosen, not from its direct
                                // neighbour. Nothing happens until that distance reaches the
                                // target spacing, with a 0.0001 tolerance. The hanger is then
                                // flagged if it is still within maxSpacing. Otherwise the hanger
                                // before it is flagged, and the walk continues from whichever
                                // hanger was chosen.
                                for (int i = 1; i < srd.Hangers.Count; i++)
                                {
                                    double spacingCurrent = Math.Abs(hangerPrevious.Direction.DotProduct(srd.Hangers[i].Location - hangerPrevious.Location));

                                    if (spacingCurrent > optimalTransverseSpacing ||
                                        Math.Abs(spacingCurrent - optimalTransverseSpacing) < 0.0001)
                                    {
                                        if (spacingCurrent <= maxSpacing)
                                        {
                                            if (!srd.Hangers[i].IsSeismicExempt())
                                            {
                                                srd.Hangers[i].IsPlaceTransverseSeismicSupport = true;
                                            }
                                            hangerPrevious = srd.Hangers[i];
                                        }
                                        else
                                        {
                                            if (!srd.Hangers[i - 1].IsSeismicExempt())
                                            {
                                                srd.Hangers[i - 1].IsPlaceTransverseSeismicSupport = true;
                                            }
                                            hangerPrevious = srd.Hangers[i - 1];
                                        }
                                    }
                                }
                            }
                        }
                    }

                    if (maxLongitudinalSpacing > 0.0D)
                    {
                        // Adds one to the interval count, so longitudinal supports are spaced more
                        // tightly than the limit requires. For example, a length of 100 with
                        // maxLongitudinalSpacing 40 gives ceil(2.5) + 1 = 4 intervals and a target
                        // spacing of 25.
                        int numExcessLongitudinalSupports = (int)Math.Ceiling(srdLength / maxLongitudinalSpacing) + 1;

                        double optimalLongitudinalSpacing = srdLength / numExcessLongitudinalSupports;
                        HangerDefinition hangerPrevious = previousHangerDefinition;

                        int hangerCount = srd.Hangers.Count;
                        // With more than two hangers the last one is left out of the longitudinal
                        // walk. With one or two hangers every index from 1 upward is still
                        // checked.
                        if (hangerCount > 2)
                        {
                            hangerCount--;
                        }
                        // Uses the same walk as the transverse pass: distances are measured from
                        // the last hanger chosen. The current hanger is flagged if it is within
                        // maxLongitudinalSpacing, and the one before it is flagged if not.
                        for (int i = 1; i < hangerCount; i++)
                        {
                            double spacingCurrent = Math.Abs(hangerPrevious.Direction.DotProduct(srd.Hangers[i].Location - hangerPrevious.Location));

                            if (spacingCurrent > optimalLongitudinalSpacing ||
                                Math.Abs(spacingCurrent - optimalLongitudinalSpacing) < 0.0001)
                            {
                                if (spacingCurrent <= maxLongitudinalSpacing)
                                {
                                    if (!srd.Hangers[i].IsSeismicExempt())
                                    {
                                        srd.Hangers[i].IsPlaceLongitudinalSeismicSupport = true;
                                    }

                                    hangerPrevious = srd.Hangers[i];
                                }
                                else
                                {
                                    if (!srd.Hangers[i - 1].IsSeismicExempt())
                                    {
                                        srd.Hangers[i - 1].IsPlaceLongitudinalSeismicSupport = true;
                                    }

                                    hangerPrevious = srd.Hangers[i - 1];
                                }
                            }
                        }
                    }
                }
            }
        }

        private void MergeHangersTerminatingStraightRunLocations()
        {
            // Orders terminating definitions by their connectable straight span length, shortest
            // first. The list is a snapshot, so definitions inserted during the loop are not
            // visited by it.
            List<TerminatingHangerDefinition> THDefinitionList = hangerDefinitionList
                .Where(d => d is TerminatingHangerDefinition)
                .OrderBy(d => d.ConnectableStraightSpanLength(straightSpanDefinitionList))
                .Select(d => d as TerminatingHangerDefinition).ToList();

            multiStepProgressDialog.CurrentProcess = 0;
            multiStepProgressDialog.MaximumProcesses = THDefinitionList.Count;
            multiStepProgressDialog.Step = "Merging Terminating Hangers";
            multiStepProgressDialog.IncrementStep();

            for (int i = 0; i < THDefinitionList.Count; i++)
            {
                DebugWriteLine("Processing " + THDefinitionList[i].GetType().Name + " " + THDefinitionList[i].ID);
                multiStepProgressDialog.IncrementProcess();
                // This shared list is reset for every hanger before
                // FindHangersTerminatingStraightRunsThatCanBeMerged fills it again, so results
                // from one hanger do not carry over to the next.
                mergedTerminatingHangerInfoList.Clear();
                // PerpVector of the hanger direction with the Z axis gives the axis along which
                // each merged hanger's HorzOffset is measured. The new hanger is also moved along
                // this axis.
                XYZ direction = THDefinitionList[i].Direction.PerpVector(XYZ.BasisZ).Normalize();

                // This is a cheap test against every terminating definition. The more costly
                // search below runs only if at least one candidate passes it.
                if (THDefinitionList.Where(t => CanHangersTerminatingStraightRunsPossiblyBeMerged(THDefinitionList[i], t, direction)).Count() > 0)
                {
                    Line hangerSpanLocationLongest = null;
                    List<double> spans = null;
                    Dictionary<int, List<IConnectable>> dictionarySpanConnectables = null;

                    List<MergedTerminatingHangerInfo> mergedHangerInfoList = FindHangersTerminatingStraightRunsThatCanBeMerged(THDefinitionList[i],
                        mergedTerminatingHangerInfoList, out hangerSpanLocationLongest, out spans, out dictionarySpanConnectables);

                    // A merge needs more than one entry in the result. Otherwise the hangers are
                    // left as they are.
                    if (mergedHangerInfoList.Count > 1)
                    {
                        // Builds the combined width as an envelope of offsets along the
                        // across-axis. It starts with the current hanger, centred at 0. For
                        // example, a current width of 2 gives [-1, 1]. A merged hanger at offset 3
                        // with width 2 adds [2, 4], so the envelope becomes [-1, 4]: a new width
                        // of 5, centred at offset 1.5.
                        double maxOffset = THDefinitionList[i].Width / 2;
                        double minOffset = -maxOffset;

                        foreach (MergedTerminatingHangerInfo mh in mergedHangerInfoList)
                        {
                            double minH = mh.HorzOffset - mh.HangerDefinition.Width / 2;
                            double maxH = mh.HorzOffset + mh.HangerDefinition.Width / 2;
                            if (minH < minOffset)
                                minOffset = minH;
                            if (maxH > maxOffset)
                                maxOffset = maxH;
                        }

                        double newWidth = maxOffset - minOffset;
                        // Centres the new hanger on the envelope midpoint, measured from end point
                        // 1 of the longest span line rather than from the current hanger's
                        // location.
                        XYZ newLocation = hangerSpanLocationLongest.GetEndPoint(1) + (minOffset + newWidth / 2) * direction;

                        List<ConnectableBase> connectablesNew = dictionarySpanConnectables.SelectMany(p => p.Value).OfType<ConnectableBase>().ToList();
                        // If all merged spans share a single connectable, the single-connectable
                        // overload is used. Otherwise the whole span-to-connectables dictionary is
                        // passed in.
                        TerminatingHangerDefinition newHangerDefinition = connectablesNew.Count == 1 ? PlaceHanger.GetTerminatingHangerDefinition(
                                                                                 this, connectablesNew.FirstOrDefault(),
                                                                                 hangerSpanLocationLongest.Direction, newLocation,
                                                                                 hangerSpanLocationLongest.GetEndPoint(0), hangerSpanLocationLongest.GetEndPoint(1)) :
                                                                             PlaceHanger.GetTerminatingHangerDefinition(
                                                                                 this, dictionarySpanConnectables,
                                                                                 hangerSpanLocationLongest.Direction, newLocation,
                                                                                 hangerSpanLocationLongest.GetEndPoint(0), hangerSpanLocationLongest.GetEndPoint(1));

                        // Inserts the new definition just before the current one, so later passes
                        // meet it in that position in the shared list.
                        hangerDefinitionList.Insert(hangerDefinitionList.IndexOf(THDefinitionList[i]), newHangerDefinition);
                        DebugWriteLine("New " + newHangerDefinition.DebugOutputString());

                        // Each merged hanger is moved onto the new hanger's across-axis line
                        // before it is disabled. Its location is set to the point where that line
                        // meets its LocationBounds, projected onto a plane spanned by the bounds
                        // direction and its perpendicular.
                        Line line = Line.CreateUnbound(newHangerDefinition.Location, direction);
                        foreach (MergedTerminatingHangerInfo mh in mergedHangerInfoList)
                        {
                            DebugWriteLine("Disabling " + mh.GetType().Name + " " + mh.HangerDefinition.ID);

                            XYZ origin = mh.HangerDefinition.LocationBounds.GetEndPoint(0);
                            XYZ v1 = (mh.HangerDefinition.LocationBounds.GetEndPoint(1) - origin).Normalize();
                            XYZ v2 = v1.PerpVector(XYZ.BasisZ).Normalize();

                            // If the bounds direction or its perpendicular is vertical, the hanger
                            // is disabled without being moved.
                            if (v1.IsAlmostEqualTo(XYZ.BasisZ) || v1.IsAlmostEqualTo(XYZ.BasisZ.Negate()) ||
                                v2.IsAlmostEqualTo(XYZ.BasisZ) || v2.IsAlmostEqualTo(XYZ.BasisZ.Negate()))
                            {
                                mh.HangerDefinition.IsPlaceHanger = false;
                                continue;
                            }

                            Plane plane = Plane.CreateByOriginAndBasis(origin, v1, v2);

                            XYZ ptIntersection = XYZ.Zero;
                            // If the line does not meet the bounds, the location stays where it
                            // was. The hanger is still disabled.
                            if (line.Intersect(mh.HangerDefinition.LocationBounds, double.MaxValue, out ptIntersection) !=
                                SetComparisonResult.Disjoint)
                            {
                                mh.HangerDefinition.Location = plane.OrthoProjectOnto(ptIntersection);
                            }

                            mh.HangerDefinition.IsPlaceHanger = false;
                        }
                    }
                }
            }
            // Writes the whole shared list, including the disabled definitions, to the debug
            // output after the merge.
            DebugWriteLine("hangerDefinitionList");
            foreach (HangerDefinition hangerDefinition in hangerDefinitionList)
            {
                DebugWriteLine(hangerDefinition.DebugOutputString());
            }
        }

        private void ExpandHangersTerminatingStraightRuns()
        {
            // Only terminating definitions still marked for placement are expanded, so hangers
            // turned off by a merge are left alone.
            List<TerminatingHangerDefinition> THList = hangerDefinitionList
                .Where(d => d is TerminatingHangerDefinition && d.IsPlaceHanger)
                .Select(d => d as TerminatingHangerDefinition)
                .ToList();

            multiStepProgressDialog.CurrentProcess = 0;
            multiStepProgressDialog.MaximumProcesses = THList.Count;
            multiStepProgressDialog.Step = "Expanding Terminating Hangers";
            multiStepProgressDialog.IncrementStep();

            for (int i = 0; i < THList.Count; i++)
            {
                DebugWriteLine("Processing " + THList[i].GetType().Name + " " + THList[i].ID);

                multiStepProgressDialog.IncrementProcess();
                // Clears the shared merge list for each hanger in the same way as the merge pass.
                mergedTerminatingHangerInfoList.Clear();

                XYZ direction = THList[i].Direction.PerpVector(XYZ.BasisZ).Normalize();

                List<StraightSpanDefinition> straightSpanDefinitionListExpandTo;

                if (CanHangerTerminatingStraightRunBeExpanded(THList[i], direction, out straightSpanDefinitionListExpandTo))
                {
                    DebugWriteLine("Expanding TH " + THList[i].ID);
                    // Expands over the returned spans in order of their distance in the XY plane,
                    // nearest first, so the definition grows outward step by step.
                    foreach (StraightSpanDefinition straightSpanDefinition in straightSpanDefinitionListExpandTo.OrderBy(x => x.DistanceInXYPlaneTo(THList[i])))
                    {
                        DebugWriteLine("Before Expand " + THList[i].DebugOutputStringDetailed());
                        THList[i].ExpandHangerToIncludeStraightSpan(straightSpanDefinition);
                        DebugWriteLine("After Expand " + THList[i].DebugOutputStringDetailed());
                    }
                }
            }
        }

        private void MergeHangersWithinStraightRunLocations()
        {
            // Selects every non-terminating definition, including any already disabled, ordered by
            // connectable straight span length with the shortest first. The snapshot means
            // definitions inserted here are not processed again in this loop.
            List<HangerDefinition> straightRunHangerDefinitionList = hangerDefinitionList
                .Where(d => !(d is TerminatingHangerDefinition))
                .OrderBy(d => d.ConnectableStraightSpanLength(straightSpanDefinitionList))
                .ToList();

            multiStepProgressDialog.CurrentProcess = 0;
            multiStepProgressDialog.MaximumProcesses = straightRunHangerDefinitionList.Count;
            multiStepProgressDialog.Step = "Merging Straight Run Hangers";
            multiStepProgressDialog.IncrementStep();

            for (int i = 0; i < straightRunHangerDefinitionList.Count; i++)
            {
                DebugWriteLine("Processing " + straightRunHangerDefinitionList[i].GetType().Name + " " + straightRunHangerDefinitionList[i].ID);
                multiStepProgressDialog.IncrementProcess();
                // Resets the shared within-run merge list before each search, so results from the
                // previous hanger are not carried over.
                mergedHangerInfoList.Clear();
                XYZ direction = straightRunHangerDefinitionList[i].Direction.PerpVector(XYZ.BasisZ).Normalize();

                if (straightRunHangerDefinitionList.Where(t => CanHangersWithinStraightRunsPossiblyBeMerged(straightRunHangerDefinitionList[i], t, direction)).Count() > 0)
                {
                    List<double> spans = null;
                    Dictionary<int, List<IConnectable>> dictionarySpanConnectables = null;

                    List<MergedHangerInfo> mergeableHangerInfoList = FindHangersWithinStraightRunsThatCanBeMerged(straightRunHangerDefinitionList[i],
                        mergedHangerInfoList, out spans, out dictionarySpanConnectables);

                    if (mergeableHangerInfoList.Count > 1)
                    {
                        // Uses the same width envelope as the terminating merge. Here it is
                        // centred on the current hanger's own location rather than on a span end
                        // point. For example, an envelope of [-1, 4] places the new hanger 1.5
                        // along the across-axis from the current location, with a width of 5.
                        double maxOffset = straightRunHangerDefinitionList[i].Width / 2;
                        double minOffset = -maxOffset;

                        foreach (MergedHangerInfo mh in mergeableHangerInfoList)
                        {
                            double minH = mh.HorzOffset - mh.HangerDefinition.Width / 2;
                            double maxH = mh.HorzOffset + mh.HangerDefinition.Width / 2;
                            if (minH < minOffset)
                                minOffset = minH;
                            if (maxH > maxOffset)
                                maxOffset = maxH;
                        }

                        double newWidth = maxOffset - minOffset;
                        XYZ newLocation = straightRunHangerDefinitionList[i].Location + (minOffset + newWidth / 2) * direction;

                        List<ConnectableBase> connectablesNew = dictionarySpanConnectables.SelectMany(p => p.Value).OfType<ConnectableBase>().ToList();
                        // A single shared connectable uses the single-connectable overload.
                        // Otherwise the flattened list of connectables is passed.
                        HangerDefinition newHangerDefinition = connectablesNew.Count == 1 ? PlaceHanger.GetHangerDefinition(
                                                                                 this, connectablesNew.FirstOrDefault(),
                                                                                 straightRunHangerDefinitionList[i].Direction, newLocation) :
                                                                             PlaceHanger.GetHangerDefinition(
                                                                                 this, connectablesNew,
                                                                                 straightRunHangerDefinitionList[i].Direction, newLocation);
                        hangerDefinitionList.Insert(hangerDefinitionList.IndexOf(straightRunHangerDefinitionList[i]), newHangerDefinition);
                        DebugWriteLine("New " + newHangerDefinition.DebugOutputString());

                        // The merged hangers are only disabled. Unlike the terminating merge,
                        // their locations are not changed.
                        foreach (MergedHangerInfo mh in mergeableHangerInfoList)
                        {
                            DebugWriteLine("Disabling " + mh.GetType().Name + " " + mh.HangerDefinition.ID);
                            mh.HangerDefinition.IsPlaceHanger = false;
                        }
                    }
                }
            }
            DebugWriteLine("hangerDefinitionList");
            foreach (HangerDefinition hangerDefinition in hangerDefinitionList)
            {
                DebugWriteLine(hangerDefinition.DebugOutputString());
            }
        }

        private void ExpandHangersWithinStraightRuns()
        {
            // Expands only non-terminating definitions still marked for placement. The check and
            // expansion calls are the same ones used for terminating hangers.
            List<HangerDefinition> straightRunHangerDefinitionList = hangerDefinitionList
                .Where(d => !(d is TerminatingHangerDefinition) && d.IsPlaceHanger)
                .ToList();

            multiStepProgressDialog.CurrentProcess = 0;
            multiStepProgressDialog.MaximumProcesses = straightRunHangerDefinitionList.Count;
            multiStepProgressDialog.Step = "Expanding Straight Run Hangers";
            multiStepProgressDialog.IncrementStep();

            for (int i = 0; i < straightRunHangerDefinitionList.Count; i++)
            {
                DebugWriteLine("Processing " + straightRunHangerDefinitionList[i].GetType().Name + " " + straightRunHangerDefinitionList[i].ID);

                multiStepProgressDialog.IncrementProcess();

                XYZ direction = straightRunHangerDefinitionList[i].Direction.PerpVector(XYZ.BasisZ).Normalize();

                List<StraightSpanDefinition> straightSpanDefinitionListExpandTo;

                if (CanHangerTerminatingStraightRunBeExpanded(straightRunHangerDefinitionList[i], direction, out straightSpanDefinitionListExpandTo))
                {
                    DebugWriteLine("Expanding SRH " + straightRunHangerDefinitionList[i].ID);
                    // Expands over the spans nearest first by XY distance, as in the terminating
                    // expansion.
                    foreach (StraightSpanDefinition straightSpanDefinition in straightSpanDefinitionListExpandTo.OrderBy(x => x.DistanceInXYPlaneTo(straightRunHangerDefinitionList[i])))
                    {
                        DebugWriteLine("Before Expand " + straightRunHangerDefinitionList[i].DebugOutputStringDetailed());
                        straightRunHangerDefinitionList[i].ExpandHangerToIncludeStraightSpan(straightSpanDefinition);
                        DebugWriteLine("After Expand " + straightRunHangerDefinitionList[i].DebugOutputStringDetailed());
                    }
                }
            }
        }

        /// <summary>
        /// Compares every enabled pair once, using the 3D distance between locations, and disables
        /// one of any pair closer than 0.25. Later hangers are disabled in preference to earlier
        /// ones, except that a terminating hanger wins over a non-terminating one listed before it.
        /// </summary>
        private void RemoveOverlappingHangers()
        {
            multiStepProgressDialog.CurrentProcess = 0;
            multiStepProgressDialog.MaximumProcesses = hangerDefinitionList.Count;
            multiStepProgressDialog.Step = "Remove Overlapping Hangers";
            multiStepProgressDialog.IncrementStep();

            for (int i = 0; i < hangerDefinitionList.Count; i++)
            {
                multiStepProgressDialog.IncrementProcess();
                if (hangerDefinitionList[i].IsPlaceHanger)
                {
                    for (int j = i + 1; j < hangerDefinitionList.Count; j++)
                    {
                        if (hangerDefinitionList[j].IsPlaceHanger)
                        {
                            double distance = (hangerDefinitionList[i].Location - hangerDefinitionList[j].Location).GetLength();
                            if (distance < 0.25)
                            {
                                // Example: if i is non-terminating and j is terminating, 0.1
                                // apart, i is disabled. If both are terminating, or both are
                                // non-terminating, j is disabled.
                                if (!(hangerDefinitionList[i] is TerminatingHangerDefinition) &&
                                    (hangerDefinitionList[j] is TerminatingHangerDefinition))
                                {
                                    // The inner loop keeps running after i is disabled, so i can
                                    // still cause later hangers within range to be disabled.
                                    hangerDefinitionList[i].IsPlaceHanger = false;
                                    DebugWriteLine("Removing Hanger ID:" + hangerDefinitionList[i].ID + " overlaps with ID:" + hangerDefinitionList[j].ID);
                                }
                                else
                                {
                                    hangerDefinitionList[j].IsPlaceHanger = false;
                                    DebugWriteLine("Removing Hanger ID:" + hangerDefinitionList[j].ID + " overlaps with ID:" + hangerDefinitionList[i].ID);
                                }
                            }
                        }
                    }
                }
            }
        }

        #endregion Helper Methods For Mergin Hangers

        #region Helper Methods For Placing Hangers

        /// <summary>
        /// Static method that works only on what it is given. Attachments are appended to
        /// hangerAttachmentList, and locked attachments that are matched are removed from
        /// lockedHangerAttachments, so the caller's lists change.
        /// </summary>
        private static void PlaceHangers(Autodesk.Revit.DB.Document document, MultiStepProgressDialog multiStepProgressDialog, 
            SystemGraphCollection systemGraphCollection, List<HangerDefinition> hangerDefinitionList, List<HangerAttachment> lockedHangerAttachments,
            List<FamilyInstance> AdditionalAnchorInstancesToValidate,
            ref List<HangerAttachment> hangerAttachmentList)
        {
            // This is a deferred query, so it checks IsPlaceHanger again each time it is
            // enumerated, including inside Standards.PlaceHanger.
            var hangerDefinitions = hangerDefinitionList.Where(d => d.IsPlaceHanger);

            multiStepProgressDialog.CurrentProcess = 0;
            multiStepProgressDialog.MaximumProcesses = hangerDefinitions.Count();
            multiStepProgressDialog.Step = "Placing Hangers";
            multiStepProgressDialog.IncrementStep();

            List<string> errors = new List<string>();

            // One ray tracer is shared by every hanger and every seismic placement in this call.
            RayTracer rayTracer = new RayTracer(document);

            // Links each definition to its new attachment so the seismic phase can find it. Locked
            // attachments that are reused are not added here.
            Dictionary<HangerDefinition, HangerAttachment> hangerToHangerAttachmentDict = new Dictionary<HangerDefinition, HangerAttachment>();
            Dictionary<HangerDefinition, Dictionary<int, TierInfo>> seismicSupportTierInfoDict = new Dictionary<HangerDefinition, Dictionary<int, TierInfo>>();

            foreach (HangerDefinition currentHangerDefinition in hangerDefinitions)
            {
                // A locked attachment is reused when it lies within 1.0 of the definition in the
                // XY plane, so height is ignored. Removing it afterwards means it can match only
                // one definition.
                HangerAttachment lockedHangerAttachment = lockedHangerAttachments.FirstOrDefault(h =>
                new XYZ(h.CurrentLocation.Point.X, h.CurrentLocation.Point.Y, 0.0).DistanceTo(new XYZ(currentHangerDefinition.Location.X, currentHangerDefinition.Location.Y, 0.0)) < 1.0);
                if (lockedHangerAttachment != null)
                {
                    hangerAttachmentList.Add(lockedHangerAttachment);
                    lockedHangerAttachments.Remove(lockedHangerAttachment);
                }
                else
                {
                    // Progress is advanced only for hangers that are actually placed, so reused
                    // locked hangers do not move the counter.
                    multiStepProgressDialog.IncrementProcess();
                    string errorMessage = string.Empty;

                    Dictionary<int, TierInfo> seismicTierInfoDict = null;
                    // Besides the attachment, this returns seismic tier info, which is kept only
                    // when it is non-empty. Seismic supports are placed in a second phase, after
                    // every hanger exists.
                    HangerAttachment hangerAttachment = Standards.Instance(document).PlaceHanger(currentHangerDefinition, hangerDefinitions, systemGraphCollection, rayTracer, out errorMessage, out seismicTierInfoDict);
                    if (seismicTierInfoDict != null && seismicTierInfoDict.Count > 0)
                    {
                        seismicSupportTierInfoDict[currentHangerDefinition] = seismicTierInfoDict;
                    }

                    if (hangerAttachment != null)
                    {
                        hangerAttachmentList.Add(hangerAttachment);
                        hangerToHangerAttachmentDict[currentHangerDefinition] = hangerAttachment;
                        // The connectables are copied into a list before each one is given the
                        // attachment, so the enumeration does not depend on the collections being
                        // changed.
                        foreach (IConnectable connectable in hangerAttachment.ConnectablesByTierDict.Values.SelectMany(c => c).ToList())
                        {
                            connectable.AddAttachment(hangerAttachment);
                        }
                    }
                    else
                    {
                        // Collects each distinct failure message once, so many similar failures
                        // lead to a single line in the report.
                        if (!errors.Contains(errorMessage))
                        {
                            errors.Add(errorMessage);
                        }
                    }
                }
            }

            List<StraightRunDefinition> straightRunDefinitions = GetUniqueStraightRuns(hangerDefinitionList, systemGraphCollection);
            List<HangerDefinition> hangerDefinitionSeismicExemptList = new List<HangerDefinition>();
            // Drops seismic entries for hangers that IsHangerSeismicExemptForSupportLength reports
            // as exempt for their support length. The exempt hangers are gathered first and
            // removed afterwards, so the dictionary is not changed while it is being iterated.
            foreach (HangerDefinition hangerDefinition in seismicSupportTierInfoDict.Keys)
            {
                if (IsHangerSeismicExemptForSupportLength(hangerDefinition, hangerToHangerAttachmentDict, straightRunDefinitions))
                {
                    hangerDefinitionSeismicExemptList.Add(hangerDefinition);
                }
            }

            foreach (var hd in hangerDefinitionSeismicExemptList)
            {
                seismicSupportTierInfoDict.Remove(hd);
            }

            // Resets the process counter before the seismic phase begins.
            multiStepProgressDialog.CurrentProcess = -1;
            multiStepProgressDialog.IncrementProcess();
            multiStepProgressDialog.MaximumProcesses = seismicSupportTierInfoDict.Count;
            multiStepProgressDialog.Step = "Placing Seismic Supports";
            multiStepProgressDialog.IncrementStep();

            foreach (var kvPair in seismicSupportTierInfoDict)
            {
                multiStepProgressDialog.IncrementProcess();
                string errorMessage = string.Empty;
                Standards.Instance(document).PlaceSeismicSupports(kvPair.Key, hangerToHangerAttachmentDict[kvPair.Key], rayTracer, kvPair.Value, out errorMessage);
                // An empty message means success. Only new, non-empty messages are added to the
                // error list.
                if (!string.IsNullOrEmpty(errorMessage) && !errors.Contains(errorMessage))
                {
                    errors.Add(errorMessage);
                }
            }

            //Validate zones of influence to ensure associated overlaps are included in hanger IDs
            ValidateHangerZonesOfInfluence(document, hangerAttachmentList, AdditionalAnchorInstancesToValidate);

            // Shows all distinct errors in one error dialog, with a header line followed by one
            // error per line.
            if (errors.Count > 0)
            {
                string errString = $"There was a problem placing some hangers.\n";

                foreach (string error in errors)
                {
                    errString += $"\n{error}";
                }
                ObroLix.HELPERS.Application.FabPro1.MessageBoxShow(errString,
                       System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }

        #endregion Helper Methods For Placing Hangers
    }
}
