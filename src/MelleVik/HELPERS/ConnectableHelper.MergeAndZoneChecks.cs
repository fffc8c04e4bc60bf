/*
 * Checks concrete anchors for overlapping zones of influence, and tests whether hanger definitions
 * on neighbouring straight runs can be merged. ValidateHangerZonesOfInfluence gathers anchors from
 * hangers and their seismic bracing. It clears each gathered hanger's old anchor-zone result, then
 * flags both parent hangers of any two anchors at one elevation whose zones overlap. The two merge
 * tests compare parallel hangers on different straight spans. On success they append a record with
 * a sideways offset and an elevation difference to the instance's merge lists, so callers read
 * those lists after each call. AddStraightRunIfUnique folds together runs with the same hangers in
 * either order, and GetHangerVerticalOffset gives half a connectable's height, plus its wrap when
 * the insulation is listed in the project settings.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using SydeNor.MepSystems.Model;
using MelleVik.Common;
using MelleVik.HELPERS;
using MelleVik.HELPERS.Extensions;
using MelleVik.HELPERS.Reports.Models;
using MelleVik.MepSystems;
using System;
using System.Collections.Generic;
using System.Linq;
using BradeLia.Revit.VectorMath;

namespace MelleVik.HELPERS
{
    internal partial class ConnectableHelper
    {
        /// <summary>
        /// Builds one list of hangers and one of concrete anchors, then re-evaluates anchor-zone
        /// results for them. Anchors come from the sub-components of each attachment's hanger and
        /// of its longitudinal, transverse and splayed seismic supports. An attachment whose
        /// element is not a FamilyInstance adds no hanger, but its bracing is still scanned.
        /// </summary>
        public static void ValidateHangerZonesOfInfluence(Document document, List<HangerAttachment> hangerAttachments, List<FamilyInstance> additionalAnchorInstancesToValidate)
        {
            var allHangerInstances = new List<FamilyInstance>();
            var allAnchorInstances = new List<FamilyInstance>();

            foreach (HangerAttachment hangerAttachment in hangerAttachments)
            {
                if (hangerAttachment.Element is FamilyInstance hangerInstance)
                {
                    allHangerInstances.Add(hangerInstance);
                    // Only sub-components that resolve to a FamilyInstance and pass
                    // FamilyHelper.IsConcreteAnchor are kept.
                    allAnchorInstances.AddRange(hangerInstance.GetSubComponentIds().Select(e => document.GetElement(e) as FamilyInstance).Where(i => FamilyHelper.IsConcreteAnchor(i)));
                }

                foreach (SeismicSupport longitudinalBracing in hangerAttachment.LongitudinalSeismicSupports)
                {
                    if (longitudinalBracing.Element is FamilyInstance longitudinalBracingInstance)
                    {
                        allAnchorInstances.AddRange(longitudinalBracingInstance.GetSubComponentIds().Select(e => document.GetElement(e) as FamilyInstance).Where(i => FamilyHelper.IsConcreteAnchor(i)));
                    }
                }

                foreach (SeismicSupport transverseBracing in hangerAttachment.TransverseSeismicSupports)
                {
                    if (transverseBracing.Element is FamilyInstance transverseBracingInstance)
                    {
                        allAnchorInstances.AddRange(transverseBracingInstance.GetSubComponentIds().Select(e => document.GetElement(e) as FamilyInstance).Where(i => FamilyHelper.IsConcreteAnchor(i)));
                    }
                }

                foreach (SeismicSupport splayedBracing in hangerAttachment.SplayedSeismicSupports)
                {
                    if (splayedBracing.Element is FamilyInstance splayedBracingInstance)
                    {
                        allAnchorInstances.AddRange(splayedBracingInstance.GetSubComponentIds().Select(e => document.GetElement(e) as FamilyInstance).Where(i => FamilyHelper.IsConcreteAnchor(i)));
                    }
                }
            }

            // Extra anchors are merged in without duplicates, and each one's SuperComponent joins
            // the hanger list so that its old result is cleared too. Anchors whose IsValidObject
            // is false are skipped.
            foreach (FamilyInstance additionalAnchorInstance in additionalAnchorInstancesToValidate)
            {
                if (!additionalAnchorInstance.IsValidObject) continue;

                if (!allAnchorInstances.Contains(additionalAnchorInstance))
                {
                    allAnchorInstances.Add(additionalAnchorInstance);
                }

                FamilyInstance hangerInstance = additionalAnchorInstance.SuperComponent as FamilyInstance;
                if (!allHangerInstances.Contains(hangerInstance))
                {
                    allHangerInstances.Add(hangerInstance);
                }
            }

            // Clearing the "Anchor zone failure" result on every collected hanger before any test
            // runs means a hanger that no longer overlaps loses its old flag. A hanger that still
            // overlaps gets the flag added back by the loop below.
            foreach (FamilyInstance hangerInstance in allHangerInstances)
            {
                RemoveHangerLoadResult("Anchor zone failure", hangerInstance, document);
            }

            // Each anchor is tested against the concrete anchors found near its location point. An
            // anchor whose type has no zone-of-influence radius parameter is not tested from its
            // own side, but it can still be flagged as the foreign anchor of another one.
            for (int anchorIndex = 0; anchorIndex < allAnchorInstances.Count; anchorIndex++)
            {
                XYZ zoneOfInfluenceOrigin = (allAnchorInstances[anchorIndex].Location as LocationPoint).Point;
                Parameter radiusParameter = ParameterHelper.LookupParameter(document.GetElement(allAnchorInstances[anchorIndex].GetTypeId()), ParameterName.ZoneOfInfluenceRadius);

                if (radiusParameter != null)
                {
                    double radius = radiusParameter.AsDouble();
                    var allForeignAnchorInstances = GetConcreteAnchorsNearLocation(document, (allAnchorInstances[anchorIndex].Location as LocationPoint).Point, 1, 1);

                    for (int foreignAnchorIndex = 0; foreignAnchorIndex < allForeignAnchorInstances.Count; foreignAnchorIndex++)
                    {
                        // The search around an anchor's point can return that same anchor, so
                        // matching element ids are skipped.
                        if (allAnchorInstances[anchorIndex].Id.Equals(allForeignAnchorInstances[foreignAnchorIndex].Id)) continue;

                        XYZ otherZoneOfInfluenceOrigin = (allForeignAnchorInstances[foreignAnchorIndex].Location as LocationPoint).Point;
                        Parameter otherRadiusParameter = ParameterHelper.LookupParameter(document.GetElement(allForeignAnchorInstances[foreignAnchorIndex].GetTypeId()), ParameterName.ZoneOfInfluenceRadius);
                        // A foreign anchor whose type lacks the radius parameter is given this
                        // anchor's radius instead.
                        double otherRadius = otherRadiusParameter != null ? otherRadiusParameter.AsDouble() : radius;
                        // Zones overlap only when both anchors sit at the same elevation, within
                        // 1/1000 of a unit, and their centres are closer than the sum of the
                        // radii. Example: radii 0.5 and 0.3 with centres 0.7 apart give 0.7 < 0.8,
                        // so both parent hangers are flagged. At 0.8 apart, or with Z values
                        // differing by 0.002, nothing is flagged.
                        if (Math.Abs(zoneOfInfluenceOrigin.Z - otherZoneOfInfluenceOrigin.Z) < 1.0 / 1000.0 && zoneOfInfluenceOrigin.DistanceTo(otherZoneOfInfluenceOrigin) < radius + otherRadius)
                        {
                            // Both parent hangers are flagged, including a foreign anchor's hanger
                            // that was not in the collected list.
                            AddHangerLoadResult(HangerAttachment.AnchorZoneFailure, allAnchorInstances[anchorIndex].SuperComponent as FamilyInstance, document);
                            AddHangerLoadResult(HangerAttachment.AnchorZoneFailure, allForeignAnchorInstances[foreignAnchorIndex].SuperComponent as FamilyInstance, document);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Appends the run only when no stored run has the same hanger sequence, compared in order
        /// and in reverse. On a match, the new run's connectables are appended to the first
        /// matching stored run and the search stops. Example: a stored run [A, B, C] matches a new
        /// run [C, B, A] through the reversed copy, and only the new run's connectables are kept.
        /// Hanger equality is whatever HangerDefinition's Equals gives.
        /// </summary>
        private static void AddStraightRunIfUnique(List<StraightRunDefinition> uniqueStraightRuns, StraightRunDefinition straightRunDefinition)
        {
            bool existingFound = false;

            foreach (StraightRunDefinition uniqueStraightRun in uniqueStraightRuns)
            {
                if (uniqueStraightRun.Hangers.SequenceEqual(straightRunDefinition.Hangers))
                {
                    uniqueStraightRun.Connectables.AddRange(straightRunDefinition.Connectables);
                    existingFound = true;
                    break;
                }
                else
                {
                    // Reversing a copy leaves the new run's own Hangers list in its given order,
                    // which matters when that run is appended unmerged.
                    var reverseCheck = new List<HangerDefinition>(straightRunDefinition.Hangers);
                    reverseCheck.Reverse();
                    if (uniqueStraightRun.Hangers.SequenceEqual(reverseCheck))
                    {
                        uniqueStraightRun.Connectables.AddRange(straightRunDefinition.Connectables);
                        existingFound = true;
                        break;
                    }
                }
            }

            if (!existingFound)
            {
                uniqueStraightRuns.Add(straightRunDefinition);
            }
        }

        /// <summary>
        /// Tests whether the bounds of two terminating hangers on different straight runs overlap
        /// when seen along perpVector. On success it appends a MergedTerminatingHangerInfo for the
        /// second hanger to mergedTerminatingHangerInfoList. Both hangers must be distinct
        /// place-hangers, parallel within 0.0001, or the result is false and nothing is recorded.
        /// </summary>
        private bool CanHangersTerminatingStraightRunsPossiblyBeMerged(TerminatingHangerDefinition firstHangerDefinition, TerminatingHangerDefinition secondHangerDefinition, XYZ perpVector)
        {
            bool canMerge = false;

            if (firstHangerDefinition != secondHangerDefinition && firstHangerDefinition.IsPlaceHanger && secondHangerDefinition.IsPlaceHanger &&
                firstHangerDefinition.Direction.IsParallelTo(secondHangerDefinition.Direction, 0.0001))
            {
                // Hangers whose first straight span is the same object already sit on one run, so
                // they are not merge candidates.
                if (firstHangerDefinition.StraightSpans.Count > 0 && secondHangerDefinition.StraightSpans.Count > 0 && firstHangerDefinition.StraightSpans[0] == secondHangerDefinition.StraightSpans[0])
                {
                    return canMerge;
                }

                // Each hanger gets a plane through the start of its bound, spanned by its along
                // vector (bound start to end) and the vector that PerpVector returns for it.
                XYZ projectVector = firstHangerDefinition.LocationBounds.GetEndPoint(0);
                XYZ firstDirectionVector = firstHangerDefinition.LocationBounds.GetEndPoint(1) - projectVector;

                //if it is a vertical plane, we need to pick another direction
                if (firstDirectionVector.X.Equals(0) && firstDirectionVector.Y.Equals(0))
                {
                    // The exact zero tests replace only a bound with no horizontal component at
                    // all. A nearly vertical bound keeps its direction and is then rejected by the
                    // IsAlmostEqualTo tests below.
                    firstDirectionVector = XYZ.BasisX;
                }

                XYZ firstAlongVector = firstDirectionVector.Normalize();
                XYZ firstPerpVector = firstAlongVector.PerpVector(XYZ.BasisZ);
                //if it is a vertical plane, we need to pick another direction
                if (firstPerpVector.X.Equals(0) && firstPerpVector.Y.Equals(0))
                {
                    firstPerpVector = XYZ.BasisY;
                }

                XYZ firstHorizontalPerpVector = firstPerpVector.Normalize();

                XYZ secondProjectVector = secondHangerDefinition.LocationBounds.GetEndPoint(0);
                XYZ secondDirectionVector = secondHangerDefinition.LocationBounds.GetEndPoint(1) - secondProjectVector;

                //if it is a vertical plane, we need to pick another direction
                if (secondDirectionVector.X.Equals(0) && secondDirectionVector.Y.Equals(0))
                {
                    secondDirectionVector = XYZ.BasisX;
                }

                XYZ secondAlongVector = secondDirectionVector.Normalize();
                XYZ secondPerpVector = secondAlongVector.PerpVector(XYZ.BasisZ);
                //if it is a vertical plane, we need to pick another direction
                if (secondPerpVector.X.Equals(0) && secondPerpVector.Y.Equals(0))
                {
                    secondPerpVector = XYZ.BasisY;
                }

                XYZ secondHorizontalPerpVector = secondPerpVector.Normalize();

                Plane firstPlane = null;
                Plane secondPlane = null;

                try
                {
                    // Any basis vector close to straight up or down ends the test with false. An
                    // exception thrown while the planes are created is logged and also gives
                    // false.
                    if (firstAlongVector.IsAlmostEqualTo(XYZ.BasisZ) || firstAlongVector.IsAlmostEqualTo(XYZ.BasisZ.Negate()) ||
                        firstHorizontalPerpVector.IsAlmostEqualTo(XYZ.BasisZ) || firstHorizontalPerpVector.IsAlmostEqualTo(XYZ.BasisZ.Negate()) ||
                        secondAlongVector.IsAlmostEqualTo(XYZ.BasisZ) || secondAlongVector.IsAlmostEqualTo(XYZ.BasisZ.Negate()) ||
                        secondHorizontalPerpVector.IsAlmostEqualTo(XYZ.BasisZ) || secondHorizontalPerpVector.IsAlmostEqualTo(XYZ.BasisZ.Negate())
                        )
                    {
                        return canMerge;
                    }
                    else
                    {
                        firstPlane = Plane.CreateByOriginAndBasis(projectVector, firstAlongVector, firstHorizontalPerpVector);
                        secondPlane = Plane.CreateByOriginAndBasis(secondProjectVector, secondAlongVector, secondHorizontalPerpVector);
                    }
                }
                catch (Exception ex)
                {
                    BradeLia.Logging.Log.Instance.Error(ex);
                    return false;
                }

                // initialPoints collects at most one point on the first bound per end of the
                // overlap. perpOffset and elevationDifference are overwritten by each successful
                // end test, so a recorded merge carries the values from the second-end test.
                List<XYZ> initialPoints = new List<XYZ>();
                double perpOffset = 0;
                double elevationDifference = 0;

                XYZ bestStart = firstHangerDefinition.LocationBounds.GetEndPoint(0);
                XYZ bestEnd = XYZ.Zero;
                XYZ projectStartToEndVector = XYZ.Zero;

                // The second bound is projected onto the first plane so that the line from the
                // first bound can meet it there. The gap between the planes is measured separately
                // as elevationDifference.
                Line testLine = Line.CreateUnbound(bestStart, perpVector);
                Line secondLineProjected = GeometryHelper.CreateLineBounded(
                        firstPlane.OrthoProjectOnto(secondHangerDefinition.LocationBounds.GetEndPoint(0)),
                        firstPlane.OrthoProjectOnto(secondHangerDefinition.LocationBounds.GetEndPoint(1))
                    );

                // For the start end, a line along perpVector through the first bound's start is
                // tried first; if it meets the projected second bound, that start is the overlap
                // start. perpOffset is negative when the second bound lies against perpVector.
                // elevationDifference is negative when the point on the second plane is lower than
                // the measured point.
                if (testLine.Intersect(secondLineProjected, double.MaxValue, out bestEnd) != SetComparisonResult.Disjoint)
                {
                    initialPoints.Add(bestStart);
                    perpOffset = bestStart.DistanceTo(bestEnd);
                    projectStartToEndVector = (bestEnd - bestStart).Normalize();
                    if (!Tolerance.AreVectorsEqual(perpVector, projectStartToEndVector))
                    {
                        perpOffset *= -1;
                    }

                    XYZ projectedBestEnd = secondPlane.OrthoProjectOnto(bestEnd);
                    elevationDifference = projectedBestEnd.DistanceTo(bestEnd);
                    if (projectedBestEnd.Z < bestEnd.Z)
                    {
                        elevationDifference *= -1;
                    }
                }
                else
                {
                    // When that line misses, the second bound begins further along, so its
                    // projected start is carried back along perpVector onto the first bound. If
                    // this also misses, the start end adds no point.
                    bestEnd = secondLineProjected.GetEndPoint(0);
                    if (Line.CreateUnbound(bestEnd, perpVector).Intersect(firstHangerDefinition.LocationBounds, double.MaxValue, out bestStart) != SetComparisonResult.Disjoint)
                    {
                        initialPoints.Add(bestStart);
                        bestEnd = firstPlane.OrthoProjectOnto(bestEnd);
                        perpOffset = bestStart.DistanceTo(bestEnd);
                        projectStartToEndVector = (bestEnd - bestStart).Normalize();
                        if (!Tolerance.AreVectorsEqual(perpVector, projectStartToEndVector))
                        {
                            perpOffset *= -1;
                        }

                        // In this branch the elevation gap is measured from the point found on the
                        // first bound to the second plane.
                        XYZ projectedBestEnd = secondPlane.OrthoProjectOnto(bestStart);
                        elevationDifference = projectedBestEnd.DistanceTo(bestStart);
                        if (projectedBestEnd.Z < bestStart.Z)
                        {
                            elevationDifference *= -1;
                        }
                    }
                }

                // The same two-way search is repeated from the other end of both bounds to find
                // where the overlap ends.
                bestStart = firstHangerDefinition.LocationBounds.GetEndPoint(1);
                if (Line.CreateUnbound(bestStart, perpVector).Intersect(secondLineProjected, double.MaxValue, out bestEnd) != SetComparisonResult.Disjoint)
                {
                    initialPoints.Add(bestStart);
                    perpOffset = bestStart.DistanceTo(bestEnd);
                    projectStartToEndVector = (bestEnd - bestStart).Normalize();
                    if (!Tolerance.AreVectorsEqual(perpVector, projectStartToEndVector))
                    {
                        perpOffset *= -1;
                    }

                    XYZ projectedBestEnd = secondPlane.OrthoProjectOnto(bestEnd);
                    elevationDifference = projectedBestEnd.DistanceTo(bestEnd);
                    if (projectedBestEnd.Z < bestEnd.Z)
                    {
                        elevationDifference *= -1;
                    }
                }
                else
                {
                    bestEnd = secondLineProjected.GetEndPoint(1);
                    if (Line.CreateUnbound(bestEnd, perpVector).Intersect(firstHangerDefinition.LocationBounds, double.MaxValue, out bestStart) != SetComparisonResult.Disjoint)
                    {
                        initialPoints.Add(bestStart);
                        bestEnd = firstPlane.OrthoProjectOnto(bestEnd);
                        perpOffset = bestStart.DistanceTo(bestEnd);
                        projectStartToEndVector = (bestEnd - bestStart).Normalize();
                        if (!Tolerance.AreVectorsEqual(perpVector, projectStartToEndVector))
                        {
                            perpOffset *= -1;
                        }

                        XYZ projectedBestEnd = secondPlane.OrthoProjectOnto(bestStart);
                        elevationDifference = projectedBestEnd.DistanceTo(bestStart);
                        if (projectedBestEnd.Z < bestStart.Z)
                        {
                            elevationDifference *= -1;
                        }
                    }
                }
                // A merge needs both ends found and an overlap longer than the application's short
                // curve tolerance. Example, with both bounds level at Z=0 in one horizontal plane:
                // first bound (0,0,0) to (10,0,0), second (2,3,0) to (8,3,0), perpVector +Y. The
                // line at x=0 misses the second bound, so (2,3,0) is carried back to (2,0,0), and
                // likewise (8,3,0) to (8,0,0). The merged span runs from x=2 to x=8 with
                // perpOffset 3.
                if (initialPoints.Count == 2 && initialPoints[0].DistanceTo(initialPoints[1]) > document.Application.ShortCurveTolerance)
                {
                    var mergedSpanLine = GeometryHelper.CreateLineBounded(initialPoints[0], initialPoints[1]);
                    mergedTerminatingHangerInfoList.Add(new MergedTerminatingHangerInfo(secondHangerDefinition, mergedSpanLine, perpOffset, elevationDifference));
                    DebugWriteLine("New " + mergedTerminatingHangerInfoList.Last().DebugOutputString());
                    canMerge = true;
                }
            }
            DebugWriteLine("Compare TH " + firstHangerDefinition.ID.ToString() + " with " + secondHangerDefinition.ID.ToString() + " = " + canMerge.ToString());
            return canMerge;
        }

        /// <summary>
        /// Looks for straight spans that the hanger could extend onto. A span qualifies if it does
        /// not already carry the hanger, is parallel within 0.01, lies square to the hanger's
        /// location, and has a line origin strictly between the lower and upper limits found below.
        /// Every match goes into potentialStraightSpansToAdd, which is empty when false is
        /// returned.
        /// </summary>
        private bool CanHangerTerminatingStraightRunBeExpanded(HangerDefinition hangerDefinition, XYZ perpVector, out List<StraightSpanDefinition> potentialStraightSpansToAdd)
        {
            bool canExpand = false;
            potentialStraightSpansToAdd = new List<StraightSpanDefinition>();

            LevelHelper levelHelper = new LevelHelper(document, ProjectSettings.Instance(document));

            Level levelAbove = levelHelper.GetLevelAbove(hangerDefinition.Location.Z);
            // The upper limit defaults to 6.0 units above the hanger. It is replaced by the deck's
            // cutoff elevation when a level above and its deck both exist. Example: a hanger at
            // Z=12 with no level above gets an upper limit of 18.
            double maxElevation = hangerDefinition.Location.Z + 6.0;
            if (levelAbove != null)
            {
                Deck deckAboveLocation = ProjectSettings.Instance(document).GetDeck(levelAbove, true);
                if (deckAboveLocation != null)
                {
                    maxElevation = deckAboveLocation.CutoffProjectElevation;
                }
            }

            Level levelBelow = levelHelper.GetLevelBelow(hangerDefinition.Location.Z);
            // The lower limit is 0.0 unless a level below exists, in which case it is that level's
            // project elevation.
            double minElevation = 0.0;
            if (levelBelow != null)
            {
                minElevation = levelBelow.ProjectElevation;
            }

            foreach (StraightSpanDefinition straightSpanDefinition in straightSpanDefinitionList)
            {
                if (straightSpanDefinition.HangerIsOnSpan(hangerDefinition)) continue;

                var straightSpanWithSegments = straightSpanDefinition.GetLine();
                if (straightSpanWithSegments == null) continue;
                
                if (!hangerDefinition.Direction.IsParallelTo(straightSpanWithSegments.Direction, 0.01)) continue;
                
                // The vector from the hanger to its projection on the span line must make a right
                // angle with the span. For a bound line, Project returns the nearest point within
                // its extent, so a hanger beyond either end fails this test.
                XYZ connection = straightSpanWithSegments.Project(hangerDefinition.Location).XYZPoint - hangerDefinition.Location;
                bool isPerpendicular = Tolerance.AreAnglesEqual(straightSpanWithSegments.Direction.AngleTo(connection), Math.PI / 2);
                // The span's height is taken from its line origin, and both limits are strict, so
                // a span exactly at either limit is excluded.
                double spaceElevation = straightSpanWithSegments.Origin.Z;

                if (isPerpendicular && spaceElevation < maxElevation && spaceElevation > minElevation)
                {
                    potentialStraightSpansToAdd.Add(straightSpanDefinition);
                    canExpand = true;
                }
            }
            return canExpand;
        }

        /// <summary>
        /// Returns true as soon as any connectable in any tier of the first hanger shares a
        /// UniqueId with one in any tier of the second. Tiers are not paired, and an empty
        /// dictionary on either side gives false. The work grows with the product of both
        /// connectable counts.
        /// </summary>
        private bool HangerDefinitionsSupportSameConnectables(HangerDefinition firstHangerDefinition, HangerDefinition secondHangerDefinition)
        {
            foreach (var firstTierConnectables in firstHangerDefinition.ConnectablesByTierDict)
            {
                foreach (IConnectable firstConnectable in firstTierConnectables.Value)
                {
                    foreach (var secondTierConnectables in secondHangerDefinition.ConnectablesByTierDict)
                    {
                        foreach (IConnectable secondConnectable in secondTierConnectables.Value)
                        {
                            if (firstConnectable.UniqueId == secondConnectable.UniqueId)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Tests two parallel hangers on different straight spans for a within-run merge, and on
        /// success appends a MergedHangerInfo for the second hanger to mergedHangerInfoList. Only
        /// the first hanger must be a place-hanger. Debug tag E1 marks a hanger without a span and
        /// E2 a span without a line; a shared span returns false without writing anything.
        /// </summary>
        private bool CanHangersWithinStraightRunsPossiblyBeMerged(HangerDefinition firstHangerDefinition, HangerDefinition secondHangerDefinition, XYZ perpVector)
        {
            bool canMerge = false;

            if (firstHangerDefinition != secondHangerDefinition && firstHangerDefinition.IsPlaceHanger && firstHangerDefinition.Direction.IsParallelTo(secondHangerDefinition.Direction, 0.0001))
            {
                var firstStraightSpanDefinition = firstHangerDefinition.ConnectableStraightSpan(straightSpanDefinitionList);
                var secondStraightSpanDefinition = secondHangerDefinition.ConnectableStraightSpan(straightSpanDefinitionList);
                if (firstStraightSpanDefinition == null || secondStraightSpanDefinition == null)
                {
                    DebugWriteLine("Compare SR " + firstHangerDefinition.ID.ToString() + " with " + secondHangerDefinition.ID.ToString() + " = " + canMerge.ToString() + " E1");
                    return canMerge;
                }

                if (firstStraightSpanDefinition == secondStraightSpanDefinition)
                {
                    return canMerge;
                }

                var firstStraightSpan = firstStraightSpanDefinition.GetLine();
                var secondStraightSpan = secondStraightSpanDefinition.GetLine();

                if (firstStraightSpan == null || secondStraightSpan == null)
                {
                    DebugWriteLine("Compare SR " + firstHangerDefinition.ID.ToString() + " with " + secondHangerDefinition.ID.ToString() + " = " + canMerge.ToString() + " E2");
                    return canMerge;
                }

                // Each hanger's connection to its foot on the other span must be square to its own
                // span's direction, which requires each hanger to lie beside the other span.
                var firstConnection = secondStraightSpan.Project(firstHangerDefinition.Location).XYZPoint - firstHangerDefinition.Location;
                bool firstAngleTest = Tolerance.AreAnglesEqual(firstStraightSpan.Direction.AngleTo(firstConnection), Math.PI / 2);
                var secondConnectionPoint = firstStraightSpan.Project(secondHangerDefinition.Location).XYZPoint;
                var secondConnection = secondConnectionPoint - secondHangerDefinition.Location;
                bool secondAngleTest = Tolerance.AreAnglesEqual(secondStraightSpan.Direction.AngleTo(secondConnection), Math.PI / 2);

                // The second hanger's foot on the first span must also be within half of the
                // second span's MaximumSpan from the first hanger. With a MaximumSpan of 10, a
                // foot 4 away passes and one 6 away fails.
                if (firstAngleTest && secondAngleTest && (secondConnectionPoint - firstHangerDefinition.Location).GetLength() <= secondStraightSpanDefinition.MaximumSpan / 2)
                {
                    var projectVector = firstHangerDefinition.Location;
                    XYZ directionVector = firstHangerDefinition.Direction;
                    XYZ horizontalPerpVector = directionVector.PerpVector(XYZ.BasisZ).Normalize();

                    // Projecting the second hanger onto this plane, and then onto the line through
                    // the first hanger along perpVector, leaves only its sideways position.
                    Plane firstPlane = Plane.CreateByOriginAndBasis(projectVector, directionVector, horizontalPerpVector);

                    var testLine = Line.CreateUnbound(firstHangerDefinition.Location, perpVector);

                    var secondProjectVector = firstPlane.OrthoProjectOnto(secondHangerDefinition.Location);
                    secondProjectVector = testLine.Project(secondProjectVector).XYZPoint;

                    XYZ initialStart = firstHangerDefinition.Location;
                    XYZ intialEnd = secondProjectVector;

                    XYZ initialDirection = (intialEnd - initialStart).Normalize();
                    // perpOffset is the distance to that sideways point, negative when the point
                    // lies against perpVector. elevationDifference is the second hanger's Z minus
                    // that point's Z.
                    double perpOffset = firstHangerDefinition.Location.DistanceTo(intialEnd);
                    if (!Tolerance.AreVectorsEqual(perpVector, initialDirection))
                    {
                        perpOffset *= -1;
                    }

                    double elevationDifference = secondHangerDefinition.Location.Z - intialEnd.Z;

                    mergedHangerInfoList.Add(new MergedHangerInfo(secondHangerDefinition, perpOffset, elevationDifference));
                    DebugWriteLine("New " + mergedHangerInfoList.Last().DebugOutputString());
                    canMerge = true;
                }
            }
            // The E3 tag is written both after a merge and when the parallel and place-hanger
            // checks fail.
            DebugWriteLine("Compare SR " + firstHangerDefinition.ID.ToString() + " with " + secondHangerDefinition.ID.ToString() + " = " + canMerge.ToString() + " E3");
            return canMerge;
        }

        /// <summary>
        /// Returns half the connectable's Height, plus WrapThickness when a duct or pipe's
        /// insulation type names an entry in the matching project insulation list. Example: Height
        /// 0.5 and WrapThickness 0.1 give 0.35 with a listed insulation and 0.25 without. Any other
        /// system type always gets half the height.
        /// </summary>
        internal double GetHangerVerticalOffset(ConnectableBase connectable)
        {
            double verticalOffset = connectable.Height / 2.0;

            switch (connectable.SystemType)
            {
                case SystemType.Duct:
                    if (connectable.ParameterDict.ContainsKey(DuctConnectable.InsulationTypeParameterName))
                    {
                        string ductInsulationName = connectable.ParameterDict[DuctConnectable.InsulationTypeParameterName].ToString();
                        // The name match uses String.Equals, so it is exact and case-sensitive. An
                        // empty name, or one missing from the list, leaves the offset at half
                        // height.
                        if (!string.IsNullOrEmpty(ductInsulationName) && ProjectSettings.Instance(document).DuctInsulationDetails.FirstOrDefault(i => i.Name.Equals(ductInsulationName)) != null)
                        {
                            verticalOffset = connectable.Height / 2.0 + connectable.WrapThickness;
                        }
                    }
                    break;

                case SystemType.Pipe:
                    // Pipes are read through the same DuctConnectable insulation parameter name as
                    // ducts, but are matched against the pipe insulation list.
                    if (connectable.ParameterDict.ContainsKey(DuctConnectable.InsulationTypeParameterName))
                    {
                        string pipeInsulationName = connectable.ParameterDict[DuctConnectable.InsulationTypeParameterName].ToString();
                        if (!string.IsNullOrEmpty(pipeInsulationName) && ProjectSettings.Instance(document).PipeInsulationDetails.FirstOrDefault(i => i.Name.Equals(pipeInsulationName)) != null)
                        {
                            verticalOffset = connectable.Height / 2.0 + connectable.WrapThickness;
                        }
                    }
                    break;

                default:
                    break;
            }

            return verticalOffset;
        }
    }
}
