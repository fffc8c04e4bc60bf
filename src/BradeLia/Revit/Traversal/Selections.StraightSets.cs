using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using BradeLia.Common.Enumerations;
using BradeLia.Maths.Units;
using BradeLia.Revit.ElementDistillation;
using ObroLix.Hangers;

namespace BradeLia.Revit.Traversal
{
    /// <summary> Straight runs and racks of runs, found by walking the straights' connections. </summary>
    internal static partial class Selections
    {
        /// <summary>
        /// Limits for grouping parallel runs into racks: how far a run may sit beside and above or below
        /// its neighbour, how wide a rack may be, how far out of parallel its runs may be, the fewest
        /// runs a rack holds and how a rack too wide is split.
        /// </summary>
        public class ParallelRunGroupingRule
        {
            public Length MaxOffset_Vertical { get; set; }
            public Length MaxOffset_Horizontal { get; set; }
            public Length MaxOverall_Horizontal { get; set; }
            public int MinNumberOfRuns { get; set; }
            public Angle AngleTolerance { get; set; }
            public ParallelRunGrouping_SplitType SplitType { get; set; }
        }

        /// <summary> One run: collinear straights along Direction, in order along it. </summary>
        public class StraightSet : IStraightSet
        {
            public StraightSet(XYZ direction, List<Element> straights)
            {
                Direction = direction.Normalize();
                Straights = straights.OrderBy(x => StraightSetGeometry.Along(x, Direction)).ToList();
            }

            public Guid Id { get; } = Guid.NewGuid();
            public XYZ Direction { get; }
            public List<Element> Straights { get; set; }
            public List<XYZ> OLetCoords { get; set; } = new List<XYZ>();

            /// <summary> Along the run's first straight, from the first end point of the run to its last. </summary>
            public Line PlacementLine => StraightSetGeometry.LineThrough(StraightSetGeometry.Curve(Straights[0]).GetEndPoint(0), Direction, Straights);

            public List<Element> GetStraightsAtCoordinate(XYZ coord) => StraightSetGeometry.At(Straights, Direction, coord);
        }

        /// <summary> Parallel runs side by side, as one rack. </summary>
        public class StraightRackSet : IStraightSet
        {
            public StraightRackSet(List<StraightSet> sets)
            {
                Sets = sets;
            }

            public List<StraightSet> Sets { get; }
            public Guid Id { get; } = Guid.NewGuid();
            public XYZ Direction => Sets[0].Direction;
            public List<Element> Straights { get => Sets.SelectMany(x => x.Straights).ToList(); set { } }
            public List<XYZ> OLetCoords { get; set; } = new List<XYZ>();

            /// <summary> Along the middle of the rack, over the length of all its runs. </summary>
            public Line PlacementLine
            {
                get
                {
                    var middles = Sets.Select(x => x.PlacementLine.Evaluate(0.5, true)).ToList();
                    var centre = new XYZ(middles.Average(p => p.X), middles.Average(p => p.Y), middles.Average(p => p.Z));
                    return StraightSetGeometry.LineThrough(centre, Direction, Straights);
                }
            }

            public List<Element> GetStraightsAtCoordinate(XYZ coord) => StraightSetGeometry.At(Straights, Direction, coord);

            /// <summary> The rack cut down to the given straights; runs left with none drop out. </summary>
            public IStraightSet ExtractSet(List<Element> straights)
            {
                var ids = new HashSet<ElementId>(straights.Select(x => x.Id));
                var sets = Sets.Select(x => x.Straights.Where(s => ids.Contains(s.Id)).ToList()).Where(x => x.Count > 0)
                    .Select(x => new StraightSet(Direction, x)).ToList();
                return sets.Count == 0 ? null : new StraightRackSet(sets);
            }
        }

        private static class StraightSetGeometry
        {
            internal const double Tolerance = 0.001;

            internal static Curve Curve(Element straight) => ((LocationCurve)straight.Location).Curve;

            internal static double Along(Element straight, XYZ direction) => Curve(straight).Evaluate(0.5, true).DotProduct(direction);

            internal static IEnumerable<XYZ> Ends(IEnumerable<Element> straights) => straights.SelectMany(x => new[] { Curve(x).GetEndPoint(0), Curve(x).GetEndPoint(1) });

            /// <summary> The line through origin along direction that spans every end point of the straights. </summary>
            internal static Line LineThrough(XYZ origin, XYZ direction, IEnumerable<Element> straights)
            {
                var along = Ends(straights).Select(p => (p - origin).DotProduct(direction)).ToList();
                return Line.CreateBound(origin + direction * along.Min(), origin + direction * along.Max());
            }

            /// <summary> The straights whose span along direction takes in coord. </summary>
            internal static List<Element> At(IEnumerable<Element> straights, XYZ direction, XYZ coord)
            {
                double t = coord.DotProduct(direction);
                return straights.Where(x =>
                {
                    double a = Curve(x).GetEndPoint(0).DotProduct(direction), b = Curve(x).GetEndPoint(1).DotProduct(direction);
                    return Math.Min(a, b) - Tolerance <= t && t <= Math.Max(a, b) + Tolerance;
                }).ToList();
            }
        }

            /// <summary>
            /// The straights as runs: straights that are collinear and joined, directly or through one
            /// fitting, form one run. Parallel runs side by side are grouped into racks by the rule (see
            /// groupParallelRuns); a run left on its own stays a StraightSet.
            /// </summary>
            internal static List<IStraightSet> GetRackStraightSets(this List<ITraversable_Revit> traversables, ParallelRunGroupingRule rule)
            {
                var straights = traversables.Select(x => x.Element).Where(x => x?.Location is LocationCurve location && location.Curve is Line)
                    .GroupBy(x => x.Id).Select(x => x.First()).ToList();
                var parent = Enumerable.Range(0, straights.Count).ToArray();
                int find(int i) => parent[i] == i ? i : parent[i] = find(parent[i]);
                for (int i = 0; i < straights.Count; i++)
                    for (int j = i + 1; j < straights.Count; j++)
                        if (areInOneRun(straights[i], straights[j]))
                            parent[find(i)] = find(j);
                var runs = straights.Select((s, i) => (s, root: find(i))).GroupBy(x => x.root)
                    .Select(g => new StraightSet(canonical(directionOf(g.First().s)), g.Select(x => x.s).ToList())).ToList();
                return groupParallelRuns(runs, rule);
            }

            private static XYZ directionOf(Element straight) => ((Line)StraightSetGeometry.Curve(straight)).Direction.Normalize();

            /// <summary> The same line whichever way it was drawn: the largest component is made positive. </summary>
            private static XYZ canonical(XYZ direction)
            {
                double largest = new[] { direction.X, direction.Y, direction.Z }.OrderByDescending(Math.Abs).First();
                return largest < 0 ? direction.Negate() : direction;
            }

            private static IEnumerable<Connector> connectorsOf(Element element)
                => element.GetConnectorManager()?.Connectors.Cast<Connector>() ?? Enumerable.Empty<Connector>();

            private static HashSet<ElementId> neighboursOf(Element element)
                => new HashSet<ElementId>(connectorsOf(element).SelectMany(c => c.AllRefs.Cast<Connector>()).Select(c => c.Owner.Id).Where(id => id != element.Id));

            /// <summary> Joined when a connector of one is connected to the other, or two connectors coincide. </summary>
            private static bool areJoined(Element a, Element b)
                => neighboursOf(a).Contains(b.Id) || connectorsOf(a).Any(x => connectorsOf(b).Any(y => x.Origin.DistanceTo(y.Origin) < StraightSetGeometry.Tolerance));

            private static bool areInOneRun(Element a, Element b)
            {
                Line line = (Line)StraightSetGeometry.Curve(a), other = (Line)StraightSetGeometry.Curve(b);
                XYZ direction = line.Direction.Normalize();
                if (1 - Math.Abs(direction.DotProduct(other.Direction.Normalize())) >= StraightSetGeometry.Tolerance)
                    return false;
                XYZ offset = other.GetEndPoint(0) - line.GetEndPoint(0);
                if ((offset - direction * offset.DotProduct(direction)).GetLength() > StraightSetGeometry.Tolerance * 10)
                    return false;
                return areJoined(a, b) || neighboursOf(a).Select(id => a.Document.GetElement(id)).Any(f => f != null && neighboursOf(f).Contains(b.Id));
            }

            /// <summary>
            /// Runs are neighbours when parallel within the angle tolerance, overlapping along the run,
            /// and apart by no more than the horizontal and vertical offsets. Neighbours chain into a
            /// rack across, split by the overall width as the split type says; racks with fewer than
            /// the minimum number of runs, or only one, fall apart into single runs.
            /// </summary>
            private static List<IStraightSet> groupParallelRuns(List<StraightSet> runs, ParallelRunGroupingRule rule)
            {
                double angleTolerance = rule?.AngleTolerance?[AngleUnits.Radians] ?? 0;
                double maxHorizontal = rule?.MaxOffset_Horizontal?[LengthUnits.DecimalFeet] ?? 0;
                double maxVertical = rule?.MaxOffset_Vertical?[LengthUnits.DecimalFeet] ?? 0;
                double maxWidth = rule?.MaxOverall_Horizontal?[LengthUnits.DecimalFeet] ?? double.MaxValue;

                var result = new List<IStraightSet>();
                var remaining = new List<StraightSet>(runs);
                while (remaining.Count > 0)
                {
                    var seed = remaining[0];
                    XYZ across = seed.Direction.CrossProduct(XYZ.BasisZ);
                    across = across.GetLength() < StraightSetGeometry.Tolerance ? XYZ.BasisX : across.Normalize();
                    var sorted = remaining.Where(r => r.Direction.AngleTo(seed.Direction) is double angle && Math.Min(angle, Math.PI - angle) <= angleTolerance + 1e-9 && overlap(seed, r))
                        .OrderBy(r => start(r).DotProduct(across)).ToList();
                    int first = sorted.IndexOf(seed), last = first;
                    while (first > 0 && areNeighbours(sorted[first - 1], sorted[first], across, maxHorizontal, maxVertical))
                        first--;
                    while (last < sorted.Count - 1 && areNeighbours(sorted[last], sorted[last + 1], across, maxHorizontal, maxVertical))
                        last++;
                    var chain = sorted.GetRange(first, last - first + 1);
                    foreach (var group in split(chain, across, maxWidth, rule?.SplitType ?? ParallelRunGrouping_SplitType.None))
                    {
                        if (group.Count > 1 && group.Count >= (rule?.MinNumberOfRuns ?? 0))
                            result.Add(new StraightRackSet(group));
                        else
                            result.AddRange(group);
                    }
                    remaining.RemoveAll(chain.Contains);
                }
                return result;
            }

            private static XYZ start(StraightSet run) => run.PlacementLine.GetEndPoint(0);

            private static bool areNeighbours(StraightSet a, StraightSet b, XYZ across, double maxHorizontal, double maxVertical)
                => Math.Abs((start(b) - start(a)).DotProduct(across)) <= maxHorizontal && Math.Abs(start(b).Z - start(a).Z) <= maxVertical;

            private static bool overlap(StraightSet a, StraightSet b)
            {
                double aStart = start(a).DotProduct(a.Direction), aEnd = a.PlacementLine.GetEndPoint(1).DotProduct(a.Direction);
                double bStart = start(b).DotProduct(a.Direction), bEnd = b.PlacementLine.GetEndPoint(1).DotProduct(a.Direction);
                return Math.Max(aStart, aEnd) >= Math.Min(bStart, bEnd) && Math.Max(bStart, bEnd) >= Math.Min(aStart, aEnd);
            }

            private static double width(List<StraightSet> group, XYZ across)
            {
                var offsets = group.Select(r => start(r).DotProduct(across)).ToList();
                return offsets.Max() - offsets.Min();
            }

            private static IEnumerable<List<StraightSet>> split(List<StraightSet> chain, XYZ across, double maxWidth, ParallelRunGrouping_SplitType splitType)
            {
                switch (splitType)
                {
                    case ParallelRunGrouping_SplitType.MaxGroupSize:
                        // Fill each rack as wide as allowed.
                        var group = new List<StraightSet>();
                        foreach (var run in chain)
                        {
                            if (group.Count > 0 && width(group.Concat(new[] { run }).ToList(), across) > maxWidth)
                            {
                                yield return group;
                                group = new List<StraightSet>();
                            }
                            group.Add(run);
                        }
                        yield return group;
                        break;
                    case ParallelRunGrouping_SplitType.EvenGroupSize:
                        // The fewest racks of near equal size that all fit the width.
                        for (int count = 1; count <= chain.Count; count++)
                        {
                            var groups = Enumerable.Range(0, count)
                                .Select(g => chain.Skip(chain.Count * g / count).Take(chain.Count * (g + 1) / count - chain.Count * g / count).ToList()).ToList();
                            if (count == chain.Count || groups.All(g => width(g, across) <= maxWidth))
                            {
                                foreach (var g in groups)
                                    yield return g;
                                yield break;
                            }
                        }
                        break;
                    default:
                        yield return chain;
                        break;
                }
            }
    }
}
