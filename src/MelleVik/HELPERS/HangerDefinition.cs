/*
 * Models one hanger position across a run of MEP connectables: a point, a direction along the run,
 * a width across it and one bounded horizontal line per tier, with each tier's connectables held
 * in a dictionary keyed from 1. The constructor lays out the tier lines from the given elevations.
 * ExpandHangerToIncludeStraightSpan then pulls in connectables from another straight span's start
 * hanger, either joining an existing tier or inserting a new one. AddStraightSpanConnectableToTier
 * then widens and recentres every tier line so the new connectable fits. IsSeismicExempt tests
 * exemption by design category first, then by single-connectable size rules, then by summed weight
 * per length. IDs come from a static counter shared by all instances, and equality compares only
 * that ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelleVik.Common;
using MelleVik.HELPERS.Extensions;

namespace MelleVik.HELPERS
{
    using MepSystems;
    using SydeNor.MepSystems.Model;
    using MelleVik.HELPERS;
    using Reports.Models;
    using Autodesk.Revit.DB;
    using HELPERS;
    using BradeLia.Logging;
    using BradeLia.Net.Extensions.System_Classes;

    /// <summary>
    /// Tier keys in ConnectablesByTierDict are 1-based while TierList is 0-based, so tier k's line
    /// is TierList[k-1]; any code that inserts or shifts tiers must keep both in step.
    /// </summary>
    internal class HangerDefinition : IHangerDefinition, ISeismicPlaceable
    {
        #region Private Fields

        /// <summary>
        /// Shared by every instance; each constructor call takes the current value and then
        /// increments it.
        /// </summary>
        private static int NextID = 1;
        private static List<(FamilyInstance hangerPoint, XYZ originPoint, string label)> _visibleReferencePointsCache = new List<(FamilyInstance hangerPoint, XYZ originPoint, string label)>();

        #endregion

        #region Constructors

        /// <summary>
        /// The given dictionary is stored by reference, so later tier inserts and additions made by
        /// this hanger also change the caller's dictionary. A null span leaves StraightSpans empty.
        /// </summary>
        public HangerDefinition(StraightSpanDefinition straightSpanDefinition, XYZ direction, bool isPlaceHanger,
            XYZ location, double width, List<double> tierElevs, Dictionary<int, List<IConnectable>> connectablesDict, ConnectableHelper connectableHelper)
        {
            ConnectableHelper = connectableHelper;
            ID = NextID++;
            ConnectablesByTierDict = connectablesDict;
            Direction = direction;
            IsPlaceHanger = isPlaceHanger;
            IsPlaceLongitudinalSeismicSupport = false;
            IsPlaceTransverseSeismicSupport = false;
            Location = location;
            Width = width;
            StraightSpans = new List<StraightSpanDefinition>();
            if (straightSpanDefinition != null)
            {
                StraightSpans.Add(straightSpanDefinition);
            }

            // Null or empty elevations fall back to a single tier at the hanger's own Z, so
            // TierList never starts empty.
            if (tierElevs == null || tierElevs.Count == 0)
            {
                tierElevs = new List<double>() { Location.Z };
            }

            TierList = new List<Line>();
            // Each tier line is centred on Location in plan at that tier's elevation, runs
            // perpendicular to Direction and spans Width in total.
            foreach (double tierElev in tierElevs)
            {
                TierList.Add(GeometryHelper.CreateLineBounded(
                    new XYZ(Location.X, Location.Y, tierElev) -
                    Direction.PerpVector(XYZ.BasisZ) * Width / 2,
                    new XYZ(Location.X, Location.Y, tierElev) +
                    Direction.PerpVector(XYZ.BasisZ) * Width / 2, false));
            }
        }

        #endregion

        #region Public Properties
        public List<StraightSpanDefinition> StraightSpans { get; private set; }

        public ConnectableHelper ConnectableHelper { get; private set; }

        public int ID { get; private set; }

        public Dictionary<int, List<IConnectable>> ConnectablesByTierDict { get; private set; }

        public XYZ Direction { get; private set; }

        public bool IsPlaceHanger { get; set; }

        public bool IsPlaceLongitudinalSeismicSupport { get; set; }

        public bool IsPlaceTransverseSeismicSupport { get; set; }

        public bool IsSeismic => IsPlaceLongitudinalSeismicSupport || IsPlaceTransverseSeismicSupport;

        public XYZ Location { get; set; }

        public bool IsSingleHanger { get; set; }

        public Dictionary<int, List<PointLoad>> PointLoadsByTierDict { get; set; }

        public double SupportDiameter1 { get; set; }

        public double SupportDiameter2 { get; set; }

        public double SupportElevationOffset { get; set; }

        public double SupportSpan { get; set; }

        public List<Line> TierList { get; set; }

        public double Width { get; set; }
        public virtual Line LocationBounds { get; set; }

        /// <summary>
        /// The run of the system graph (its index in AllConnectableLists) that holds the hanger's
        /// first connectable, or -1. Hangers along one run share it.
        /// </summary>
        public int GroupId
        {
            get
            {
                // Scans runs in order and returns the index of the first that holds any of this
                // hanger's connectables; a missing graph, or one where no run matches, gives -1.
                var runs = ConnectableHelper?.systemGraphCollection?.AllConnectableLists;
                return runs == null ? -1 : runs.FindIndex(run => run.Any(c => ContainsConnectable(c)));
            }
        }

        /// <summary>
        /// The tier that holds each of the hanger's connectables, keyed by the connectable's
        /// index in its run; 0 for the other indexes of the runs.
        /// </summary>
        public Dictionary<int, int> TierDict
        {
            get
            {
                // A missing graph yields an empty run list, and the DefaultIfEmpty(0) then makes
                // the dictionary empty.
                var runs = ConnectableHelper?.systemGraphCollection?.AllConnectableLists ?? new List<List<ConnectableBase>>();
                // Keys run from 0 to one less than the longest run's count, all starting at tier
                // 0; for runs of 3 and 5 connectables the keys are 0 through 4.
                var tierDict = Enumerable.Range(0, runs.Select(run => run.Count).DefaultIfEmpty(0).Max()).ToDictionary(index => index, index => 0);
                foreach (var tier in ConnectablesByTierDict)
                {
                    foreach (var connectable in tier.Value)
                    {
                        foreach (var run in runs)
                        {
                            // Matching is by UniqueId. When connectables at the same index of
                            // different runs sit on different tiers, the one visited last sets the
                            // value, and connectables found in no run change nothing.
                            int index = run.FindIndex(c => c.UniqueId == connectable.UniqueId);
                            if (index >= 0)
                            {
                                tierDict[index] = tier.Key;
                            }
                        }
                    }
                }
                return tierDict;
            }
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// Resets only the counter; hangers already built keep their IDs, so an old and a new
        /// hanger can end up with the same ID and compare equal.
        /// </summary>
        public static void ResetStartingID()
        {
            NextID = 1;
        }

        /// <summary>
        /// Equality and hash use only ID, so two hangers with the same ID collide in sets and
        /// dictionaries whatever their geometry or connectables.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is HangerDefinition definition &&
                   ID == definition.ID;
        }

        public override int GetHashCode()
        {
            return 1213502048 + ID.GetHashCode();
        }

        /// <summary>
        /// Of the spans that report this hanger as lying on them, returns the longest; null when
        /// none match or the list is null.
        /// </summary>
        public StraightSpanDefinition ConnectableStraightSpan(List<StraightSpanDefinition> allStraightSpans)
        {
            if (allStraightSpans != null)
            {
                return allStraightSpans.Where(x => x.HangerIsOnSpan(this))
                    .OrderByDescending(x => x.Length()).FirstOrDefault();
            }

            return null;
        }

        /// <summary>
        /// Same selection as ConnectableStraightSpan, returning the chosen span's length, or 0 when
        /// no span matches or the list is null.
        /// </summary>
        public double ConnectableStraightSpanLength(List<StraightSpanDefinition> allStraightSpans)
        {
            if (allStraightSpans != null)
            {
                StraightSpanDefinition straightSpan = allStraightSpans.Where(x => x.HangerIsOnSpan(this))
                    .OrderByDescending(x => x.Length()).FirstOrDefault();
                if (straightSpan != null)
                {
                    return straightSpan.Length();
                }
            }

            return 0;
        }

        // this method picks up straightspan.CroppedToBeExpandedLength so conn length isn't disturbed
        public void ExpandHangerToIncludeStraightSpan(StraightSpanDefinition straightSpan)
        {
            // A span already merged is skipped, and a span with no start hanger has no
            // connectables to take over.
            if (StraightSpans.Contains(straightSpan))
                return;
            if (straightSpan == null || straightSpan.StartHangerDefinition == null)
                return;
            // Both proximities come from the settings of the helper's document, so
            // ConnectableHelper must be set before this is called.
            double horizontalProximity = ProjectSettings.Instance(ConnectableHelper.Document).HangerHorizontalProximity;
            double verticalProximity = ProjectSettings.Instance(ConnectableHelper.Document).HangerVerticalProximity;
            foreach (var tierGroup in straightSpan.StartHangerDefinition.ConnectablesByTierDict.Values)
            {
                foreach (var potentialExtension in tierGroup)
                {
                    // Items that are not ConnectableBase lack the geometry used below, and
                    // connectables already on this hanger are not added a second time.
                    if (potentialExtension as ConnectableBase == null || ContainsConnectable(potentialExtension))
                        continue;
                    // The candidate is flattened to the hanger's Z so that the crossing test and
                    // distance below work in plan only.
                    Line intersectLine = GetLineAtHangerZ((ConnectableBase)potentialExtension);
                    if (intersectLine == null)
                        continue;
                    // if the hanger isn't near the connectable, then there is no reason to include it on this hanger
                    var intersect = LineExtensions.Intersect(
                        Line.CreateUnbound(Location, Direction.PerpVector(XYZ.BasisZ)), intersectLine, 0.2);
                    if (intersect == SetComparisonResult.Disjoint)
                    {
                        continue;
                    }

                    // The flag records whether the candidate joined any tier; the list records,
                    // for each tier checked, whether the candidate was close enough in plan.
                    bool nearExistingConnectableGroup = false;
                    List<bool> _xyProximities = new List<bool>();
                    // Elevation at which the candidate would hang: its start point Z less its
                    // hanger vertical offset, the same measure applied to each tier's first
                    // connectable below.
                    double dblElevConnectorGroup = ((ConnectableBase)potentialExtension).ConnectionStartPoint.Z - ConnectableHelper.GetHangerVerticalOffset((ConnectableBase)potentialExtension);
                    foreach (var connectableGroupKVP in ConnectablesByTierDict)
                    {
                        // Each tier is represented by its first connectable; empty tiers and tiers
                        // led by another IConnectable type are not compared.
                        if (connectableGroupKVP.Value.Count > 0 && connectableGroupKVP.Value[0] is ConnectableBase)
                        {
                            var value = connectableGroupKVP.Value[0] as ConnectableBase;
                            // The candidate matches the tier in elevation when the two hanging
                            // elevations differ by no more than the vertical proximity setting.
                            bool inTierHanger = Math.Abs((value.ConnectionStartPoint.Z - ConnectableHelper.GetHangerVerticalOffset(value) - dblElevConnectorGroup)) <= verticalProximity;
                            IntersectionResult lc = intersectLine.Project(Location);
                            var np = lc.XYZPoint - Location;

                            // Plan distance from Location to the candidate's line, found by
                            // projecting Location onto the flattened line. Subtracting half the
                            // hanger width and half the candidate width gives the clear gap:
                            // distance 3, Width 2 and candidate width 1 give 3 - 1 - 0.5 = 1.5,
                            // which is near when horizontalProximity is at least 1.5.
                            double distance = new XYZ(np.X, np.Y, 0).GetLength();
                            bool bIsNearConnectableGroup = distance - (Width / 2) - ((ConnectableBase)potentialExtension).Width / 2 <= horizontalProximity;
                            _xyProximities.Add(bIsNearConnectableGroup);
                            if (inTierHanger && bIsNearConnectableGroup)
                            {
                                // A candidate that passes both tests for several tiers is added to
                                // each of those tiers.
                                AddStraightSpanConnectableToTier(connectableGroupKVP.Key, straightSpan, (ConnectableBase)potentialExtension);
                                nearExistingConnectableGroup = true;
                            }
                        }
                    }

                    // this hanger is probably within verticalProximity of an existing tier, so insert the tier
                    // if no xyProximities are true; then there's no reason to create a new tier
                    if (!nearExistingConnectableGroup)
                    {
                        // A new tier is made only when the candidate is close in plan to at least
                        // one tier but matches none in elevation; a candidate far in plan from
                        // every tier is left out.
                        if (_xyProximities.Any(x => x == true))
                        {
                            //Find tier
                            int tierToAdd = 1;
                            // Counts tiers from the bottom until one starts above the candidate,
                            // so TierList is expected in rising Z. With tiers at 10, 12 and 14 and
                            // a candidate at 13, the loop stops at the third line with tierToAdd
                            // 3.
                            foreach (Line line in TierList)
                            {
                                if (line.GetEndPoint(0).Z > dblElevConnectorGroup)
                                {
                                    break;
                                }
                                tierToAdd++;
                            }

                            //Insert Tier
                            if (ConnectablesByTierDict.ContainsKey(tierToAdd))
                            {
                                // Keys move up by one from the top down, so each move lands on a
                                // key already freed. With three tiers and tierToAdd 2, key 3 moves
                                // to 4, then key 2 moves to 3, leaving key 2 free for the new
                                // tier.
                                for (int i = TierList.Count; i > tierToAdd - 1; i--)
                                {
                                    ConnectablesByTierDict.Add(i+1, ConnectablesByTierDict[i]);
                                    ConnectablesByTierDict.Remove(i);
                                }
                            }
                            ConnectablesByTierDict.Add(tierToAdd, new List<IConnectable>());
                            // The null entry keeps TierList aligned with the dictionary keys;
                            // AddStraightSpanConnectableToTier writes a real line into that slot
                            // first and its loop skips that slot.
                            TierList.Insert(tierToAdd-1, null);
                            AddStraightSpanConnectableToTier(tierToAdd, straightSpan, (ConnectableBase) potentialExtension);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Takes the connectable's plan start and end at the hanger's elevation; a null connectable
        /// gives null.
        /// </summary>
        private Line GetLineAtHangerZ(ConnectableBase connectable)
        {
            if (connectable != null)
            {
                XYZ start = new XYZ(connectable.ConnectionStartPoint.X, connectable.ConnectionStartPoint.Y, Location.Z);
                XYZ end = new XYZ(connectable.ConnectionEndPoint.X, connectable.ConnectionEndPoint.Y, Location.Z);
                return GeometryHelper.CreateLineBounded(start, end, true); /* for very rare conduit crash */
            }
            return null;
        }

        private void AddStraightSpanConnectableToTier(int tierIndex, StraightSpanDefinition straightSpan, ConnectableBase connectable)
        {
            // Key k needs at least k entries in TierList; when this fails, or the key is absent,
            // nothing changes, not even StraightSpans.
            if (ConnectablesByTierDict.ContainsKey(tierIndex) && TierList.Count > tierIndex - 1)
            {
                StraightSpans.Add(straightSpan);
                ConnectablesByTierDict[tierIndex].Add(connectable);
                // The tier's elevation comes from its first connectable, which for a newly
                // inserted tier is the connectable just added.
                var ts0 = ConnectablesByTierDict[tierIndex][0] as ConnectableBase;
                double dblElevConnectorGroup = ts0.ConnectionStartPoint.Z -
                    this.ConnectableHelper.GetHangerVerticalOffset(ts0);
                // Effective width includes wrap on both sides: a connectable 1 wide with wrap 0.25
                // counts as 1.5.
                double width = connectable.Width + 2 * connectable.WrapThickness;
                XYZ ptStart = new XYZ(connectable.ConnectionStartPoint.X, connectable.ConnectionStartPoint.Y,
                    connectable.ConnectionStartPoint.Z - ConnectableHelper.GetHangerVerticalOffset(connectable));
                XYZ ptEnd = new XYZ(connectable.ConnectionEndPoint.X, connectable.ConnectionEndPoint.Y,
                    connectable.ConnectionEndPoint.Z - ConnectableHelper.GetHangerVerticalOffset(connectable));
                // Unbounded, so the projection below finds the crossing even when it lies beyond
                // the connectable's own ends.
                Line lineConnectable = Line.CreateUnbound(ptStart, ptEnd - ptStart);
                XYZ ptHanger = new XYZ(Location.X, Location.Y, dblElevConnectorGroup);
                XYZ ptTier1 = ptHanger - Direction.PerpVector(XYZ.BasisZ) * Width / 2;
                XYZ ptTier2 = ptHanger + Direction.PerpVector(XYZ.BasisZ) * Width / 2;
                // regenerate line to extends in both directions to support edge case
                // that the new conn yz intersect is outside of tier width
                XYZ ptIntersect = lineConnectable.Project(ptHanger).XYZPoint;
                // The crossing point is dropped to the tier elevation so its offset from ptHanger
                // is purely horizontal.
                XYZ ptIntersectHanger = new XYZ(ptIntersect.X, ptIntersect.Y, dblElevConnectorGroup);
                XYZ ptIntersectWidthNeg = ptIntersectHanger - Direction.PerpVector(XYZ.BasisZ * width / 2);
                XYZ ptIntersectWidthPos = ptIntersectHanger + Direction.PerpVector(XYZ.BasisZ * width / 2);
                XYZ ptCompare1Tier1 = ptTier1;
                XYZ ptCompare2Tier2 = ptTier2;
                // The offset direction decides which tier end may move. When it equals the
                // normalised perpendicular under Tolerance.AreVectorsEqual, the positive end may
                // move; any other direction is handled as the negative side.
                XYZ ptVectorCompare = (ptIntersectHanger - ptHanger).Normalize();
                XYZ ptVectorPerp = Direction.PerpVector(XYZ.BasisZ).Normalize();
                if (Tolerance.AreVectorsEqual(ptVectorCompare, ptVectorPerp))
                {
                    // An end moves out only when the connectable's outer edge lies beyond half the
                    // current width. With tier ends 1 either side of centre (Width 2) and the edge
                    // 2.0 out on the positive side, the tier spans -1 to 2, Width becomes 3 and
                    // Location moves 0.5 toward that side.
                    if ((ptIntersectWidthPos - ptHanger).GetLength() > Width / 2)
                    {
                        ptCompare2Tier2 = ptIntersectWidthPos;
                    }
                }
                else
                {
                    if ((ptIntersectWidthNeg - ptHanger).GetLength() > Width / 2)
                    {
                        ptCompare1Tier1 = ptIntersectWidthNeg;
                    }
                }

                // Only the end chosen above can change; the other end keeps its previous position.
                TierList[tierIndex-1] = GeometryHelper.CreateLineBounded(ptCompare1Tier1, ptCompare2Tier2,
                    false);

                // adjust tiers for each index
                for (int i = 0; i < TierList.Count; i++)
                {
                    // Every other tier gets the same plan ends at its own elevation, so all tiers
                    // share one plan footprint.
                    if (i != tierIndex-1)
                    {
                        double elev = TierList[i].GetEndPoint(0).Z;
                        XYZ pt1 = new XYZ(ptCompare1Tier1.X, ptCompare1Tier1.Y, elev);
                        XYZ pt2 = new XYZ(ptCompare2Tier2.X, ptCompare2Tier2.Y, elev);
                        TierList[i] = GeometryHelper.CreateLineBounded(pt1, pt2, false);
                    }
                }
                // Width and Location are recomputed from the rebuilt tier: Location at its plan
                // midpoint and at the Z of the first tier line.
                Width = TierList[tierIndex-1].Length;
                XYZ ptLocation = ptCompare1Tier1 + Direction.PerpVector(XYZ.BasisZ) * Width / 2;
                Location = new XYZ(ptLocation.X, ptLocation.Y, TierList[0].GetEndPoint(0).Z);
            }
        }

        /// <summary>
        /// Whether the hanger carries the load type, as a placed hanger with a support in that
        /// direction.
        /// </summary>
        public bool IsPrimaryHanger(Standards.LoadType loadType)
        {
            return IsPlaceHanger && (loadType == Standards.LoadType.Gravity
                || (loadType == Standards.LoadType.LongitudinalSeismic && IsPlaceLongitudinalSeismicSupport)
                || (loadType == Standards.LoadType.TransverseSeismic && IsPlaceTransverseSeismicSupport));
        }

        /// <summary>
        /// Matches by UniqueId across all tiers; null never matches.
        /// </summary>
        public bool ContainsConnectable(IConnectable connectable)
        {
            if (connectable == null)
                return false;

            foreach (var tier in ConnectablesByTierDict)
            {
                foreach (var conn in tier.Value)
                {
                    if (conn.UniqueId == connectable.UniqueId)
                        return true;
                }
            }

            return false;
        }

        public bool IsSeismicExempt()
        {
            // Without a document there are no settings to read, so the hanger is reported as not
            // exempt.
            if (ConnectableHelper == null || ConnectableHelper.Document == null)
                return false;
            ProjectSettings settingsInstance = ProjectSettings.Instance(ConnectableHelper.Document);
            string seismicDesignCategory = settingsInstance.SeismicDesignCategory;
            // First rule: every connectable is exempt by design category alone. A hanger with no
            // connectables also passes, since All returns true for an empty sequence.
            if (ConnectablesByTierDict.Values.Select(c => c).SelectMany(c => c)
                    .All(c => IsSeismicExemptForDesignCategory(c, seismicDesignCategory)))
            {
                Log.Instance.Trace($"{nameof(HangerDefinition)}.{nameof(IsSeismicExempt)}: {true}; {nameof(ID)} = {ID}; {nameof(seismicDesignCategory)} = {seismicDesignCategory}; _allConnectablesAreExempt = {true}; _isMoreThanOneConnectable = ");
                return true;
            }

            // Second rule: applies only when the sole tier is keyed 1 and holds exactly one
            // connectable.
            if (ConnectablesByTierDict.Count.Equals(1) && ConnectablesByTierDict.ContainsKey(1) &&
                ConnectablesByTierDict[1].Count.Equals(1))
            {
                bool isSeismicExempt = IsConnectableSeismicExemptForSingleHanger(ConnectablesByTierDict[1][0],
                    seismicDesignCategory);
                Log.Instance.Trace($"{nameof(HangerDefinition)}.{nameof(IsSeismicExempt)}: {isSeismicExempt}; {nameof(ID)} = {ID}; {nameof(seismicDesignCategory)} = {seismicDesignCategory}; _allConnectablesAreExempt = {false}; _isMoreThanOneConnectable = {false}");
                return isSeismicExempt;
            }

            // Every other hanger falls to the summed weight test.
            bool isPipeSeismicExempt = IsSeismicExemptForTotalWeight(seismicDesignCategory);
            Log.Instance.Trace($"{nameof(HangerDefinition)}.{nameof(IsSeismicExempt)}: {isPipeSeismicExempt}; {nameof(ID)} = {ID}; {nameof(seismicDesignCategory)} = {seismicDesignCategory}; _allConnectablesAreExempt = {false}; _isMoreThanOneConnectable = {true}");
            return isPipeSeismicExempt;
        }

        /// <summary>
        /// Categories A and B exempt every ConnectableBase, and C exempts those with an importance
        /// factor of 1 within a small margin. Any other category or connectable type is not exempt.
        /// </summary>
        private bool IsSeismicExemptForDesignCategory(IConnectable conn, string seismicDesignCategory)
        {
            if (conn is ConnectableBase connectable)
            {
                double componentImportanceFactor = connectable.GetSeismicComponentImportanceFactor();

                if (seismicDesignCategory == "A" || seismicDesignCategory == "B")
                {
                    return true;
                }

                if (seismicDesignCategory == "C" && componentImportanceFactor <= 1.000001)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Sums weight per length over the hanger's connectables and is exempt only when the total
        /// stays at or below 4.53592. The sum runs only when the first tier in the dictionary holds
        /// more than one connectable; otherwise the result stays false.
        /// </summary>
        private bool IsSeismicExemptForTotalWeight(string seismicDesignCategory)
        {
            bool isPipeSeismicExempt = false;
            var rankedConns = new List<(int tier, int? id, double weight)>();
            double totalWeightPerFoot = 0;
            if (ConnectablesByTierDict.Count > 0)
            {
                if (ConnectablesByTierDict.First().Value != null)
                {
                    if (ConnectablesByTierDict.First().Value.Count > 1)
                    {
                        // rankedConns feeds only the trace line below and has no effect on the
                        // result.
                        rankedConns = ConnectablesByTierDict.SelectMany(p =>
                            p.Value.Select(q =>
                                new ValueTuple<int, int?, double>(p.Key, (q as ConnectableBase)?.Element?.Id.IntegerValue, GetWeight(q as ConnectableBase)))).ToList();
                        foreach (var tier in ConnectablesByTierDict)
                        {
                            foreach (var conn in tier.Value)
                            {
                                // Connectables of zero length, and items that are not
                                // ConnectableBase, add nothing to the total.
                                if (conn is ConnectableBase connectable && connectable.Length > 0)
                                {
                                    double weightPerFoot = GetWeight(connectable);
                                    totalWeightPerFoot += weightPerFoot;
                                }
                            }

                            // Once over the limit the result is already false, so later tiers are
                            // skipped; the check runs after each whole tier, not after each
                            // connectable.
                            if (totalWeightPerFoot > 4.53592)
                                break;
                        }

                        // Weights of 1.0, 2.0 and 1.5 total 4.5, which is within the limit, so
                        // that hanger is exempt.
                        isPipeSeismicExempt = totalWeightPerFoot <= 4.53592;
                    }
                }
            }
            
            Log.Instance.Trace($"{nameof(HangerDefinition)}.{nameof(IsSeismicExemptForTotalWeight)}: {isPipeSeismicExempt}; _totalWeightPerFoot = {totalWeightPerFoot}; {Environment.NewLine}    { String.Join(Environment.NewLine + "    ", rankedConns.OrderBy(p => p.tier).ThenBy(p => p.id).Select(p => $"tier = {p.tier}; id = {p.id} weight = {p.weight}"))}");
            return isPipeSeismicExempt;

            // Returns 1000 unless the connectable qualifies for its system type, so one
            // non-qualifying connectable pushes the total past the limit. Conduit always uses its
            // real weight per length, duct only with an importance factor of 1, and pipe only when
            // IsPipeConnectableExempt holds; other types keep 1000.
            double GetWeight(ConnectableBase connectable)
            {
                double weightPerFoot = 1000;
                if (connectable.SystemType.Equals(SystemType.Conduit))
                {
                    weightPerFoot = connectable.GetTotalWeight() / connectable.Length;
                }
                else if (connectable.SystemType.Equals(SystemType.Duct))
                {
                    if (connectable.GetSeismicComponentImportanceFactor() <= 1.000001)
                    {
                        weightPerFoot = connectable.GetTotalWeight() / connectable.Length;
                    }
                }
                else if (connectable.SystemType.Equals(SystemType.Pipe))
                {
                    if (IsPipeConnectableExempt(connectable, seismicDesignCategory))
                    {
                        weightPerFoot = connectable.GetTotalWeight() / connectable.Length;
                    }
                }

                return weightPerFoot;
            }
        }

        /// <summary>
        /// Per-system size rules for a hanger that carries one connectable; system types and cases
        /// not matched below are not exempt.
        /// </summary>
        private bool IsConnectableSeismicExemptForSingleHanger(IConnectable conn, string seismicDesignCategory)
        {
            if (conn is ConnectableBase connectable)
            {
                double componentImportanceFactor = connectable.GetSeismicComponentImportanceFactor();
                switch (connectable.SystemType)
                {
                    case SystemType.CableTray:
                        // Cable tray is exempt when its real weight per length is within the same
                        // limit as the total weight test; zero length is not exempt.
                        if (connectable.Length > 0 &&
                            connectable.GetTotalWeight() / connectable.Length <= 4.53592)
                        {
                            return true;
                        }

                        break;
                    case SystemType.Conduit:
                        // Conduit needs a positive trade size up to the listed limit, so a zero
                        // trade size is not exempt.
                        if (connectable.TradeSize > .000001 &&
                            connectable.TradeSize <= 0.2083334166666667)
                        {
                            return true;
                        }

                        break;
                    case SystemType.Duct:
                        if (connectable is DuctConnectable ductConnectable &&
                            componentImportanceFactor <= 1.000001)
                        {
                            // Shapes other than the three handled keep area 1000 and so never fall
                            // under 6. A rectangular 2 by 2 duct gives 4 and is exempt; an oval 2
                            // high and 4 wide gives pi + 4, about 7.14, and is not.
                            double area = 1000;
                            switch (ductConnectable.DuctShape)
                            {
                                case DuctShape.Oval:
                                    var height = connectable.Height;
                                    var width = connectable.Width;
                                    area = Math.PI * Math.Pow(height / 2, 2) + height * (width - height);
                                    break;
                                case DuctShape.Rectangular:
                                    area = connectable.Width * connectable.Height;
                                    break;
                                case DuctShape.Round:
                                    area = Math.PI * Math.Pow(connectable.Width / 2, 2);
                                    break;
                            }

                            if (area < 6)
                            {
                                return true;
                            }
                        }

                        break;
                    case SystemType.Pipe:
                        if (connectable.TradeSize > .000001)
                        {
                            // Fire protection pipe uses only the smaller size limit here and does
                            // not reach IsPipeConnectableExempt.
                            if (connectable.IsFireProtectionSystem())
                            {
                                if (connectable.TradeSize <= 0.08333341666666666)
                                {
                                    return true;
                                }
                            }
                            else
                            {
                                return IsPipeConnectableExempt(connectable, seismicDesignCategory);
                            }
                        }

                        break;
                }
            }

            return false;
        }

        /// <summary>
        /// Fire protection pipe, and any pipe whose response modification factor is not above 4.5,
        /// is never exempt here.
        /// </summary>
        private bool IsPipeConnectableExempt(ConnectableBase connectable, string seismicDesignCategory)
        {
            double componentImportanceFactor = connectable.GetSeismicComponentImportanceFactor();
            if (!connectable.IsFireProtectionSystem())
            {
                double seismicResponseModificationFactor = connectable.GetSeismicResponseModificationFactor();
                if (seismicResponseModificationFactor > 4.500001)
                {
                    // Category C is checked here only with an importance factor above 1. C with a
                    // factor of 1 returns false from this method, while
                    // IsSeismicExemptForDesignCategory treats that case as exempt.
                    if (seismicDesignCategory.Equals("C") && componentImportanceFactor > 1.000001)
                    {
                        if (connectable.TradeSize <= 0.16666675)
                        {
                            return true;
                        }
                    }
                    else if (seismicDesignCategory.Equals("D") || seismicDesignCategory.Equals("E") ||
                             seismicDesignCategory.Equals("F"))
                    {
                        if (componentImportanceFactor > 1.000001 &&
                            connectable.TradeSize <= 0.08333341666666666)
                        {
                            return true;
                        }

                        // In D, E and F the larger size limit applies only with an importance
                        // factor of 1; above 1 only the smaller limit applies.
                        if (componentImportanceFactor <= 1.000001 &&
                            connectable.TradeSize <= 0.25000008333333334)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Both debug outputs return an empty string.
        /// </summary>
        public string DebugOutputString()
        {
            return string.Empty;
        }

        public string DebugOutputStringDetailed()
        {
            return string.Empty;
        }

        #endregion

        internal static void PlaceReferencePointVisible(Document _doc, XYZ _location, string _output)
        {
        }

        /// <summary>
        /// Writes all state on one line, with TierList shown only as its count.
        /// </summary>
        public override string ToString()
        {
            return $"name: {GetType().FullName}; List<StraightSpanDefinition> StraightSpans = {StraightSpans.GetDebugString(", ")}; int ID = {ID}; XYZ Direction = {Direction}; bool IsPlaceHanger = {IsPlaceHanger}; bool IsPlaceLongitudinalSeismicSupport = {IsPlaceLongitudinalSeismicSupport}; bool IsPlaceTransverseSeismicSupport = {IsPlaceTransverseSeismicSupport}; bool IsSeismic = {IsSeismic}; XYZ Location = {Location}; bool IsSingleHanger = {IsSingleHanger}; double SupportDiameter1 = {SupportDiameter1}; double SupportDiameter2 = {SupportDiameter2}; double SupportElevationOffset = {SupportElevationOffset}; double SupportSpan = {SupportSpan}; List<Line> TierList = {TierList?.Count}; double Width = {Width}; Line LocationBounds = {LocationBounds}; Dictionary<int, List<IConnectable>> ConnectablesByTierDict = {ConnectablesByTierDict.GetDebugString(", ")}; Dictionary<int, List<PointLoad>> PointLoadsByTierDict = {PointLoadsByTierDict.GetDebugString(", ")}";
        }
    }
}
