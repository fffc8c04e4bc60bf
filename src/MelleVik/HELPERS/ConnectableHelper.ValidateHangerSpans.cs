/*
 * Checks the gravity spans around each hanger against a spacing rule and writes a pass, failure or
 * union-overlap message into the result parameter of each affected element. For every connectable
 * a hanger carries on a run, it measures backward to the previous hanger, a device, elbow or
 * horizontal bend, or the run start. It also measures forward to the next hanger, such a fitting,
 * or the run end, and marks the whole span as passing or failing. Results collect in two sets
 * shared across all hangers, so one hanger's passing span cannot undo a failure found by another.
 * The sets are written only after every span is measured, and union-overlap messages come last, so
 * they replace any span result on that union.
 */
using System.Collections.Generic;
using System.Windows.Documents;
using Autodesk.Revit.DB;
using Newtonsoft.Json;
using SydeNor.MepSystems.Model;
using MelleVik.Common;
using MelleVik.HELPERS.Extensions;
using MelleVik.HELPERS.Reports.Models;
using static MelleVik.HELPERS.Reports.Models.Standards;
using MelleVik.MepSystems;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelleVik.HELPERS
{
    partial class ConnectableHelper
    {
        /// <summary>
        /// Validates maximum hanger spacing ruling
        /// </summary>
        public static void ValidateHangerSpans(List<HangerAttachment> hangerAttachmentsToUpdate, SystemGraphCollection systemGraphCollection)
        {
            // Both sets only grow while spans are checked, and failure always wins. A connectable
            // that fails on any span moves out of passes into failures and never moves back.
            // The passes set holds the passing connectables, which get an empty result
            // further down.
            SortedSet<ConnectableBase> failures = new SortedSet<ConnectableBase>();
            SortedSet<ConnectableBase> passes = new SortedSet<ConnectableBase>();

            foreach (HangerAttachment hanger in hangerAttachmentsToUpdate)
            {
                // Only the horizontal part of the direction is kept, so every span below is
                // measured in plan and a change in elevation between two points adds no length.
                UV directionUV = new UV(hanger.Direction.X, hanger.Direction.Y);

                for (int tierId = 0; tierId < hanger.TierList.Count; tierId++)
                {
                    // Tier keys start at 1 while the loop index starts at 0, so index 0 maps to
                    // key 1. The first missing key ends the tier loop for this hanger, so tiers
                    // listed after a gap are not checked.
                    if (!hanger.ConnectablesByTierDict.ContainsKey(tierId + 1)) break;

                    foreach (ConnectableBase hangerConnectable in hanger.ConnectablesByTierDict[tierId + 1])
                    {
                        List<ConnectableBase> spanConnectables;
                        // Connectables listed among the branch connectables are not used as span
                        // anchors. A branch connectable's result can still be set further down,
                        // when the start or end of a run connects to it.
                        if (!systemGraphCollection.BranchConnectableDict.Values.Any(x => x.UniqueId == hangerConnectable.UniqueId))
                        {
                            // The run is the first list in the collection that contains this
                            // connectable's UniqueId. Its index in that run anchors the ranges cut
                            // backward and forward.
                            List<ConnectableBase> mainList = systemGraphCollection.AllConnectableLists.FirstOrDefault(l => l.Any(c => c.UniqueId == hangerConnectable.UniqueId));
                            int connectableIndex = mainList.FindIndex(c => c.UniqueId == hangerConnectable.UniqueId);
                            // Filled through the out parameter of the previous-hanger lookup, then
                            // reused for the next-hanger lookup.
                            int previousHangerPosition = -1;
                            XYZ startPoint = mainList[connectableIndex].ConnectionStartPoint;
                            UV hangerPoint = new UV(hanger.AttachmentPoint.ToPoint().X, hanger.AttachmentPoint.ToPoint().Y);

                            HangerAttachment prevHanger = GetPreviousHangerAttachment(hanger, mainList, connectableIndex, startPoint, out previousHangerPosition, LoadType.Gravity);
                            UV prevHangerPoint = UV.Zero;

                            if (prevHanger != null) //Hanger Attachment range
                            {
                                // The range includes both ends. With the previous hanger at index
                                // 2 and this connectable at 5, the count is 5 - 2 + 1 = 4,
                                // covering indices 2 to 5, so both carried connectables belong to
                                // the span.
                                spanConnectables = mainList.GetRange(previousHangerPosition, connectableIndex - previousHangerPosition + 1);
                                // A device, elbow or horizontal bend between the two hangers
                                // shortens the span. The measurement restarts at the end point of
                                // the last such fitting before this hanger, and that fitting's
                                // rule applies.
                                var lastFitting = spanConnectables.LastOrDefault(c => c.FittingType == FittingType.Device || c.FittingType == FittingType.Elbow || c.FittingType == FittingType.HorizontalBend);

                                if (lastFitting != null)
                                {
                                    prevHangerPoint = new UV(lastFitting.ConnectionEndPoint.X, lastFitting.ConnectionEndPoint.Y);

                                    // The XY offset is projected onto the hanger direction and its
                                    // absolute value is taken, so only distance along the run
                                    // counts: direction (1, 0) and offset (3, 4) give 3. The limit
                                    // adds 0.03125 / 12 ft, about 0.0026 ft, so with a rule value
                                    // of 5 a span of 5.002 still passes.
                                    if (Math.Abs(directionUV.DotProduct(hangerPoint - prevHangerPoint)) > lastFitting.GetHangerSpacingRule() + 0.03125 / 12) //Assuming all areas with 1/32" tolerance
                                        AddFailures(spanConnectables, failures, passes);
                                    else
                                        AddPassing(spanConnectables, failures, passes);
                                }
                                else
                                {
                                    // With no fitting in between, the span starts at the previous
                                    // hanger's attachment point. The rule of the first connectable
                                    // in the span, the one the previous hanger carries, applies.
                                    prevHangerPoint = new UV(prevHanger.AttachmentPoint.X, prevHanger.AttachmentPoint.Y);

                                    if (Math.Abs(directionUV.DotProduct(hangerPoint - prevHangerPoint)) > spanConnectables.First().GetHangerSpacingRule() + 0.03125 / 12) //Assuming all areas with 1/32" tolerance
                                        AddFailures(spanConnectables, failures, passes);
                                    else
                                        AddPassing(spanConnectables, failures, passes);
                                }
                            }
                            else // From start to hanger
                            {
                                // Without a previous hanger, the span runs from index 0 of the run
                                // to this connectable, inclusive.
                                spanConnectables = mainList.GetRange(0, connectableIndex + 1);
                                ConnectableBase? lastFitting = spanConnectables.LastOrDefault(c => c.FittingType == FittingType.Device || c.FittingType == FittingType.Elbow || c.FittingType == FittingType.HorizontalBend);

                                if (lastFitting != null)
                                {
                                    prevHangerPoint = new UV(lastFitting.ConnectionEndPoint.X, lastFitting.ConnectionEndPoint.Y);

                                    if (Math.Abs(directionUV.DotProduct(hangerPoint - prevHangerPoint)) > lastFitting.GetHangerSpacingRule() + 0.03125 / 12) //Assuming all areas with 1/32" tolerance
                                        AddFailures(spanConnectables, failures, passes);
                                    else
                                        AddPassing(spanConnectables, failures, passes);
                                }
                                else
                                {
                                    // With no hanger and no fitting behind this one, the span is
                                    // measured from the start point of the run's first
                                    // connectable.
                                    prevHangerPoint = new UV(mainList.First().ConnectionStartPoint.X, mainList.First().ConnectionStartPoint.Y);
                                    // The first connectable's rule is the default. It is replaced
                                    // below when the run starts at a branch connectable.
                                    double spanRule = spanConnectables.First().GetHangerSpacingRule();
                                    ConnectableBase? connectedToMainBranch = null;

                                    if (spanConnectables.First().Connections.Count > 0)
                                    {
                                        // The connection nearest the first connectable's start
                                        // point is taken as the connection at the run start, and
                                        // Connectable2 is the element on its other side.
                                        var startConnection = spanConnectables.First().Connections.OrderBy(c => c.Point.ToPoint().DistanceTo(spanConnectables.First().ConnectionStartPoint)).FirstOrDefault();
                                        // Only when that neighbour is one of the branch
                                        // connectables does its rule replace the default, and its
                                        // own result then follows this span's outcome.
                                        connectedToMainBranch = systemGraphCollection.BranchConnectableDict.Values.FirstOrDefault(c => c.UniqueId.Equals(startConnection.Connectable2.UniqueId));

                                        if (connectedToMainBranch != null)
                                            spanRule = connectedToMainBranch.GetHangerSpacingRule();
                                    }

                                    if (Math.Abs(directionUV.DotProduct(hangerPoint - prevHangerPoint)) > spanRule + 0.03125 / 12) //Assuming all areas with 1/32" tolerance
                                    {
                                        AddFailures(spanConnectables, failures, passes);

                                        // The neighbour moves from passes to failures, in the same
                                        // way AddFailures moves the span members.
                                        if (connectedToMainBranch != null)
                                        {
                                            if (passes.Contains(connectedToMainBranch))
                                                passes.Remove(connectedToMainBranch);
                                            failures.Add(connectedToMainBranch);
                                        }
                                    }
                                    else
                                    {
                                        AddPassing(spanConnectables, failures, passes);

                                        // The neighbour joins passes only if no earlier span
                                        // failed it, matching AddPassing.
                                        if (connectedToMainBranch != null && !failures.Contains(connectedToMainBranch))
                                            passes.Add(connectedToMainBranch);
                                    }
                                }
                            }

                            // Moves every connectable in the span to failures and removes it from
                            // passes if it was there.
                            void AddFailures(List<ConnectableBase> spanConnectables, SortedSet<ConnectableBase> failures, SortedSet<ConnectableBase> passes)
                            {
                                foreach (var c in spanConnectables)
                                {
                                    if (passes.Contains(c))
                                        passes.Remove(c);
                                    failures.Add(c);
                                }
                            }
                            // Adds a connectable to passes only if no earlier span has failed it,
                            // so a passing span never clears a failure.
                            void AddPassing(List<ConnectableBase> spanConnectables, SortedSet<ConnectableBase> failures, SortedSet<ConnectableBase> passes)
                            {
                                foreach (var c in spanConnectables)
                                {
                                    if (!failures.Contains(c))
                                        passes.Add(c);
                                }
                            }

                            // This value is overwritten by the out parameter of the next-hanger
                            // lookup.
                            previousHangerPosition = mainList.Count;
                            // From here the current hanger starts the forward span, so distances
                            // run from its attachment point.
                            prevHangerPoint = new UV(hanger.AttachmentPoint.X, hanger.AttachmentPoint.Y);
                            HangerAttachment nextHanger = GetNextHangerAttachment(hanger, mainList, connectableIndex, startPoint, out previousHangerPosition, LoadType.Gravity);
                            // GetRange returns a new list, so clearing it leaves the run
                            // untouched. Both paths below assign a fresh range before the list is
                            // used again.
                            spanConnectables.Clear();

                            if (nextHanger != null)
                            {
                                // Both ends are included again. This connectable at 5 and the next
                                // hanger's at 9 give 9 - 5 + 1 = 5 items, indices 5 to 9.
                                spanConnectables = mainList.GetRange(connectableIndex, previousHangerPosition - connectableIndex + 1);
                                // Going forward, the first device, elbow or horizontal bend after
                                // this hanger ends the span. The distance is measured to that
                                // fitting's start point, and its rule applies.
                                ConnectableBase lastFitting = spanConnectables.FirstOrDefault(c => c.FittingType == FittingType.Device || c.FittingType == FittingType.Elbow || c.FittingType == FittingType.HorizontalBend);

                                if (lastFitting != null)
                                {
                                    hangerPoint = new UV(lastFitting.ConnectionStartPoint.X, lastFitting.ConnectionStartPoint.Y);

                                    if (Math.Abs(directionUV.DotProduct(hangerPoint - prevHangerPoint)) > lastFitting.GetHangerSpacingRule() + 0.03125 / 12) //Assuming all areas with 1/32" tolerance
                                        AddFailures(spanConnectables, failures, passes);
                                    else
                                        AddPassing(spanConnectables, failures, passes);

                                    // The forward span for this connectable is settled, so the
                                    // loop moves on to the hanger's next connectable on this tier.
                                    continue;
                                }

                                // With no fitting in between, the span reaches the next hanger's
                                // attachment point. The rule of the last connectable in the span,
                                // the one the next hanger carries, applies.
                                hangerPoint = new UV(nextHanger.AttachmentPoint.X, nextHanger.AttachmentPoint.Y);

                                if (Math.Abs(directionUV.DotProduct(hangerPoint - prevHangerPoint)) > spanConnectables.Last().GetHangerSpacingRule() + 0.03125 / 12) //Assuming all areas with 1/32" tolerance
                                    AddFailures(spanConnectables, failures, passes);
                                else
                                    AddPassing(spanConnectables, failures, passes);

                                continue;
                            }

                            // Without a next hanger, the span runs from this connectable to the
                            // end of the run.
                            spanConnectables = mainList.GetRange(connectableIndex, mainList.Count - connectableIndex);
                            {
                                // The bare block only scopes its locals. The same first-fitting
                                // rule as in the next-hanger case applies.
                                ConnectableBase lastFitting = spanConnectables.FirstOrDefault(c => c.FittingType == FittingType.Device || c.FittingType == FittingType.Elbow || c.FittingType == FittingType.HorizontalBend);

                                if (lastFitting != null)
                                {
                                    hangerPoint = new UV(lastFitting.ConnectionStartPoint.X, lastFitting.ConnectionStartPoint.Y);

                                    if (Math.Abs(directionUV.DotProduct(hangerPoint - prevHangerPoint)) > lastFitting.GetHangerSpacingRule() + 0.03125 / 12) //Assuming all areas with 1/32" tolerance
                                        AddFailures(spanConnectables, failures, passes);
                                    else
                                        AddPassing(spanConnectables, failures, passes);

                                    continue;
                                }

                                // With no fitting or hanger ahead, the span ends at the end point
                                // of the run's last connectable.
                                hangerPoint = new UV(mainList.Last().ConnectionEndPoint.X, mainList.Last().ConnectionEndPoint.Y);

                                double spanRule = spanConnectables.Last().GetHangerSpacingRule();
                                ConnectableBase? connectedToMainBranch = null;

                                if (spanConnectables.Last().Connections.Count > 0)
                                {
                                    // This mirrors the run-start case. The connection nearest the
                                    // last connectable's end point decides whether the run ends at
                                    // a branch connectable, whose rule then applies and whose
                                    // result follows this span.
                                    var endConnection = spanConnectables.Last().Connections.OrderBy(c => c.Point.ToPoint().DistanceTo(spanConnectables.Last().ConnectionEndPoint)).FirstOrDefault();
                                    connectedToMainBranch = systemGraphCollection.BranchConnectableDict.Values.FirstOrDefault(c => c.UniqueId.Equals(endConnection.Connectable2.UniqueId));

                                    if (connectedToMainBranch != null)
                                        spanRule = connectedToMainBranch.GetHangerSpacingRule();
                                }

                                if (Math.Abs(directionUV.DotProduct(hangerPoint - prevHangerPoint)) > spanRule + 0.03125 / 12) //Assuming all areas with 1/32" tolerance
                                {
                                    AddFailures(spanConnectables, failures, passes);

                                    if (connectedToMainBranch != null)
                                    {
                                        if (passes.Contains(connectedToMainBranch))
                                            passes.Remove(connectedToMainBranch);
                                        failures.Add(connectedToMainBranch);
                                    }
                                }
                                else
                                {
                                    AddPassing(spanConnectables, failures, passes);

                                    if (connectedToMainBranch != null && !failures.Contains(connectedToMainBranch))
                                        passes.Add(connectedToMainBranch);
                                }
                            }
                        }
                    }
                }
            }

            // Passing elements have their result set to an empty string, which clears any earlier
            // failure text.
            foreach (var pass in passes)
                ParameterHelper.SetParameterValueWithRetry(ParameterHelper.LookupParameter(pass.Element, ParameterName.HangerSpacingResult, true), string.Empty, 4);

            // Failures are written after passes. Because the sets are kept disjoint, the order
            // does not matter for any single element.
            foreach (var fail in failures)
                ParameterHelper.SetParameterValueWithRetry(ParameterHelper.LookupParameter(fail.Element, ParameterName.HangerSpacingResult, true), "Hanger span failure", 4);


            // Two inches is 2 / 12 ≈ 0.1667 in feet, the unit used for the union lengths and
            // points below.
            double UNION_OVERLAP_TOLERANCE_FEET = 0.16666667; // 2 inches in feet

            // This second pass runs after all span results are written, so an overlap message
            // replaces the span result on the same union.
            foreach (var hanger in hangerAttachmentsToUpdate)
            {
                // Only runs that carry one of this hanger's connectables are checked.
                foreach (var connectableList in systemGraphCollection.AllConnectableLists.Where(l => l.Any(c => hanger.ConnectablesByTierDict.Values.Any(t => t.Any(h => h.UniqueId == c.UniqueId)))))
                {
                    foreach (var union in connectableList.Where(x => x.FittingType == FittingType.Union))
                    {
                        // The FittingType test repeats the Where filter. Unions of zero length are
                        // skipped because they give no axis to project onto.
                        if (union.FittingType == FittingType.Union && union.Length > 0)
                        {
                            // Half of the start-to-end vector gives the midpoint, and its
                            // direction is the union's axis for the projection below.
                            var halfLengthVector = (union.ConnectionEndPoint - union.ConnectionStartPoint) / 2.0;
                            var midPoint = union.ConnectionStartPoint + halfLengthVector;
                            // Unlike the span checks, this offset is in 3D, from the hanger's
                            // current location to the union midpoint.
                            var distanceToUnion = hanger.CurrentLocation.Point - midPoint;
                            // The allowed reach from the midpoint is half the union plus 2 inches.
                            // A 0.5 ft union gives 0.25 + 0.1667 ≈ 0.4167, so a hanger 0.3 ft
                            // along the axis is flagged and one 0.5 ft away is not.
                            var tubLength = union.Length / 2 + UNION_OVERLAP_TOLERANCE_FEET;

                            // Verify if hanger overlaps the union within 2 inches
                            if (distanceToUnion.GetLength() < 0.001 || Math.Abs(halfLengthVector.Normalize().DotProduct(distanceToUnion)) < tubLength)
                            {
                                // Only the axial distance is tested, and only for unions on
                                // runs that this hanger carries.
                                ParameterHelper.SetParameterValueWithRetry(ParameterHelper.LookupParameter(union.Element, ParameterName.HangerSpacingResult, true), "Hanger overlaps union", 4);
                            }
                        }
                    }
                }
            }
        }
    }
}
