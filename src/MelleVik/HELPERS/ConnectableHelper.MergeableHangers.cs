/*
 * Finds which pipe hangers can be combined into one shared hanger. GetUniqueStraightRuns starts
 * from each placed terminating hanger and looks up its connectables in the system graph's
 * connectable lists to collect distinct straight runs. The two merge finders take one hanger plus
 * candidates placed by horizontal and vertical offsets from it. Each grows a group outward on both
 * sides while the edge-to-edge gaps stay within the project's horizontal proximity, then splits
 * the group into vertical tiers using the vertical proximity. Tiers outside the band between the
 * level below and the deck or level above are dropped, and the kept tiers come back as matching
 * elevation and connectable outputs.
 */
using Autodesk.Revit.DB;
using SydeNor.MepSystems.Model;
using MelleVik.Common;
using MelleVik.HELPERS;
using MelleVik.HELPERS.Extensions;
using MelleVik.HELPERS.Reports;
using MelleVik.HELPERS.Reports.Models;
using MelleVik.MepSystems;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SpreadsheetGear;
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using System.Security.Principal;

namespace MelleVik.HELPERS
{
    internal partial class ConnectableHelper
    {
        private static List<StraightRunDefinition> GetUniqueStraightRuns(List<HangerDefinition> hangerDefinitionList, SystemGraphCollection systemGraphCollection)
        {
           

            // Both filters are deferred LINQ queries, so placedHangers is evaluated again against
            // hangerDefinitionList each time GetStraightRunOfHangers enumerates it. A hanger
            // counts only when IsPlaceHanger is true.
            var placedHangers = hangerDefinitionList.Where(d => d.IsPlaceHanger);

            // Only placed terminating hangers start a search; the other placed hangers reach
            // GetStraightRunOfHangers only through placedHangers.
            var terminatingHangers = hangerDefinitionList.Where(d => d is TerminatingHangerDefinition && d.IsPlaceHanger);

            var uniqueStraightRuns = new List<StraightRunDefinition>();

            foreach (var terminatingHanger in terminatingHangers)
            {
                // A terminating hanger already listed in the Hangers of a collected run is
                // skipped, so its connectables are not walked again.
                if (!uniqueStraightRuns.Any(s => s.Hangers.Contains(terminatingHanger)))
                {
                   
                    // Every connectable on every tier of the hanger gives its own starting point
                    // in the graph. ToList takes a snapshot of the tier values before the loop.
                    foreach (var connectable in (terminatingHanger.ConnectablesByTierDict.Values.SelectMany(c => c)).ToList())
                    {
                        //Find the one list loop that contains this connectable
                        var list = systemGraphCollection.AllConnectableLists.FirstOrDefault(l => l.Any(c => c.UniqueId == connectable.UniqueId));
                        // The match is by UniqueId, and the connectable's position in that list is
                        // handed to GetStraightRunOfHangers together with the list.
                        int index = list.FindIndex(c => c.UniqueId == connectable.UniqueId);

                        var  uniqueStraightRun = GetStraightRunOfHangers(terminatingHanger, placedHangers, list, index);
                        // A null result adds nothing; otherwise AddStraightRunIfUnique checks the
                        // run against those gathered so far, and that list also feeds the skip
                        // check above for later terminating hangers.
                        if (uniqueStraightRun != null)
                            AddStraightRunIfUnique(uniqueStraightRuns, uniqueStraightRun);
                    }

                }
            }

            // An empty list comes back when hangerDefinitionList has no placed terminating hanger.
            return uniqueStraightRuns;
        }

        /// <summary>
        /// Builds the merge group for a terminating hanger, where a candidate's projected bounds
        /// must also overlap the shared span. commonLocationBounds returns that span after every
        /// merge. tierElevs and connectablesDict get one entry per kept tier, with key k matching
        /// tierElevs[k - 1]. The result starts with the hanger itself at offsets 0, 0, but that
        /// entry can still be removed if its tier falls outside the level band.
        /// </summary>
        private List<MergedTerminatingHangerInfo> FindHangersTerminatingStraightRunsThatCanBeMerged(TerminatingHangerDefinition hangerDefinition, List<MergedTerminatingHangerInfo> potentialMergedHangerInfoList, out Line commonLocationBounds, out List<double> tierElevs, out Dictionary<int, List<IConnectable>> connectablesDict)
        {
            //Start out by testing the straight run of pipe as is
            commonLocationBounds = hangerDefinition.LocationBounds;
            // Candidates at offset 0 or below go to the left side, nearest first (for example -1,
            // -2.5, -4). Positive offsets go to the right side in ascending order, so each side is
            // walked away from the hanger.
            var leftColHangerInfoList = potentialMergedHangerInfoList.Where(t => t.HorzOffset <= 0d).OrderByDescending(t => t.HorzOffset);
            var rightColHangerInfoList = potentialMergedHangerInfoList.Where(t => t.HorzOffset > 0).OrderBy(t => t.HorzOffset);

            var mergedHangerDefinitions = new List<MergedTerminatingHangerInfo>();

            MergedTerminatingHangerInfo previousMergedTerminatingInfo = null;
            // The hanger itself is the first member, with zero offsets, so the tier loop below
            // always has at least one entry to work on.
            mergedHangerDefinitions.Add(new MergedTerminatingHangerInfo(hangerDefinition, hangerDefinition.LocationBounds, 0d, 0d));
            if (leftColHangerInfoList.Any())
            {
                foreach (var mergedTerminatingHangerInfo in leftColHangerInfoList)
                {
                    //Calculate the distance between the edge of the merged hanger, left to left, and the location of the potential added hanger
                    double horizontalDistance = 0;
                    // The first candidate on a side is measured against the hanger, and later ones
                    // against the previous candidate. Example: hanger width 2 and a candidate at
                    // HorzOffset -3 with width 1 give 3 - 1 - 0.5 = 1.5 of clear space between
                    // their edges.
                    if (previousMergedTerminatingInfo == null)
                    {
                        horizontalDistance = Math.Abs(mergedTerminatingHangerInfo.HorzOffset) -
                                         hangerDefinition.Width / 2 - mergedTerminatingHangerInfo.HangerDefinition.Width / 2;
                    }
                    else
                    {
                        horizontalDistance = Math.Abs(mergedTerminatingHangerInfo.HorzOffset - previousMergedTerminatingInfo.HorzOffset) -
                                         previousMergedTerminatingInfo.HangerDefinition.Width / 2 - mergedTerminatingHangerInfo.HangerDefinition.Width / 2;
                    }

                    // previous moves on even when this candidate is later left out for a
                    // point-sized overlap, so the next gap is measured from a candidate that was
                    // not merged.
                    previousMergedTerminatingInfo = mergedTerminatingHangerInfo;
                    //Determine if we are split versus straight
                    XYZ xyz0 = null;
                    // The two ends form the overlap of the shared span and the candidate's
                    // projected bounds. For each end, the candidate's point is used if IsOn places
                    // it on the shared span within 0.0001. Otherwise the span's own point is used
                    // if it lies on the candidate's bounds. If neither holds, that end stays null.
                    if (commonLocationBounds.IsOn(mergedTerminatingHangerInfo.ProjectedLocationBounds.GetEndPoint(0), 0.0001))
                    {
                        xyz0 = mergedTerminatingHangerInfo.ProjectedLocationBounds.GetEndPoint(0);
                    }
                    else
                    {
                        if (mergedTerminatingHangerInfo.ProjectedLocationBounds.IsOn(commonLocationBounds.GetEndPoint(0), 0.0001))
                        {
                            xyz0 = commonLocationBounds.GetEndPoint(0);
                        }
                    }

                    XYZ xyz1 = null;
                    if (commonLocationBounds.IsOn(mergedTerminatingHangerInfo.ProjectedLocationBounds.GetEndPoint(1), 0.0001))
                    {
                        xyz1 = mergedTerminatingHangerInfo.ProjectedLocationBounds.GetEndPoint(1);
                    }
                    else
                    {
                        if (mergedTerminatingHangerInfo.ProjectedLocationBounds.IsOn(commonLocationBounds.GetEndPoint(1), 0.0001))
                        {
                            xyz1 = commonLocationBounds.GetEndPoint(1);
                        }
                    }

                    // Hangers whose widths overlap give a negative gap, which is treated as
                    // touching.
                    if (horizontalDistance < 0)
                        horizontalDistance = 0;

                        // A gap over the proximity or a missing overlap end stops the walk on this
                        // side, and no candidate farther out on this side is tried.
                        if (horizontalDistance <=
                            ProjectSettings.Instance(document).HangerHorizontalProximity
                            && xyz0 != null && xyz1 != null)
                        {
                            //Check if the points are at the exact same location.
                            if (xyz0.DistanceTo(xyz1) > this.document.Application.ShortCurveTolerance)
                            {
                                // A candidate whose overlap shrinks to a point is left out without
                                // ending the walk. Accepting a candidate narrows
                                // commonLocationBounds to the overlap, so each later candidate
                                // must overlap the span shared by every hanger merged so far.
                                mergedHangerDefinitions.Add(mergedTerminatingHangerInfo);

                                //Take the points and move them to the new line, and delete the one
                                commonLocationBounds = GeometryHelper.CreateLineBounded(xyz0, xyz1, false);
                            }
                        }
                        else
                        {
                            break;
                        }
                   
                }
            }

            if (rightColHangerInfoList.Any())
            {
                // Resetting previous makes the first right-side gap measure from the hanger again.
                // commonLocationBounds is not reset, so the right side starts from the span
                // already narrowed on the left.
                previousMergedTerminatingInfo = null;
                foreach (var mergedTerminatingHangerInfo in rightColHangerInfoList)
                {
                    //Calculate the distance between the edge of the merged hanger, left to left, and the location of the potential added hanger
                    double horizontalDistance = 0;
                    if (previousMergedTerminatingInfo == null)
                    {
                        // Right-side offsets are positive, so no Math.Abs is needed; the mirrored
                        // example, offset 3, again gives 1.5.
                        horizontalDistance = mergedTerminatingHangerInfo.HorzOffset -
                                         hangerDefinition.Width / 2 - mergedTerminatingHangerInfo.HangerDefinition.Width / 2;
                    }
                    else
                    {
                        horizontalDistance = mergedTerminatingHangerInfo.HorzOffset - previousMergedTerminatingInfo.HorzOffset -
                                         previousMergedTerminatingInfo.HangerDefinition.Width / 2 - mergedTerminatingHangerInfo.HangerDefinition.Width / 2;
                    }

                    previousMergedTerminatingInfo = mergedTerminatingHangerInfo;
                    //Determine if we are split versus straight
                    XYZ xyz0 = null;
                    // Same overlap test as on the left side, run against the span left by the
                    // left-side merges.
                    if (commonLocationBounds.IsOn(mergedTerminatingHangerInfo.ProjectedLocationBounds.GetEndPoint(0), 0.0001))
                    {
                        xyz0 = mergedTerminatingHangerInfo.ProjectedLocationBounds.GetEndPoint(0);
                    }
                    else
                    {
                        if (mergedTerminatingHangerInfo.ProjectedLocationBounds.IsOn(commonLocationBounds.GetEndPoint(0), 0.0001))
                        {
                            xyz0 = commonLocationBounds.GetEndPoint(0);
                        }
                    }

                    XYZ xyz1 = null;
                    if (commonLocationBounds.IsOn(mergedTerminatingHangerInfo.ProjectedLocationBounds.GetEndPoint(1), 0.0001))
                    {
                        xyz1 = mergedTerminatingHangerInfo.ProjectedLocationBounds.GetEndPoint(1);
                    }
                    else
                    {
                        if (mergedTerminatingHangerInfo.ProjectedLocationBounds.IsOn(commonLocationBounds.GetEndPoint(1), 0.0001))
                        {
                            xyz1 = commonLocationBounds.GetEndPoint(1);
                        }
                    }

                    if (horizontalDistance < 0)
                        horizontalDistance = 0;

                        // As on the left, a too-large gap or an end that does not overlap ends the
                        // right-side walk.
                        if (horizontalDistance <=
                            ProjectSettings.Instance(document).HangerHorizontalProximity
                            && xyz0 != null && xyz1 != null)
                        {
                            //Check if the points are at the exact same location.
                            if (xyz0.DistanceTo(xyz1) > this.document.Application.ShortCurveTolerance)
                            {
                                mergedHangerDefinitions.Add(mergedTerminatingHangerInfo);

                                //Take the points and move them to the new line, and delete the one
                                commonLocationBounds = GeometryHelper.CreateLineBounded(xyz0, xyz1, false);
                            }
                        }
                        else
                        {
                            break;
                        }
                }
            }

            // connectablesDict and tierElevs are filled only for tiers that pass the elevation
            // band check below.
            connectablesDict = new Dictionary<int, List<IConnectable>>();
            //Go through and determine if the distance of each tier is within the tier tolerance of the deck for hangers placed on each level
            var levelHelper = new LevelHelper(document, ProjectSettings.Instance(document));
            var levelAbove = levelHelper.GetLevelAbove(hangerDefinition.Location.Z);
            // With no level above, the ceiling is 6 above the hanger's Z. With one, the deck's
            // CutoffProjectElevation replaces it whenever GetDeck returns a deck.
            double levelAboveElev = hangerDefinition.Location.Z + 6d;
            if (levelAbove != null)
            {
                var deck = ProjectSettings.Instance(document).GetDeck(levelAbove, true);
                if (deck != null)
                    levelAboveElev = deck.CutoffProjectElevation;
            }

            var levelBelow = levelHelper.GetLevelBelow(hangerDefinition.Location.Z);
            // With no level below, the floor is 0.
            double levelBelowElev = 0;
            if (levelBelow != null)
            {
                levelBelowElev = levelBelow.ProjectElevation;
            }

            // Sorting by VertOffset lets tiers be formed in one pass from lowest to highest.
            var orderedMergedHangers =
                mergedHangerDefinitions.OrderBy(h => h.VertOffset).ToList();

            List<MergedTerminatingHangerInfo> tierHangers = null;
            int tier = 1;
            tierElevs = new List<double>();
            // orderedMergedHangers always holds at least the hanger's own entry, so the first tier
            // is always opened.
            for (int i = 0; i < orderedMergedHangers.Count(); i++)
            {
                //Determine vertical range
                if (i == 0)
                {
                    tierHangers = new List<MergedTerminatingHangerInfo>();
                }
                else
                {
                    // A new tier starts when this hanger sits more than HangerVerticalProximity
                    // above the lowest hanger of the current tier, not above the previous one.
                    // Example with proximity 1: offsets 0, 0.6, 0.9 and 1.4 give tiers {0, 0.6,
                    // 0.9} and {1.4}, because 0.9 - 0 is within 1 but 1.4 - 0 is not.
                    if (orderedMergedHangers[i].VertOffset - tierHangers.First().VertOffset >
                        ProjectSettings.Instance(document).HangerVerticalProximity)
                    {
                        // The tier elevation is the tier's lowest VertOffset plus the Z of the
                        // shared span's second end point.
                        var tierElev = tierHangers.OrderBy(h => h.VertOffset).First().VertOffset + commonLocationBounds.GetEndPoint(1).Z;
                        // Both limits are strict, so a tier exactly at the floor or the ceiling is
                        // rejected.
                        if (tierElev < levelAboveElev && tierElev > levelBelowElev)
                        {
                            tierElevs.Add(tierElev);
                            var tierConnectables = new List<IConnectable>();
                            foreach (var hangerInfo in tierHangers)
                            {   
                                // Each hanger contributes only the first connectable of its tier 1
                                // entry. A connectable already taken from another hanger of this
                                // tier, compared by UniqueId, is not added twice, and hangers with
                                // no tier 1 entry add nothing.
                                if (hangerInfo.HangerDefinition.ConnectablesByTierDict.ContainsKey(1) && hangerInfo.HangerDefinition.ConnectablesByTierDict[1].Count > 0)
                                {
                                    if (!tierConnectables.Any(c => c.UniqueId.Equals(hangerInfo.HangerDefinition.ConnectablesByTierDict[1].First().UniqueId)))
                                    {
                                        tierConnectables.Add(hangerInfo.HangerDefinition.ConnectablesByTierDict[1].First());
                                    }
                                }
                                
                            }

                            // tier grows only for kept tiers, so keys run 1, 2, 3 without gaps.
                            connectablesDict.Add(tier, tierConnectables);
                            tier = tier + 1;
                        }
                        else
                        {
                            // Hangers in a rejected tier leave the returned list, and that can
                            // include the hanger the method was called for.
                            foreach (var item in tierHangers)
                            {
                                mergedHangerDefinitions.Remove(item);
                            }
                        }

                        // The current hanger is added after this reset and becomes the lowest
                        // member of the new tier.
                        tierHangers = new List<MergedTerminatingHangerInfo>();
                    }
                }

                tierHangers.Add(orderedMergedHangers[i]);

                // The last hanger closes the final tier, which gets the same band check, so no
                // tier is left pending after the loop.
                if (i == orderedMergedHangers.Count() - 1)
                {
                    var tierElev = tierHangers.OrderBy(h => h.VertOffset).First().VertOffset + commonLocationBounds.GetEndPoint(1).Z;
                    if (tierElev < levelAboveElev && tierElev > levelBelowElev)
                    {
                        tierElevs.Add(tierElev);

                        var tierConnectables = new List<IConnectable>();
                        foreach (var hangerInfo in tierHangers)
                        {
                            if (hangerInfo.HangerDefinition.ConnectablesByTierDict.ContainsKey(1) && hangerInfo.HangerDefinition.ConnectablesByTierDict[1].Count > 0)
                            {
                                if (!tierConnectables.Any(c => c.UniqueId.Equals(hangerInfo.HangerDefinition.ConnectablesByTierDict[1].First().UniqueId)))
                                {
                                    tierConnectables.Add(hangerInfo.HangerDefinition.ConnectablesByTierDict[1].First());
                                }
                            }
                        }

                        connectablesDict.Add(tier, tierConnectables);
                    }
                    else
                    {
                        foreach (var item in tierHangers)
                        {
                            mergedHangerDefinitions.Remove(item);
                        }
                    }
                }
            }
            // Sorting by HorzOffset puts negative offsets first, then zero, then positive ones.
            return mergedHangerDefinitions.OrderBy(h => h.HorzOffset).ToList();
        }

        /// <summary>
        /// Same grouping as the terminating version but without location bounds: candidates join on
        /// horizontal gap alone, and tier elevations use the hanger's own Location.Z. The outputs
        /// follow the same rule, with key k of connectablesDict matching tierElevs[k - 1], and the
        /// hanger's own entry can be dropped if its tier fails the band check.
        /// </summary>
        private List<MergedHangerInfo> FindHangersWithinStraightRunsThatCanBeMerged(HangerDefinition hangerDefinition, List<MergedHangerInfo> potentialMergedHangerInfoList, out List<double> tierElevs, out Dictionary<int, List<IConnectable>> connectablesDict)
        {
            //Start out by testing the straight run of pipe as is
            var leftColHangerInfoList = potentialMergedHangerInfoList.Where(t => t.HorzOffset <= 0d).OrderByDescending(t => t.HorzOffset);
            // The split and ordering match the terminating version: the left side runs from 0
            // outward, nearest first, and the right side runs in ascending order.
            var rightColHangerInfoList = potentialMergedHangerInfoList.Where(t => t.HorzOffset > 0).OrderBy(t => t.HorzOffset);
           
            var mergedHangerDefinitions = new List<MergedHangerInfo>();

            MergedHangerInfo previousMergedInfo = null;
            // The seed entry has zero offsets, so gaps to the first candidate on each side are
            // measured from the hanger's centre.
            mergedHangerDefinitions.Add(new MergedHangerInfo(hangerDefinition, 0d, 0d));
            if (leftColHangerInfoList.Any())
            {
                foreach (var mergedHangerInfo in leftColHangerInfoList)
                {
                    //Calculate the distance between the edge of the merged hanger, left to left, and the location of the potential added hanger
                    double horizontalDistance = 0;
                    if (previousMergedInfo == null)
                    {
                        // Same edge-to-edge gap as the terminating version, for example 3 - 2/2 -
                        // 1/2 = 1.5 for offset -3, hanger width 2 and candidate width 1.
                        horizontalDistance = Math.Abs(mergedHangerInfo.HorzOffset) -
                                         hangerDefinition.Width / 2 - mergedHangerInfo.HangerDefinition.Width / 2;
                    }
                    else
                    {
                        horizontalDistance = Math.Abs(mergedHangerInfo.HorzOffset - previousMergedInfo.HorzOffset) -
                                         previousMergedInfo.HangerDefinition.Width / 2 - mergedHangerInfo.HangerDefinition.Width / 2;
                    }

                    previousMergedInfo = mergedHangerInfo;

                    if (horizontalDistance < 0)
                        horizontalDistance = 0;

                        // With no overlap check, every candidate within proximity is added, and
                        // the first gap over the proximity ends this side.
                        if (horizontalDistance <=
                            ProjectSettings.Instance(document).HangerHorizontalProximity)
                        {
                            mergedHangerDefinitions.Add(mergedHangerInfo);
                        }
                        else
                        {
                            break;
                        }
                }
            }
            if (rightColHangerInfoList.Any())
            {
                // Resetting makes the first right-side gap measure from the hanger again.
                previousMergedInfo = null;
                foreach (var mergedHangerInfo in rightColHangerInfoList)
                {
                    //Calculate the distance between the edge of the merged hanger, left to left, and the location of the potential added hanger
                    double horizontalDistance = 0;
                    if (previousMergedInfo == null)
                    {
                        horizontalDistance = mergedHangerInfo.HorzOffset -
                                         hangerDefinition.Width / 2 - mergedHangerInfo.HangerDefinition.Width / 2;
                    }
                    else
                    {
                        horizontalDistance = mergedHangerInfo.HorzOffset - previousMergedInfo.HorzOffset -
                                         previousMergedInfo.HangerDefinition.Width / 2 - mergedHangerInfo.HangerDefinition.Width / 2;
                    }

                    previousMergedInfo = mergedHangerInfo;

                    if (horizontalDistance < 0)
                        horizontalDistance = 0;

                        if (horizontalDistance <=
                            ProjectSettings.Instance(document).HangerHorizontalProximity)
                        {
                            mergedHangerDefinitions.Add(mergedHangerInfo);
                        }
                        else
                        {
                            break;
                        }
                }
            }

            connectablesDict= new Dictionary<int, List<IConnectable>>();
            //Go through and determine if the distance of each tier is within the tier tolerance of the deck for hangers placed on each level
            var levelHelper = new LevelHelper(document, ProjectSettings.Instance(document));
            var levelAbove = levelHelper.GetLevelAbove(hangerDefinition.Location.Z);
            // The band matches the terminating version: the ceiling is 6 above the hanger's Z
            // unless a deck's CutoffProjectElevation applies, and the floor is 0 unless a level
            // below exists.
            double levelAboveElev = hangerDefinition.Location.Z + 6d;
            if(levelAbove != null)
            {
                var deck = ProjectSettings.Instance(document).GetDeck(levelAbove, true);
                if (deck != null)
                    levelAboveElev = deck.CutoffProjectElevation;
            }

            var levelBelow = levelHelper.GetLevelBelow(hangerDefinition.Location.Z);
            double levelBelowElev = 0;
            if(levelBelow != null)
            {
                levelBelowElev = levelBelow.ProjectElevation;
            }

            var orderedMergedHangers =
                mergedHangerDefinitions.OrderBy(h => h.VertOffset).ToList();

            List<MergedHangerInfo> tierHangers = null;
            tierElevs = new List<double>();
            int tier = 1;
            for (int i = 0; i < orderedMergedHangers.Count(); i++)
            {
                //Determine vertical range
                if (i == 0)
                {
                    tierHangers = new List<MergedHangerInfo>();
                }
                else
                {
                    // The split compares against the lowest hanger of the current tier, with the
                    // same proximity as the terminating version.
                    if (orderedMergedHangers[i].VertOffset - tierHangers.First().VertOffset >
                        ProjectSettings.Instance(document).HangerVerticalProximity)
                    {
                        // Here the tier elevation is the lowest VertOffset plus the hanger's
                        // Location.Z, not a bounds end point.
                        var tierElev = tierHangers.OrderBy(h => h.VertOffset).First().VertOffset + hangerDefinition.Location.Z;
                        if (tierElev < levelAboveElev && tierElev > levelBelowElev)
                        {
                            tierElevs.Add(tierElev);
                            var tierConnectables = new List<IConnectable>();
                            foreach (var hangerInfo in tierHangers)
                            {
                                // Only the first tier 1 connectable of each hanger is collected,
                                // deduplicated by UniqueId within the tier.
                                if (hangerInfo.HangerDefinition.ConnectablesByTierDict.ContainsKey(1) && hangerInfo.HangerDefinition.ConnectablesByTierDict[1].Count > 0)
                                {
                                    if (!tierConnectables.Any(c => c.UniqueId.Equals(hangerInfo.HangerDefinition.ConnectablesByTierDict[1].First().UniqueId)))
                                    {
                                        tierConnectables.Add(hangerInfo.HangerDefinition.ConnectablesByTierDict[1].First());
                                    }


                                }
                            }

                            connectablesDict.Add(tier, tierConnectables);
                             tier = tier + 1;
                        }
                        else
                        {
                            // Rejected tiers drop out of the returned list, possibly including the
                            // hanger's own entry.
                            foreach (var item in tierHangers)
                            {
                                mergedHangerDefinitions.Remove(item);
                            }
                        }

                        tierHangers = new List<MergedHangerInfo>();
                    }
                }

                tierHangers.Add(orderedMergedHangers[i]);

                // The final tier is closed here with the same band check, and tier is not
                // incremented afterwards.
                if (i == orderedMergedHangers.Count() - 1)
                {
                    var tierElev = tierHangers.OrderBy(h => h.VertOffset).First().VertOffset +hangerDefinition.Location.Z;
                    if (tierElev < levelAboveElev && tierElev > levelBelowElev)
                    {
                        tierElevs.Add(tierElev);

                        var tierConnectables = new List<IConnectable>();
                        foreach (var hangerInfo in tierHangers)
                        {
                            if (hangerInfo.HangerDefinition.ConnectablesByTierDict.ContainsKey(1) && hangerInfo.HangerDefinition.ConnectablesByTierDict[1].Count > 0)
                            {
                                if (!tierConnectables.Any(c => c.UniqueId.Equals(hangerInfo.HangerDefinition.ConnectablesByTierDict[1].First().UniqueId)))
                                {
                                    tierConnectables.Add(hangerInfo.HangerDefinition.ConnectablesByTierDict[1].First());
                                }
                            }
                        }

                        connectablesDict.Add(tier, tierConnectables);
                    }
                    else
                    {
                        foreach (var item in tierHangers)
                        {
                            mergedHangerDefinitions.Remove(item);
                        }
                    }
                }
            }
            // The result is ordered from the most negative HorzOffset to the most positive.
            return mergedHangerDefinitions.OrderBy(h => h.HorzOffset).ToList();
        }
    }
}
