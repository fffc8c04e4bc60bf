using BradeLia.Common.Enumerations;
using BradeLia.Maths.Units;
using HangerWorksPro.Spacing;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;

namespace HangerWorksPro.RunSplitting
{
   /// <summary>
   /// Splits MEP elements into straight runs: straights that are collinear and joined, directly or
   /// through one fitting, form one run. With a grouping rule, parallel runs side by side are
   /// grouped into rack runs (a single run becomes a rack run of one).
   /// </summary>
   internal class HangerRunSplitter
   {
      /// <summary>
      /// Points closer than this (feet) coincide; directions closer than this are parallel.
      /// </summary>
      private const float Tolerance = 0.001f;

      private readonly IParallelRunGroupingRule groupingRule;

      public HangerRunSplitter(IParallelRunGroupingRule groupingRule)
      {
         this.groupingRule = groupingRule;
      }

      public List<IHangerRun> GetRuns(IEnumerable<IHangerSpaceable> hangerSpaceables)
      {
         var elements = hangerSpaceables.Where(x => x.OffsetFormType != OffsetFormType.None).ToList();
         var straights = elements.Where(x => x.OffsetFormType == OffsetFormType.Straight && x.Element_MEP.Connectors.Count >= 2).ToList();
         var fittings = elements.Except(straights).ToList();

         // Union-find over the straights.
         var parent = Enumerable.Range(0, straights.Count).ToArray();
         int find(int i) => parent[i] == i ? i : parent[i] = find(parent[i]);
         for (int i = 0; i < straights.Count; i++)
            for (int j = i + 1; j < straights.Count; j++)
               if (areInOneRun(straights[i], straights[j], fittings))
                  parent[find(i)] = find(j);

         var runs = straights.Select((s, i) => (s, root: find(i))).GroupBy(x => x.root)
            .Select(g =>
            {
               var runStraights = g.Select(x => x.s).ToList();
               var runFittings = fittings.Where(f => runStraights.Any(s => areJoined(s, f))).ToList();
               return new HangerRun(runStraights, runFittings, canonical(directionOf(runStraights[0])));
            }).ToList();

         if (groupingRule == null)
            return runs.Cast<IHangerRun>().ToList();
         return groupParallelRuns(runs).Cast<IHangerRun>().ToList();
      }

      #region Runs

      private static Vector3 directionOf(IHangerSpaceable straight)
      {
         var connectors = straight.Element_MEP.Connectors;
         return Vector3.Normalize(connectors[1].Origin - connectors[0].Origin);
      }

      /// <summary>
      /// The same line whichever way it was drawn: the largest component is made positive.
      /// </summary>
      private static Vector3 canonical(Vector3 direction)
      {
         float largest = new[] { direction.X, direction.Y, direction.Z }.OrderByDescending(Math.Abs).First();
         return largest < 0 ? -direction : direction;
      }

      private static bool areParallel(Vector3 a, Vector3 b)
      {
         return 1 - Math.Abs(Vector3.Dot(a, b)) < Tolerance;
      }

      private static float distanceToLine(Vector3 point, Vector3 origin, Vector3 direction)
      {
         var offset = point - origin;
         return (offset - Vector3.Dot(offset, direction) * direction).Length();
      }

      /// <summary>
      /// Joined when a connector of one is connected to the other, or two connectors coincide.
      /// </summary>
      private static bool areJoined(IHangerSpaceable a, IHangerSpaceable b)
      {
         return a.Element_MEP.Connectors.Any(x => x.IsConnected && x.ConnectedId == b.Element_MEP.Id)
            || b.Element_MEP.Connectors.Any(x => x.IsConnected && x.ConnectedId == a.Element_MEP.Id)
            || a.Element_MEP.Connectors.Any(x => b.Element_MEP.Connectors.Any(y => Vector3.Distance(x.Origin, y.Origin) < Tolerance));
      }

      private static bool areInOneRun(IHangerSpaceable a, IHangerSpaceable b, List<IHangerSpaceable> fittings)
      {
         var direction = directionOf(a);
         if (!areParallel(direction, directionOf(b)) || distanceToLine(b.Element_MEP.Connectors[0].Origin, a.Element_MEP.Connectors[0].Origin, direction) > Tolerance * 10)
            return false;
         return areJoined(a, b) || fittings.Any(f => areJoined(a, f) && areJoined(f, b));
      }

      #endregion

      #region Rack grouping

      /// <summary>
      /// Runs are neighbours when parallel within the slope tolerance, overlapping along the run,
      /// and apart by no more than the horizontal and vertical offsets. Neighbours chain into a
      /// group across the rack, split by the overall width as the split type says; groups smaller
      /// than the minimum number of runs fall apart into single runs.
      /// </summary>
      private List<HangerRackRun> groupParallelRuns(List<HangerRun> runs)
      {
         double slopeTolerance = groupingRule.SlopeTolerance?[AngleUnits.Radians] ?? 0;
         double maxHorizontal = groupingRule.MaxHorizontalOffset?[LengthUnits.DecimalFeet] ?? 0;
         double maxVertical = groupingRule.MaxVerticalOffset?[LengthUnits.DecimalFeet] ?? 0;
         double maxWidth = groupingRule.MaxOverallWidth?[LengthUnits.DecimalFeet] ?? double.MaxValue;

         var result = new List<HangerRackRun>();
         var remaining = new List<HangerRun>(runs);
         while (remaining.Count > 0)
         {
            var seed = remaining[0];
            var across = Vector3.Normalize(Vector3.Cross(seed.Direction, Vector3.UnitZ) == Vector3.Zero ? Vector3.UnitX : Vector3.Cross(seed.Direction, Vector3.UnitZ));
            var family = remaining.Where(r => Math.Acos(Math.Min(1, Math.Abs(Vector3.Dot(r.Direction, seed.Direction)))) <= slopeTolerance + 1e-9
                                          && overlap(seed, r)).ToList();
            // Chain the parallel runs across the rack outward from the seed, each next to the
            // previous one within the offsets.
            var sorted = family.OrderBy(r => Vector3.Dot(r.StartCoord, across)).ToList();
            int seedIndex = sorted.IndexOf(seed);
            int first = seedIndex, last = seedIndex;
            while (first > 0 && areNeighbours(sorted[first - 1], sorted[first], across, maxHorizontal, maxVertical))
               first--;
            while (last < sorted.Count - 1 && areNeighbours(sorted[last], sorted[last + 1], across, maxHorizontal, maxVertical))
               last++;
            var chain = sorted.GetRange(first, last - first + 1);
            foreach (var group in split(chain, across, maxWidth))
            {
               if (group.Count >= groupingRule.MinNumberOfRun)
                  result.Add(new HangerRackRun(group));
               else
                  result.AddRange(group.Select(r => new HangerRackRun(r)));
            }
            remaining.RemoveAll(chain.Contains);
         }
         return result;
      }

      private static bool areNeighbours(HangerRun a, HangerRun b, Vector3 across, double maxHorizontal, double maxVertical)
      {
         return Math.Abs(Vector3.Dot(b.StartCoord - a.StartCoord, across)) <= maxHorizontal
            && Math.Abs(b.StartCoord.Z - a.StartCoord.Z) <= maxVertical;
      }

      private static bool overlap(HangerRun a, HangerRun b)
      {
         float aStart = Vector3.Dot(a.StartCoord, a.Direction), aEnd = Vector3.Dot(a.EndCoord, a.Direction);
         float bStart = Vector3.Dot(b.StartCoord, a.Direction), bEnd = Vector3.Dot(b.EndCoord, a.Direction);
         return Math.Max(aStart, aEnd) >= Math.Min(bStart, bEnd) && Math.Max(bStart, bEnd) >= Math.Min(aStart, aEnd);
      }

      private static double width(List<HangerRun> group, Vector3 across)
      {
         var offsets = group.Select(r => Vector3.Dot(r.StartCoord, across)).ToList();
         return offsets.Max() - offsets.Min();
      }

      private IEnumerable<List<HangerRun>> split(List<HangerRun> chain, Vector3 across, double maxWidth)
      {
         switch (groupingRule.ParallelRunsSplitType)
         {
            case ParallelRunGrouping_SplitType.MaxGroupSize:
               // Fill each group as wide as allowed.
               var group = new List<HangerRun>();
               foreach (var run in chain)
               {
                  if (group.Count > 0 && width(group.Concat(new[] { run }).ToList(), across) > maxWidth)
                  {
                     yield return group;
                     group = new List<HangerRun>();
                  }
                  group.Add(run);
               }
               yield return group;
               break;
            case ParallelRunGrouping_SplitType.EvenGroupSize:
               // The fewest groups of near equal size that all fit the width.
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

      #endregion
   }
}
