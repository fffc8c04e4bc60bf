/*
 * Works out where hangers go along a single run or a rack of parallel runs. Fittings that a run
 * reports at its start or end get a point at their minimum allowable offset, measured inward from
 * that end. Other fittings get a point on each side, which may be nudged onto a neighbouring
 * fitting's offset so one hanger serves both. Every pass adds to the shared addedOffsets list and
 * offsetNeeded checks against it, so the start, end, middle order decides which points survive.
 * When the rule has spacing, long gaps are filled from the sequence rule, and the result is
 * deduplicated and sorted along the run.
 */
using HangerWorksPro.RunSplitting;
using HangerWorksPro.Settings;
using BradeLia.Maths;
using BradeLia.Maths.Geometry;
using BradeLia.Maths.Sequences;
using BradeLia.Maths.Units;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using static BradeLia.Maths.Vectors.LogicalFunctions;
using static BradeLia.Maths.Vectors.ScalarFunctions;
using static BradeLia.Maths.Vectors.VectorFunctions;
using static BradeLia.Maths.Vectors.VectorSorting;

namespace HangerWorksPro.Spacing
{
    class CustomOffsetAndSpacingSequencer
    {
        private HangerRule_Settings hangerRule { get; }
        private Offset_Custom_Settings customOffsetSettings { get; }
        private FittingDataBuilder fittingDataBuilder { get; }
        /// <summary>
        /// Middle fittings with one entry per distinct location, sorted along the run;
        /// getMiddleOffsets_FromCOF rebuilds it and getNudgedOffsetIfNeeded reads it to find
        /// neighbours to merge with.
        /// </summary>
        private List<FittingData> allSortedMiddleFittings { get; set; } = new List<FittingData>();
        /// <summary>
        /// Pairs of fitting id and offset direction whose point is already covered, either placed
        /// directly or absorbed by a nudge; processFittingInDirection skips any pair listed here.
        /// </summary>
        private List<(string, Vector3)> processedMiddleFittings { get; set; } = new List<(string, Vector3)>();
        /// <summary>
        /// Only fittings with these four form types produce offsets; the same list filters start,
        /// end and middle fittings.
        /// </summary>
        private List<OffsetFormType> validFittingsFormTypes = new List<OffsetFormType>()
        {
            OffsetFormType.CrossJunctionTap,
            OffsetFormType.ElbowCap,
            OffsetFormType.TransitionUnion,
            OffsetFormType.Other,
        };
        /// <summary>
        /// Collects every offset point for the current call and is returned by reference, so
        /// spacing points the caller appends land in this same list.
        /// </summary>
        private List<Vector3> addedOffsets { get; } = new List<Vector3>();
        /// <summary>
        /// Start and end fittings already handled, which the middle pass excludes.
        /// </summary>
        private List<IHangerSpaceable> processedFittings { get; } = new List<IHangerSpaceable>();

        internal CustomOffsetAndSpacingSequencer(HangerRule_Settings rule)
        {
            this.hangerRule = rule;
            // Joints settings are converted into custom-style settings so both modes share one
            // code path; any other selection type leaves this null.
            this.customOffsetSettings = rule.Offsets.OffsetSelectionType == OffsetSelectionType.Custom ? rule.Offsets.Custom_Settings
                : rule.Offsets.OffsetSelectionType == OffsetSelectionType.Joints ? Offset_Custom_Settings.GetFromJointsSettings(rule.Offsets.Joints_Settings)
                : null;
            this.fittingDataBuilder = new FittingDataBuilder(this.customOffsetSettings);
        }

        // Return the hanger run, as well as the list of all of the insertion points in the run.
        internal (IHangerRun, List<Vector3>) GetInsertionPointsWithCustomOffsets(OffsetAndSpacingRule<Length> sequenceRule, IHangerRun hangerRun)
        {
            // Without offset settings no points are produced at all, not even spacing points.
            if (customOffsetSettings is null)
            {
                return (hangerRun, new List<Vector3>());
            }
            // These lists are instance state reused across calls, so they are emptied first; the
            // middle-pass lists are reset later, and only when middle fittings exist.
            this.addedOffsets.Clear();
            this.processedFittings.Clear();
            var transformedOffsets = hangerRun is HangerRackRun hangerRackRun
                ? getCustomOffsetsInsertionPoints(hangerRackRun)
                : getCustomOffsetsInsertionPoints(hangerRun as HangerRun);
            if (this.hangerRule.HasSpacing)
            {
                // Spacing fills the gaps between the offset points found above, so it has to run
                // after them.
                var spacingInsertionPoints = getSpacingInsertionPoints(transformedOffsets, sequenceRule);
                transformedOffsets.Item2.AddRange(spacingInsertionPoints);
            }
            // Distinct drops exactly equal points, such as two fittings yielding the same offset,
            // before ordering along the run.
            var sortedInsertionPoints = transformedOffsets.Item2.Distinct().SortInDirection(hangerRun.Direction).ToList();
            return (hangerRun, sortedInsertionPoints);
        }

        private (IHangerRun, List<Vector3>) getCustomOffsetsInsertionPoints(HangerRackRun hangerRackRun)
        {
            var placementLine = hangerRackRun.GroupingLine.AsInfiniteLine();
            var placementBoundaries = new LineSegment(hangerRackRun.StartCoord, hangerRackRun.EndCoord);

            // Runs are handled by start coordinate in the rack direction; because offsetNeeded
            // rejects a point that has an earlier point between it and its origin, this order
            // decides which runs' offsets survive.
            foreach (var parallelRun in hangerRackRun.ParallelRuns.SortInDirection(hangerRackRun.Direction, x => x.StartCoord))
            {
                this.getStartOffsets(parallelRun, placementLine, placementBoundaries);
            }
            // End offsets go in reverse order, starting with the run whose end lies furthest along
            // the rack, mirroring the start pass.
            foreach (var parallelRun in hangerRackRun.ParallelRuns.SortInDirection(hangerRackRun.Direction.Negate(), x => x.EndCoord))
            {
                this.getEndOffsets(parallelRun, placementLine, placementBoundaries);
            }

            // The middle pass covers the whole rack and runs after both end passes, so the
            // fittings they recorded are excluded.
            this.getMiddleOffsets_FromCOF(hangerRackRun, placementLine, placementBoundaries);

            return (hangerRackRun, this.addedOffsets);
        }

        private (IHangerRun, List<Vector3>) getCustomOffsetsInsertionPoints(HangerRun hangerRun)
        {
            var placementLine = hangerRun.GroupingLine.AsInfiniteLine();
            var placementBoundaries = new LineSegment(hangerRun.StartCoord, hangerRun.EndCoord);
            this.getStartOffsets(hangerRun, placementLine, placementBoundaries);
            this.getEndOffsets(hangerRun, placementLine, placementBoundaries);
            this.getMiddleOffsets_FromCOF(hangerRun, placementLine, placementBoundaries);
            return (hangerRun, this.addedOffsets);
        }

        private void getStartOffsets(HangerRun run, InfiniteLine placementLine, LineSegment placementBoundaries)
        {
            // Get the fittings that are on the start of the run, and place them in ascending order of offset depth.
            var startFittings = run.GetStartFittings(this.validFittingsFormTypes);
            if (startFittings.Count == 0) { return; }

            // Recorded before any point is placed, so the middle pass skips these fittings even
            // when no point is kept for them.
            this.processedFittings.AddRange(startFittings);
            // Ascending order places the shortest offset first; it then lies between the end and
            // the longer offsets' locations, so offsetNeeded rejects them.
            foreach (var fittingData in this.fittingDataBuilder.GetFittingsData(startFittings, placementLine).OrderBy(x => x.MinimumAllowableOffset))
            {
                var projectedStart = run.StartCoord.ProjectOnto(placementLine);
                // Example: projected start (0,0,0), direction (1,0,0) and minimum offset 2 give
                // (2,0,0), which is kept only if it lies within the boundaries.
                var newOffsetLocation = projectedStart + (float)fittingData.MinimumAllowableOffset * run.Direction;
                if (this.offsetNeeded(projectedStart, newOffsetLocation, placementBoundaries))
                {
                    this.addedOffsets.Add(newOffsetLocation);
                }
            }
        }

        private void getEndOffsets(HangerRun run, InfiniteLine placementLine, LineSegment placementBoundaries)
        {
            var endFittings = run.GetEndFittings(this.validFittingsFormTypes);
            if (endFittings.Count == 0) { return; }

            this.processedFittings.AddRange(endFittings);
            foreach (var fittingData in this.fittingDataBuilder.GetFittingsData(endFittings, placementLine).OrderBy(x => x.MinimumAllowableOffset))
            {
                var projectedEnd = run.EndCoord.ProjectOnto(placementLine);
                // Mirrors the start pass, stepping back from the projected end against the run
                // direction.
                var newOffsetLocation = projectedEnd + (float)fittingData.MinimumAllowableOffset * run.Direction.Negate();
                if (this.offsetNeeded(projectedEnd, newOffsetLocation, placementBoundaries))
                {
                    this.addedOffsets.Add(newOffsetLocation);
                }
            }
        }

        private void getMiddleOffsets_FromCOF(IHangerRun run, InfiniteLine placementLine, LineSegment placementBoundaries)
        {
            // Here are the fittings that aren't already set from the endings.
            var defaultDoesNotExistFittings = run.GetFittings(this.validFittingsFormTypes)
                .Except(this.processedFittings);
            if (defaultDoesNotExistFittings.Count() == 0) { return; }
            this.processedMiddleFittings.Clear();
            // Fittings sharing a location collapse to the one with the smallest minimum offset and
            // are then sorted along the run, so neighbours are visited in order.
            this.allSortedMiddleFittings = this.fittingDataBuilder.GetFittingsData(defaultDoesNotExistFittings, placementLine).GroupBy(x => x.FittingLocation).Select(x => x.OrderBy(y => y.MinimumAllowableOffset).FirstOrDefault()).SortInDirection(run.Direction, x => x.FittingLocation).ToList();
            // Move in the direction of the run for all of the fittings.
            foreach (var fittingData in allSortedMiddleFittings)
            {
                // Each fitting places a point on each side; either call may be skipped when an
                // earlier nudge already covered that side.
                this.processFittingInDirection(fittingData, run.Direction, placementBoundaries);
                // And move in the direction of the opposite of the run.
                this.processFittingInDirection(fittingData, run.Direction.Negate(), placementBoundaries);
            }
        }

        private void processFittingInDirection(FittingData fittingData, Vector3 offsetDirectionFromFitting, LineSegment placementBoundaries)
        {
            // Matching on both id and direction lets a fitting be covered on one side and still
            // get its own point on the other.
            if (this.processedMiddleFittings.Any(x => x.Item1 == fittingData.FittingId && x.Item2 == offsetDirectionFromFitting)) { return; }
            // We have not yet processed this fitting in this direction, so process it.
            var newOffsetLocational = fittingData.FittingLocation + (float)fittingData.MinimumAllowableOffset * offsetDirectionFromFitting;
            // A point outside the boundaries, or one with an existing point between it and the
            // fitting, is dropped without marking the fitting processed.
            if (this.offsetNeeded(fittingData.FittingLocation, newOffsetLocational, placementBoundaries))
            {
                var safeNewOffsetLocation = this.getNudgedOffsetIfNeeded(fittingData, newOffsetLocational, offsetDirectionFromFitting);
                this.addedOffsets.Add(safeNewOffsetLocation);
            }
        }

        private bool offsetNeeded(Vector3 fittingLocation, Vector3 newOffsetLocation, LineSegment runBoundaries)
        {
            // A point is needed only when it lies within the boundaries and no point already added
            // lies between the origin and it, so an existing nearer point satisfies the fitting.
            return newOffsetLocation.IsOnLine_Segment(runBoundaries) && addedOffsets.All(x => !x.IsBetweenPoints(fittingLocation, newOffsetLocation));
        }

        private Vector3 getNudgedOffsetIfNeeded(FittingData currentFittingData, Vector3 currentOffset, Vector3 directionToNudge)
        {
            // Try to nudge this one if possible.
            var intersectingFittings = this.allSortedMiddleFittings
                .Where(x => this.processedMiddleFittings.All(y => y.Item1 != x.FittingId) && x.FittingId != currentFittingData.FittingId).ToList();
            // With no candidates, the current fitting is marked covered for this direction and
            // keeps its own point.
            if (intersectingFittings.Count == 0)
            {
                this.processedMiddleFittings.Add((currentFittingData.FittingId, directionToNudge));
                return currentOffset;
            }
            // Candidates are kept when their signed distance to the current point along the nudge
            // direction is positive and at least their own minimum offset, and are visited nearest
            // first.
            var nudgeRanges = intersectingFittings.Select(x => (x.FittingLocation.DistanceTo_Signed(currentOffset, directionToNudge), x))
                        .Where(x => x.Item1.IsGreaterThan(0) && x.Item1.IsGreaterThanEqualTo((float)x.Item2.MinimumAllowableOffset))
                        .OrderBy(x => x.Item1);
            var allNudgedOffset = currentOffset;
            // The point moves to each candidate's own offset position in turn and stops once that
            // position's signed distance from the current fitting along the nudge direction is
            // zero or less; each accepted candidate is marked covered, so its own pass in this
            // direction is skipped and one point serves both.
            foreach (var f in nudgeRanges)
            {
                var altNudgedFittingLocation = f.Item2.FittingLocation + (float)f.Item2.MinimumAllowableOffset * directionToNudge;
                if (currentFittingData.FittingLocation.DistanceTo_Signed(altNudgedFittingLocation, directionToNudge).IsLessThanEqualTo(0))
                {
                    break;
                }
                allNudgedOffset = altNudgedFittingLocation;
                this.processedMiddleFittings.Add((f.Item2.FittingId, directionToNudge));
            }
            // When candidates exist but none qualify, the original point is returned and the
            // current fitting is not marked covered.
            return allNudgedOffset;
        }

        private List<Vector3> getSpacingInsertionPoints((IHangerRun, List<Vector3>) runAndPoints, OffsetAndSpacingRule<Length> sequenceRule)
        {
            var run = runAndPoints.Item1;
            // The maximum spacing is read in decimal feet and compared with distances along the
            // run.
            var maxSpacing = this.hangerRule.Spacing[LengthUnits.DecimalFeet];
            var spacingRanges = new List<(Vector3, Vector3)>();
            // With no offset points, the whole run is one range to fill.
            if (runAndPoints.Item2.Count == 0)
            {
                spacingRanges.Add((run.StartCoord, run.EndCoord));
            }
            else
            {
                // Example: with a maximum of 8 and points 3 and 15 from the start of a run 20
                // long, the gaps are 3, 12 and 5, so only 3 to 15 becomes a range.
                var insertionPoints = runAndPoints.Item2.SortInDirection(run.Direction, x => x).ToList();
                if (run.StartCoord.DistanceTo(insertionPoints.FirstOrDefault(), run.Direction).IsGreaterThan(maxSpacing))
                {
                    spacingRanges.Add((run.StartCoord, insertionPoints.FirstOrDefault()));
                }
                for (int i = 0; i < insertionPoints.Count - 1; i++)
                {
                    if (insertionPoints[i].DistanceTo(insertionPoints[i + 1], run.Direction).IsGreaterThan(maxSpacing))
                    {
                        spacingRanges.Add((insertionPoints[i], insertionPoints[i + 1]));
                    }
                }
                if (insertionPoints.LastOrDefault().DistanceTo(run.EndCoord, run.Direction).IsGreaterThan(maxSpacing))
                {
                    spacingRanges.Add((insertionPoints.LastOrDefault(), run.EndCoord));
                }
            }
            var pointsBetweenOffsets = new List<Vector3>();
            foreach (var offsetRange in spacingRanges)
            {
                // Each range's straight-line length is wrapped as a Length and passed to the
                // sequence rule, which returns points laid from the range start along the run.
                var lineLength = new Length(offsetRange.Item1.DistanceTo(offsetRange.Item2), LengthUnits.FractionalFootInches);
                var betweenOffsetInsertionPoints = sequenceRule.GetSequence(lineLength, offsetRange.Item1, run.Direction).Distribution;
                pointsBetweenOffsets.AddRange(betweenOffsetInsertionPoints);
            }
            return pointsBetweenOffsets;
        }
    }
}
