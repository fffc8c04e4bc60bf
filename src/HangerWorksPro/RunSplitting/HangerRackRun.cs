/*
 * Builds one combined run from several parallel hanger runs and provides helpers to find fittings
 * of chosen offset form types at a run's ends. The constructor merges the runs' elements and
 * straights. It then places a centre line midway across the outermost runs and projects the
 * extreme start and end points onto it. StartCoord, EndCoord and Direction all come from that
 * line. Equality depends only on the Guid generated for each instance.
 */
using BradeLia.Elements;
using BradeLia.Maths.Geometry;
using BradeLia.Maths.Vectors;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;

namespace HangerWorksPro.RunSplitting
{
   internal static class IHangerRun_Extensions
   {
      internal static List<Spacing.IHangerSpaceable> GetFittings(this IHangerRun run, IEnumerable<Spacing.OffsetFormType> offsetFormTypes)
      {
         return run.RunElements.Where(x => offsetFormTypes.Contains(x.OffsetFormType)).ToList();
      }
      internal static List<Spacing.IHangerSpaceable> GetStartFittings(this IHangerRun run, IEnumerable<Spacing.OffsetFormType> offsetFormTypes)
      {
         // A fitting counts when any one of its connectors has an origin that
         // IsAlmostEqualTo_Point reports as matching StartCoord, so a fitting touching both ends
         // is returned here and by GetEndFittings.
         return run.GetFittings(offsetFormTypes).Where(x => x.Element_MEP.Connectors.Any(conn => conn.Origin.IsAlmostEqualTo_Point(run.StartCoord))).ToList();
      }
      internal static List<Spacing.IHangerSpaceable> GetEndFittings(this IHangerRun run, IEnumerable<Spacing.OffsetFormType> offsetFormTypes)
      {
         return run.GetFittings(offsetFormTypes).Where(x => x.Element_MEP.Connectors.Any(conn => conn.Origin.IsAlmostEqualTo_Point(run.EndCoord))).ToList();
      }
   }

   internal class HangerRackRun : IHangerRun, IStraightSet
   {
      public System.Guid Id { get; } = Guid.NewGuid();

      public Vector3 Direction { get; }
      public List<IElement_MEP> Straights { get; }
      public List<Spacing.IHangerSpaceable> RunElements { get; private set; }
      public System.Numerics.Vector3 StartCoord { get; private set; }
      public System.Numerics.Vector3 EndCoord { get; private set; }

      public GroupingLine GroupingLine { get; private set; }

      internal List<HangerRun> ParallelRuns { get; private set; }

      /// <summary>
      /// Wraps a single run so it can be treated like a multi-run rack, keeping that run's
      /// direction.
      /// </summary>
      public HangerRackRun(HangerRun hangerRun) : this(new List<HangerRun>() { hangerRun }, hangerRun.Direction) { }
      /// <summary>
      /// The direction is taken from the first non-null run in the list.
      /// </summary>
      public HangerRackRun(List<HangerRun> hangerRuns) : this(hangerRuns, hangerRuns.FirstOrDefault(x => x != null).Direction) { }
      public HangerRackRun(List<HangerRun> hangerRuns, Vector3 direction)
      {
         // Direction must be assigned before getMidwayLine runs, because that method reads
         // this.Direction to build its perpendicular and its line.
         this.ParallelRuns = hangerRuns;

         this.Direction = direction;

         // Distinct drops elements shared by more than one run, using the elements' own equality.
         this.RunElements = hangerRuns.SelectMany(x => x.RunElements).Distinct().ToList();
         this.Straights = hangerRuns.SelectMany(x => x.Straights).Distinct().ToList();

         var sortDirection = VectorFunctions.GetNearestParallelDirection(Vector3.One, this.Direction);

         var startCoords = hangerRuns.Select(x => x.StartCoord).SortInDirection(sortDirection).ToList();
         var endCoords = hangerRuns.Select(x => x.EndCoord).SortInDirection(sortDirection).ToList();

         // The start is the first start point and the end is the last end point along
         // sortDirection, which spans the whole group. On an empty list both fall back to
         // Vector3.Zero.
         Vector3 lowest = startCoords.FirstOrDefault();
         Vector3 highest = endCoords.LastOrDefault();
         var midLine = getMidwayLine(hangerRuns);
         // Projecting both points onto the centre line puts the combined run midway between the
         // outer runs rather than on any single run.
         GroupingLine = new GroupingLine(lowest.ProjectOnto(midLine), highest.ProjectOnto(midLine), true);
         this.StartCoord = GroupingLine.Origin;
         this.EndCoord = GroupingLine.End;
         // Direction is replaced by the direction from the projected start to the projected end,
         // so it can differ from the value passed in.
         this.Direction = this.StartCoord.DirectionTo(this.EndCoord);
      }

      /// <summary>
      /// dropline is Direction crossed with UnitZ, a horizontal vector across the runs. Start
      /// points are sorted along it, and the line passes through the midpoint of the first and last
      /// ones. Example: direction (1,0,0) gives dropline (0,-1,0), and starts at (0,0,0) and
      /// (0,4,0) give a line through (0,2,0) along X.
      /// </summary>
      private InfiniteLine getMidwayLine(List<HangerRun> hangerRuns)
      {
         Vector3 dropline = VectorFunctions.CrossProduct(this.Direction, Vector3.UnitZ);
         var sorted = hangerRuns.Select(x => x.StartCoord).SortInDirection(dropline).ToList();
         Vector3 lowest = sorted.FirstOrDefault();
         Vector3 highest = sorted.LastOrDefault();

         return new InfiniteLine(lowest + (highest - lowest) / 2, this.Direction);
      }

      /// <summary>
      /// Two racks built from identical runs are still unequal, because each instance gets its own
      /// Guid.
      /// </summary>
      public override bool Equals(object obj)
      {
         var cast = obj as HangerRackRun;
         if (cast != null)
            return this.Id.Equals(cast.Id);

         return false;
      }

      public override int GetHashCode()
      {
         return 2108858624 + this.Id.GetHashCode();
      }
   }
}
