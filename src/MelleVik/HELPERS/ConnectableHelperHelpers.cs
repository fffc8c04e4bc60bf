/*
 * Checks that the connectables of each system have usable weight, material and hanger-spacing
 * values, walks each connectable list to find hanger locations around fittings and along
 * straights, and fills long spans with extra hangers. It also works out the tightest seismic
 * support spacings and groups hangers into straight runs. The instance methods share the progress
 * dialog, systemGraphCollection, straightSpanDefinitionList and hangerDefinitionList.
 * FindHangersWithinStraightRunLocations reads the span list and inserts the hangers it creates
 * into hangerDefinitionList. The static methods get all their data as arguments.
 */
using Autodesk.Revit.DB;
using BradeLia.Logging;
using SydeNor.Data;
using SydeNor.MepSystems.Model;
using MelleVik.Common;
using MelleVik.HELPERS;
using MelleVik.HELPERS.Extensions;
using MelleVik.HELPERS.Reports.Models;
using MelleVik.MepSystems;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelleVik.HELPERS
{
    partial class ConnectableHelper
    {
        /// <summary>
        ///     Validates selected systems.
        /// </summary>
        /// <returns>False if incorrect systems are selected, otherwise true.</returns>
        private bool ValidateSystems(out string sMessage)
        {
            // The progress maximum is the total number of connectables across all lists, and each
            // element adds one increment.
            multiStepProgressDialog.CurrentProcess = 0;
            multiStepProgressDialog.MaximumProcesses = systemGraphCollection.AllConnectableLists.Sum(x => x.Count);
            multiStepProgressDialog.Step = "Validating System Elements";
            // Each element adds at most one warning: every failing check either continues to the
            // next element or is the last check. warningCount is therefore also the number of
            // elements that failed.
            var warningCount = 0;
            sMessage = String.Empty;

            foreach (var connectableList in systemGraphCollection.AllConnectableLists)
            {
                foreach (var connectable in connectableList)
                {
                    multiStepProgressDialog.IncrementProcess();
                    // This is checked before an element is examined, so after 25 warnings the next
                    // element ends validation with the trailing note. If the 25th warning comes
                    // from the very last element, the loop simply finishes and returns false
                    // without that note.
                    if (warningCount > 24)
                    {
                        sMessage += "... and more warnings ...\r\n";
                        return false;
                    }

                    // Elements of unknown system type get only this warning and none of the
                    // parameter checks.
                    if (connectable.SystemType == SystemType.Unknown)
                    {
                        sMessage += "Element " + connectable.Element.Id + " is not a recognized system type.\r\n";
                        warningCount++;
                    }
                    else
                    {
                        try
                        {
                            // A near-zero part weight counts only for elements with positive
                            // Length. An exception from GetPartWeight or Length is reported by the
                            // outer catch as a missing Part Weight parameter.
                            if (connectable.GetPartWeight() < 0.0001 && connectable.Length > 0)
                            {
                                try
                                {
                                    // When the part weight is zero, the material specification is
                                    // checked first, so a missing specification is reported in
                                    // place of the zero weight. Exceptions here are handled by the
                                    // inner catch and never reach the outer one.
                                    if (string.IsNullOrEmpty(connectable.GetMaterialSpecification()))
                                    {
                                        sMessage += "Element " + connectable.Element.Id + " is missing a Material Specification value.\r\n";
                                        warningCount++;
                                        continue;
                                    }
                                }
                                catch (Exception e)
                                {
                                    Log.Instance.Error(e);
                                    sMessage += "Element " + connectable.Element.Id + " is missing the Material Specification parameter.\r\n";
                                    warningCount++;
                                    continue;
                                }

                                // The specification is present, so the zero part weight itself is
                                // reported.
                                sMessage += "Element " + connectable.Element.Id + " has a Part Weight of 0.\r\n";
                                warningCount++;
                                continue;
                            }
                        }
                        catch (Exception e)
                        {
                            Log.Instance.Error(e);
                            sMessage += "Element " + connectable.Element.Id + " is missing the Part Weight parameter.\r\n";
                            warningCount++;
                            continue;
                        }

                        try
                        {
                            // Elements that passed the part-weight test still need a non-empty
                            // material specification. An exception from the getter is reported as
                            // a missing parameter, not as an empty value.
                            if (string.IsNullOrEmpty(connectable.GetMaterialSpecification()))
                            {
                                sMessage += "Element " + connectable.Element.Id + " is missing a Material Specification value.\r\n";
                                warningCount++;
                                continue;
                            }
                        }
                        catch (Exception e)
                        {
                            Log.Instance.Error(e);
                            sMessage += "Element " + connectable.Element.Id + " is missing the Material Specification parameter.\r\n";
                            warningCount++;
                            continue;
                        }

                        // Ducts skip the fill-weight check, and every other known system type must
                        // have a non-zero fill weight when its length is positive.
                        if (connectable.SystemType != SystemType.Duct)
                        {
                            try
                            {
                                if (connectable.GetFillWeight() < 0.0001 && connectable.Length > 0)
                                {
                                    sMessage += "Element " + connectable.Element.Id + " has a Fill Weight of 0.\r\n";
                                    warningCount++;
                                    continue;
                                }
                            }
                            catch (Exception e)
                            {
                                Log.Instance.Error(e);
                                sMessage += "Element " + connectable.Element.Id + " is missing the Fill Weight parameter.\r\n";
                                warningCount++;
                                continue;
                            }
                        }

                        try
                        {
                            // As with the other weights, a total weight below 0.0001 is flagged
                            // only when Length is positive.
                            if (connectable.GetTotalWeight() < 0.0001 && connectable.Length > 0)
                            {
                                sMessage += "Element " + connectable.Element.Id + " has a Total Weight of 0.\r\n";
                                warningCount++;
                                continue;
                            }
                        }
                        catch (Exception e)
                        {
                            Log.Instance.Error(e);
                            sMessage += "Element " + connectable.Element.Id + " is missing the Total Weight parameter.\r\n";
                            warningCount++;
                            continue;
                        }

                        try
                        {
                            // This is the last check, so it adds its warning without a continue. A
                            // spacing rule below Tolerance.Length is treated as zero.
                            if (connectable.GetHangerSpacingRule() < Tolerance.Length)
                            {
                                sMessage += "Element " + connectable.Element.Id + " has a Hanger Spacing Rule of 0.\r\n";
                                warningCount++;
                            }
                        }
                        catch (Exception e)
                        {
                            Log.Instance.Error(e);
                            sMessage += "Element " + connectable.Element.Id + " is missing the Hanger Spacing Rule parameter.\r\n";
                            warningCount++;
                        }
                    }
                }
            }

            // Validation fails if any warning was raised, and sMessage then holds one line per
            // failed element.
            return warningCount == 0;
        }

        private void FindHangerStraightRuns()
        {
            multiStepProgressDialog.CurrentProcess = 0;
            // connectableCount is a class field, and one increment is made for each connectable
            // visited below.
            multiStepProgressDialog.MaximumProcesses = connectableCount;
            multiStepProgressDialog.Step = "Locating Straight Runs";
            multiStepProgressDialog.IncrementStep();

            foreach (var connectableList in systemGraphCollection.AllConnectableLists)
            {
                // lastHangerDefinition is cleared at the start of each connectable list, so no
                // hanger from the previous list carries over into the next.
                lastHangerDefinition = null;

                for (var i = 0; i < connectableList.Count; i++)
                {
                    multiStepProgressDialog.IncrementProcess();

                    // maxHangerSpacing is a class field that is overwritten with the current
                    // connectable's hanger spacing rule before each dispatch.
                    maxHangerSpacing = connectableList[i].GetHangerSpacingRule();
                    // Bend, cap, elbow and the horizontal and vertical variants go to the elbow
                    // handler, and straights go to the straight handler. Fitting types that are
                    // not listed, such as Union, match no case and are skipped.
                    switch (connectableList[i].FittingType)
                    {
                        case FittingType.Bend:
                        case FittingType.Cap:
                        case FittingType.Elbow:
                        case FittingType.Horizontal:
                        case FittingType.HorizontalBend:
                        case FittingType.Vertical:
                            FindHangerLocationsAroundElbow(connectableList, i);
                            break;
                        case FittingType.Straight:
                            FindHangerLocationsAlongStraight(connectableList, i);
                            break;
                        // Crosses, flanges, junctions and tees are listed on purpose so that they
                        // do nothing.
                        case FittingType.Cross:
                        case FittingType.Flange:
                        case FittingType.Junction:
                        case FittingType.Tee:
                            break;
                    }
                }
            }

            // Both lists are written to debug output after all connectable lists have been walked.
            DebugWriteLine("straightSpanDefinitionList");
            foreach (var straightSpanDefinition in straightSpanDefinitionList)
            {
                DebugWriteLine(straightSpanDefinition.DebugOutputString());
            }
            DebugWriteLine("hangerDefinitionList");
            foreach (var hangerDefinition in hangerDefinitionList)
            {
                DebugWriteLine(hangerDefinition.DebugOutputString());
            }
        }

        /// <summary>
        ///     Gets the max seismic longitudinal supports spacing for all connectables
        /// </summary>
        public static void GetMaxSeismicSpacing(Document document,
            IEnumerable<ConnectableBase> connectables,
            IEnumerable<HangerDefinition> hangerDefinitions,
            out double maxLongitudinalSeismicSupportSpacing,
            out double maxOffsetLength,
            out double maxTransverseSeismicSupportSpacing)
        {
            // One ProjectSettings instance serves the deck lookups, the material rules and the
            // seismic inputs below.
            var projectSettings = ProjectSettings.Instance(document);

            // All three outputs start at double.MaxValue and only go down, so each ends as the
            // smallest value found over all connectables. With no connectables they stay at
            // double.MaxValue.
            maxLongitudinalSeismicSupportSpacing = double.MaxValue;
            maxTransverseSeismicSupportSpacing = double.MaxValue;
            maxOffsetLength = double.MaxValue;

            // Both heights stay 0 when there are no hanger definitions. Each pass of the loop
            // below overwrites them, so the values used afterwards come from the last hanger
            // definition processed.
            var heightAboveHighestDeck = 0.0;
            var heightAboveLowestDeck = 0.0;

            // find highest deck
            foreach (var hangerDefinition in hangerDefinitions)
            {
                // The hanger carries more than one connectable in total across all its tiers.
                if (hangerDefinition.ConnectablesByTierDict.Values.SelectMany(c => c).Count() > 1)
                {
                    Deck highestDeck = null;
                    Level levelHighest = null;

                    // The fallback is 6 above the hanger's own Z. It is used when no level is
                    // found above the hanger or when that level has no deck.
                    heightAboveHighestDeck = hangerDefinition.Location.Z + 6; // default height

                    var levelHelper1 = new LevelHelper(document, projectSettings);
                    levelHighest = levelHelper1.GetLevelAbove(hangerDefinition.Location.Z);

                    if (levelHighest != null)
                    {
                        highestDeck = projectSettings.GetDeck(levelHighest, true);

                        if (highestDeck != null)
                        {
                            heightAboveHighestDeck = highestDeck.CutoffProjectElevation;
                        }
                    }

                    Deck lowestDeck = null;
                    Level levelLowest = null;

                    // The lowest-deck height is filled in the same way, using a level above the
                    // hanger location and its deck's CutoffProjectElevation.
                    heightAboveLowestDeck = hangerDefinition.Location.Z + 6;  // default height

                    var levelHelper = new LevelHelper(document, projectSettings);
                    levelLowest = levelHelper.GetLevelAbove(hangerDefinition.Location.Z);

                    if (levelLowest != null)
                    {
                        lowestDeck = projectSettings.GetDeck(levelLowest, true);

                        if (lowestDeck != null)
                        {
                            heightAboveLowestDeck = lowestDeck.CutoffProjectElevation;
                        }
                    }
                }
                else
                {
                    // With one connectable or none, only the highest-deck height is updated, and
                    // heightAboveLowestDeck keeps whatever an earlier hanger set, or 0.
                    Deck highestDeck = null;
                    Level levelHighest = null;

                    heightAboveHighestDeck = hangerDefinition.Location.Z + 6; // default height

                    var levelHelper1 = new LevelHelper(document, projectSettings);
                    levelHighest = levelHelper1.GetLevelAbove(hangerDefinition.Location.Z);
                    if (levelHighest != null)
                    {
                        highestDeck = projectSettings.GetDeck(levelHighest, true);

                        if (highestDeck != null)
                        {
                            heightAboveHighestDeck = highestDeck.CutoffProjectElevation;
                        }
                    }
                }
            }

            // This is the height as a fraction of the building height. For example, a cutoff
            // elevation of 30 in a 60-high building gives 0.5. A BuildingHeight of 0 gives
            // infinity or NaN under double division.
            var spectralAcceleration = heightAboveHighestDeck / projectSettings.BuildingHeight;

            // The larger of the two heights is the one used for the ratio.
            if (heightAboveLowestDeck > heightAboveHighestDeck)
            {
                spectralAcceleration = heightAboveLowestDeck / projectSettings.BuildingHeight;
            }

            foreach (var connectable in connectables)
            {
                double length = 0;

                double offsetLength = 0;

                double maxTransverseSupportSpacing = 0;

                // Cable trays take their spans from the first rule whose Material equals the
                // element's Material Specification, where an empty string is used when the
                // parameter is not found. offsetLength stays 0 for them, so any cable tray pulls
                // maxOffsetLength down to 0.
                if (connectable is CableTrayConnectable)
                {
                    string materialSpecification = String.Empty;

                    var paraMaterialSpecification = ParameterHelper.LookupParameter(connectable.Element, ParameterName.MaterialSpecification, true);
                    if (paraMaterialSpecification != null)
                    {
                        materialSpecification = paraMaterialSpecification.AsString();
                    }

                    var rule = projectSettings.MaterialSettings.CableTrayHangerSpacingRules
                        .FirstOrDefault(r => r.Material.Equals(materialSpecification));

                    // When no rule matches, length and transverse spacing stay 0, and both outputs
                    // drop to 0.
                    if (rule != null)
                    {
                        length = rule.SeismicLongitudinalMaxSpan;
                        maxTransverseSupportSpacing = rule.SeismicTransverseMaxSpan;
                    }
                }
                else
                {
                    // All other connectables are sized by the simple-simple seismic calculation.
                    // The same deflection limit and deflection flag are passed for both
                    // directions, and the height ratio is passed next to the project's own
                    // SpectralAcceleration.
                    var seismicSpacingInfo = EngineeringCalculations.GetSeismicSupportSpacing(
                        EngineeringCalculations.BoundaryConditionType.SimpleSimple,
                        connectable,
                        projectSettings.SeismicDeflectonLimit,
                        projectSettings.SeismicDeflectonLimit,
                        projectSettings.ConsiderDeflectionLimit,
                        projectSettings.ConsiderDeflectionLimit,
                        spectralAcceleration,
                        projectSettings.SeismicMaximumParallelOffset,
                        projectSettings.SeismicMaximumTransverseSpacing,
                        projectSettings.SpectralAcceleration);
                        
                    length = seismicSpacingInfo.LongitudinalSupportSpacing;
                    offsetLength = seismicSpacingInfo.OffsetLength;
                    maxTransverseSupportSpacing = seismicSpacingInfo.TransverseSupportSpacingSimple;
                }

                // Keeps the smallest of each spacing over all connectables.
                if (length < maxLongitudinalSeismicSupportSpacing)
                {
                    maxLongitudinalSeismicSupportSpacing = length;
                }

                if (offsetLength < maxOffsetLength)
                {
                    maxOffsetLength = offsetLength;
                }

                if (maxTransverseSupportSpacing < maxTransverseSeismicSupportSpacing)
                {
                    maxTransverseSeismicSupportSpacing = maxTransverseSupportSpacing;
                }
            }
        }

        private void FindHangersWithinStraightRunLocations()
        {
            multiStepProgressDialog.CurrentProcess = 0;
            // One progress increment is made for each straight span.
            multiStepProgressDialog.MaximumProcesses = straightSpanDefinitionList.Count;
            multiStepProgressDialog.Step = "Locating Straight Run Hangers";
            multiStepProgressDialog.IncrementStep();

            foreach (var straightSpanDefinition in straightSpanDefinitionList)
            {
                multiStepProgressDialog.IncrementProcess();

                var startHangerDefinition = straightSpanDefinition.StartHangerDefinition;

                var endHangerDefinition = straightSpanDefinition.EndHangerDefinition;

                // A span is filled only when both end hangers exist and each has a non-empty tier
                // 1 list. The first tier 1 connectable of each is used to find the run.
                if (startHangerDefinition != null && endHangerDefinition != null && startHangerDefinition.ConnectablesByTierDict.ContainsKey(1)
                    && endHangerDefinition.ConnectablesByTierDict.ContainsKey(1) && startHangerDefinition.ConnectablesByTierDict[1].Count != 0 && endHangerDefinition.ConnectablesByTierDict[1].Count != 0)
                {
                    // direction is the start hanger's own Direction and is passed to every new
                    // hanger. dir is the unit vector from the start location to the end location
                    // and is used to step along the span.
                    var direction = startHangerDefinition.Direction;

                    var newHangerDefinitionList = new List<HangerDefinition>();

                    var distance = startHangerDefinition.Location.DistanceTo(endHangerDefinition.Location);

                    var dir = (endHangerDefinition.Location - startHangerDefinition.Location).Normalize();

                    var startConnectable = startHangerDefinition.ConnectablesByTierDict[1].First();

                    var endConnectable = endHangerDefinition.ConnectablesByTierDict[1].First();

                    if (startConnectable != null && endConnectable != null)
                    {
                        // The run is the first connectable list containing the start connectable,
                        // matched by UniqueId. The end connectable is then looked up in that same
                        // list.
                        var connectablesInRun = systemGraphCollection.AllConnectableLists.FirstOrDefault(l => l.Any(c => c.UniqueId == startConnectable.UniqueId));

                        if (connectablesInRun != null && connectablesInRun.Count > 0)
                        {
                            // If either connectable is missing from the list, FindIndex returns -1
                            // and the span is skipped.
                            int startIndex = connectablesInRun.FindIndex(c => c.UniqueId == startConnectable.UniqueId);
                            int endIndex = connectablesInRun.FindIndex(c => c.UniqueId == endConnectable.UniqueId);

                            if (startIndex != -1 && endIndex != -1)
                            {
                                var isReversed = false;

                                // Differences smaller than 0.01 are set to zero, so a nearly level
                                // or nearly aligned span does not look negative because of
                                // rounding.
                                double deltaX = endHangerDefinition.Location.X - startHangerDefinition.Location.X;
                                if (Math.Abs(deltaX) < 0.01)
                                {
                                    deltaX = 0;
                                }

                                double deltaY = endHangerDefinition.Location.Y - startHangerDefinition.Location.Y;
                                if (Math.Abs(deltaY) < 0.01)
                                {
                                    deltaY = 0;
                                }

                                double deltaZ = endHangerDefinition.Location.Z - startHangerDefinition.Location.Z;
                                if (Math.Abs(deltaZ) < 0.01)
                                {
                                    deltaZ = 0;
                                }

                                // If any axis runs negative, the span is walked from its end
                                // hanger instead. dir is flipped and the two ends are swapped, and
                                // isReversed restores the original order of the new hangers
                                // afterwards.
                                if (deltaX < 0 || deltaY < 0 || deltaZ < 0)
                                {
                                    dir *= -1;

                                    startHangerDefinition = straightSpanDefinition.EndHangerDefinition;

                                    endHangerDefinition = straightSpanDefinition.StartHangerDefinition;

                                    isReversed = true;
                                }

                                double epsilon = 0.0001;
                                // testCount is the number of segments needed. For example,
                                // distance 25 and MaximumSpan 10 give ceil(24.9999 / 10) = 3, so
                                // interior hangers go at i = 1 and 2. The epsilon keeps an exact
                                // multiple from adding a segment: 20 / 10 gives 2 and one hanger
                                // at 10, not 3.
                                int testCount = (int)Math.Ceiling((distance - epsilon) / straightSpanDefinition.MaximumSpan);

                                // Spans no longer than MaximumSpan get no extra hangers, and the
                                // list stays empty.
                                if (distance > straightSpanDefinition.MaximumSpan)
                                {
                                    var hangerStraightSpanRule = ProjectSettings.Instance(document).HangerStraightSpanRule;
                                    switch (hangerStraightSpanRule)
                                    {
                                        // The span is split into testCount equal parts. For 25 and
                                        // 3 parts, hangers go at about 8.33 and 16.67 from the
                                        // start.
                                        case HangerStraightSpanRule.SpacedEqually:
                                            double testLength = distance / testCount;
                                            for (var i = 1; i < testCount; i++)
                                            {
                                                var straightHangerLocation = startHangerDefinition.Location + dir * testLength * i;
                                                // FindConnectableAtLocation may move the location
                                                // onto the connectable it finds. When it finds none,
                                                // no hanger is added for that step, and later steps
                                                // still go ahead.
                                                var hangerConnectable = FindConnectableAtLocation(connectablesInRun.GetRange(startIndex, endIndex - startIndex + 1), ref straightHangerLocation);
                                                if (hangerConnectable != null)
                                                {
                                                    var hangerConnectables = new List<ConnectableBase>(){
                                                        hangerConnectable as ConnectableBase
                                                    };
                                                    var hangerDefinition = hangerConnectables.Count == 1
                                                        ? Commands.PlaceHanger.GetHangerDefinition(this, hangerConnectables.FirstOrDefault(), direction, straightHangerLocation, straightSpanDefinition)
                                                        : Commands.PlaceHanger.GetHangerDefinition(this, hangerConnectables, direction, straightHangerLocation, straightSpanDefinition);
                                                    newHangerDefinitionList.Add(hangerDefinition);
                                                }
                                            }

                                            break;
                                        // Hangers go at whole multiples of MaximumSpan from the
                                        // start, at 10 and 20 for a span of 25, which leaves the
                                        // short gap of 5 at the end.
                                        case HangerStraightSpanRule.SpacedAtMaximumSpan:
                                            for (var i = 1; i < testCount; i++)
                                            {
                                                var straightHangerLocation = startHangerDefinition.Location + dir * straightSpanDefinition.MaximumSpan * i;
                                                var hangerConnectable = FindConnectableAtLocation(connectablesInRun.GetRange(startIndex, endIndex - startIndex + 1), ref straightHangerLocation);
                                                if (hangerConnectable != null)
                                                {
                                                    var hangerConnectables = new List<ConnectableBase>(){
                                                        hangerConnectable as ConnectableBase
                                                    };
                                                    var hangerDefinition = hangerConnectables.Count == 1
                                                        ? Commands.PlaceHanger.GetHangerDefinition(this, hangerConnectables.FirstOrDefault(), direction, straightHangerLocation, straightSpanDefinition)
                                                        : Commands.PlaceHanger.GetHangerDefinition(this, hangerConnectables, direction, straightHangerLocation, straightSpanDefinition);
                                                    newHangerDefinitionList.Add(hangerDefinition);
                                                }
                                            }

                                            break;
                                        // Every hanger except the last goes at whole multiples of
                                        // MaximumSpan. The last one goes halfway into what is
                                        // left. For 25 and a span of 10, the first goes at 10 and
                                        // remainingLength becomes 15, so the last goes 7.5 back
                                        // from the end, at 17.5. The gaps are then 10, 7.5 and
                                        // 7.5.
                                        case HangerStraightSpanRule.SpacedAtMaxSpanWithFinalHangerEquallySpaced:
                                            double remainingLength = distance;
                                            
                                            for (var i = 1; i < testCount; i++)
                                            {
                                                if (i < testCount - 1)
                                                {
                                                    var straightHangerLocation = startHangerDefinition.Location + dir * straightSpanDefinition.MaximumSpan * i;
                                                    var hangerConnectable = FindConnectableAtLocation(connectablesInRun.GetRange(startIndex, endIndex - startIndex + 1), ref straightHangerLocation);
                                                    if (hangerConnectable != null)
                                                    {
                                                        var hangerConnectables = new List<ConnectableBase>(){
                                                            hangerConnectable as ConnectableBase
                                                        };
                                                        var hangerDefinition = hangerConnectables.Count == 1
                                                            ? Commands.PlaceHanger.GetHangerDefinition(this, hangerConnectables.FirstOrDefault(), direction, straightHangerLocation, straightSpanDefinition)
                                                            : Commands.PlaceHanger.GetHangerDefinition(this, hangerConnectables, direction, straightHangerLocation, straightSpanDefinition);
                                                        newHangerDefinitionList.Add(hangerDefinition);
                                                    }
                                                    // remainingLength is reduced for each full step,
                                                    // whether or not a connectable was found there.
                                                    remainingLength -= straightSpanDefinition.MaximumSpan;
                                                }
                                                // the last hanger of the run goes in the middle of the remaining space at the end of the run
                                                else
                                                {
                                                    // The last hanger is measured back from the end
                                                    // hanger by half of the length still uncovered.
                                                    var straightHangerLocation = endHangerDefinition.Location - dir * (remainingLength / 2);
                                                    var hangerConnectable = FindConnectableAtLocation(connectablesInRun.GetRange(startIndex, endIndex - startIndex + 1), ref straightHangerLocation);
                                                    if (hangerConnectable != null)
                                                    {
                                                        var hangerConnectables = new List<ConnectableBase>(){
                                                            hangerConnectable as ConnectableBase
                                                        };
                                                        var hangerDefinition = hangerConnectables.Count == 1
                                                            ? Commands.PlaceHanger.GetHangerDefinition(this, hangerConnectables.FirstOrDefault(), direction, straightHangerLocation, straightSpanDefinition)
                                                            : Commands.PlaceHanger.GetHangerDefinition(this, hangerConnectables, direction, straightHangerLocation, straightSpanDefinition);
                                                        newHangerDefinitionList.Add(hangerDefinition);
                                                    }
                                                }
                                            }
                                            break;
                                        default: break;
                                    }
                                }

                                // Hangers built while walking a swapped span are put back into the
                                // span's original start-to-end order.
                                if (isReversed)
                                {
                                    newHangerDefinitionList.Reverse();
                                }

                                if (newHangerDefinitionList.Count > 0)
                                {
                                    // The new hangers are inserted in front of the span's end
                                    // hanger when that hanger is a placed hanger. Otherwise they
                                    // go in front of the last placed hanger that comes before the
                                    // end hanger in hangerDefinitionList, falling back to the end
                                    // hanger itself.
                                    var lastHangerDefinition = straightSpanDefinition.EndHangerDefinition;
                                    if (!straightSpanDefinition.EndHangerDefinition.IsPlaceHanger)
                                    {
                                        lastHangerDefinition = hangerDefinitionList.TakeWhile(d => !d.Equals(straightSpanDefinition.EndHangerDefinition)).Where(d => d.IsPlaceHanger).LastOrDefault();
                                    }

                                    if (lastHangerDefinition == null)
                                    {
                                        lastHangerDefinition = straightSpanDefinition.EndHangerDefinition;
                                    }

                                    // If the chosen hanger is not in hangerDefinitionList, the new
                                    // hangers are appended at the end.
                                    var lastHangerDefinitionIndex = hangerDefinitionList.IndexOf(lastHangerDefinition);
                                    if (lastHangerDefinitionIndex != -1)
                                    {
                                        hangerDefinitionList.InsertRange(lastHangerDefinitionIndex, newHangerDefinitionList);
                                    }
                                    else
                                    {
                                        hangerDefinitionList.AddRange(newHangerDefinitionList);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Dumps the hanger list again, now with the inserted span hangers.
            DebugWriteLine("hangerDefinitionList");
            foreach (var hangerDefinition in hangerDefinitionList)
            {
                DebugWriteLine(hangerDefinition.DebugOutputString());
            }
        }

        private IConnectable FindConnectableAtLocation(List<ConnectableBase> connectableList, ref XYZ hangerLocation)
        {
            // This stays null unless some connectable's centre line meets the perpendicular line
            // through the hanger location.
            IConnectable hangerConnectable = null;

            foreach (var connectable in connectableList)
            {
                // hanger vertical offset is important for the horizontal spacing calculation
                var hangerVerticalOffset = GetHangerVerticalOffset(connectable);

                // Both connection points are lowered by the hanger's vertical offset, so the test
                // runs on the line the hanger actually hangs from.
                var boundsP0 = connectable.ConnectionStartPoint - XYZ.BasisZ * hangerVerticalOffset;
                var boundsP1 = connectable.ConnectionEndPoint - XYZ.BasisZ * hangerVerticalOffset;

                // get direction check to ensure that we can draw unbound line
                var testDirection = (boundsP1 - boundsP0);
                // Connectables shorter than 0.0001 have no usable direction and are skipped.
                if (testDirection.GetLength() > 0.0001)
                {
                    testDirection = testDirection.Normalize();
                    // For a vertical connectable the test direction is replaced by the X axis,
                    // because a perpendicular to a vector along Z cannot be taken from Z itself.
                    if (Tolerance.AreVectorsEqual(testDirection, XYZ.BasisZ) || Tolerance.AreVectorsEqual(testDirection, -XYZ.BasisZ))
                    {
                        testDirection = XYZ.BasisX;
                    }
                    var connectableCenterLine = MelleVik.Common.GeometryHelper.CreateLineBounded(boundsP0, boundsP1, false);
                    // The hanger line is unbounded and passes through the requested location,
                    // square to the connectable in plan, so it crosses the connectable wherever
                    // the location projects onto it.
                    var hangerCenterLine = Line.CreateUnbound(hangerLocation, MepSystems.XYZExtensions_Deprecated.PerpVector(testDirection, XYZ.BasisZ));

                    XYZ intersectionPoint = XYZ.Zero;
                    // The first connectable in list order whose line is not disjoint wins. The
                    // caller's location is replaced by the intersection point, which lies on the
                    // lowered line.
                    if (connectableCenterLine.Intersect(hangerCenterLine, 100.0, out intersectionPoint) != SetComparisonResult.Disjoint)
                    {
                        hangerLocation = intersectionPoint;
                        hangerConnectable = connectable;
                        break;
                    }
                }
            }

            // When no connectable matches, null is returned and hangerLocation is left as passed
            // in.
            return hangerConnectable;
        }

        private static StraightRunDefinition GetStraightRunOfHangers(
            HangerDefinition startHangerDefinition,
            IEnumerable<HangerDefinition> hangerDefinitions,
            List<ConnectableBase> connectables,
            int hangerConnectableIndex)
        {
            // The walk starts at the hanger's connectable index. endIndex is filled in by each
            // GetNextHangerDefinition call with the index where the next hanger was found.
            var startConnectionPoint = connectables[hangerConnectableIndex].ConnectionStartPoint;
            int endIndex;
            int startIndex = hangerConnectableIndex;
            int endIndexCandidate = 0;

            var connectablesInRun = new List<ConnectableBase>();
            var hangerDefinitionsInRun = new List<HangerDefinition>();

            hangerDefinitionsInRun.Add(startHangerDefinition);

            // Gravity load type is used for the whole walk.
            var nextHangerDefinition = Standards.GetNextHangerDefinition(
                startHangerDefinition,
                hangerDefinitions,
                connectables,
                hangerConnectableIndex,
                startConnectionPoint,
                out endIndex,
                Standards.LoadType.Gravity);

            // The next hanger is collected only when its Direction equals the last collected
            // hanger's. If the first one does not match, it is not collected, but the loop below
            // still carries on from it.
            if (nextHangerDefinition != null && Tolerance.AreVectorsEqual(nextHangerDefinition.Direction, hangerDefinitionsInRun.Last().Direction))
            {
                hangerDefinitionsInRun.Add(nextHangerDefinition);
                endIndexCandidate = endIndex;
            }

            // Each pass restarts from the connectable where the previous hanger was found. It
            // stops at the first null or the first change of direction, and it also stops after
            // collecting a TerminatingHangerDefinition.
            while (nextHangerDefinition != null)
            {
                startConnectionPoint = connectables[endIndex].ConnectionStartPoint;
                nextHangerDefinition = Standards.GetNextHangerDefinition(
                    nextHangerDefinition,
                    hangerDefinitions,
                    connectables,
                    endIndex,
                    startConnectionPoint,
                    out endIndex,
                    Standards.LoadType.Gravity);

                if (nextHangerDefinition != null && Tolerance.AreVectorsEqual(nextHangerDefinition.Direction, hangerDefinitionsInRun.Last().Direction))
                {
                    hangerDefinitionsInRun.Add(nextHangerDefinition);
                    endIndexCandidate = endIndex;
                    if (nextHangerDefinition is TerminatingHangerDefinition)
                    {
                        nextHangerDefinition = null;
                    }
                }
                else
                {
                    nextHangerDefinition = null;
                }
            }

            // Covers the connectables from the start index through the index of the last hanger
            // collected. If no second hanger was collected, endIndexCandidate is still 0, so
            // nothing is added unless the start index is 0.
            for (var i = startIndex; i <= endIndexCandidate; i++)
            {
                connectablesInRun.Add(connectables[i]);
            }

            // single hanger = no straight run
            if (hangerDefinitionsInRun.Count.Equals(1))
            {
                return null;
            }
            // 2 hangers in different directions = no straight run
            else if (hangerDefinitionsInRun.Count.Equals(2)
                && !Tolerance.AreVectorsEqual(hangerDefinitionsInRun[0].Direction, hangerDefinitionsInRun[1].Direction))
            {
                return null;
            }
            else
            {
                // Two or more hangers with the same direction make a run.
                var straightRunDefinition = new StraightRunDefinition(connectablesInRun, hangerDefinitionsInRun);
                return straightRunDefinition;
            }
        }

        /// <summary>
        ///     Gets the length of a straight run of conduits or cable trays
        /// </summary>
        private static double GetTotalStraightRunLength(List<ConnectableBase> connectables, int startIndex, bool isReverseOrder = false)
        {
            // Counting goes forward from startIndex, or backward when isReverseOrder is set. A
            // startIndex past the end of the list gives 0 in forward order.
            var length = 0.0;
            if (!isReverseOrder)
            {
                for (var i = startIndex; i < connectables.Count; i++)
                {
                    // Unions are passed over without adding length and without ending the run.
                    if (connectables[i].FittingType != FittingType.Union)
                    {
                        // An elbow with a "Conduit Length" entry adds that value and ends the run.
                        // For example, Straight 5, Union, Straight 3 and then such an elbow of 1.2
                        // gives 5 + 3 + 1.2 = 9.2.
                        if (connectables[i].FittingType == FittingType.Elbow && connectables[i].ParameterDict.ContainsKey("Conduit Length"))
                        {
                            length += (double)connectables[i].ParameterDict["Conduit Length"];
                            break;
                        }
                        // Straights add the distance between their connection points. Any other
                        // fitting, including an elbow without that entry, ends the run without
                        // adding anything.
                        if (connectables[i].FittingType == FittingType.Straight)
                        {
                            length += connectables[i].ConnectionStartPoint.DistanceTo(connectables[i].ConnectionEndPoint);
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }
            else
            {
                // The backward walk applies the same rules from startIndex down to index 0.
                for (var i = startIndex; i >= 0; i--)
                {
                    if (connectables[i].FittingType != FittingType.Union)
                    {
                        if (connectables[i].FittingType == FittingType.Elbow && connectables[i].ParameterDict.ContainsKey("Conduit Length"))
                        {
                            length += (double)connectables[i].ParameterDict["Conduit Length"];
                            break;
                        }
                        if (connectables[i].FittingType == FittingType.Straight)
                        {
                            length += connectables[i].ConnectionStartPoint.DistanceTo(connectables[i].ConnectionEndPoint);
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }

            return length;
        }
    }
}
