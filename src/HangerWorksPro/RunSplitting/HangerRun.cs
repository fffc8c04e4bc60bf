using BradeLia.Elements;
using BradeLia.Maths.Geometry;
using HangerWorksPro.Spacing;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;

namespace HangerWorksPro.RunSplitting
{
   /// <summary>
   /// One straight run to hang: collinear straights joined directly or through in-line fittings,
   /// with the fittings on and at the ends of the run, from StartCoord to EndCoord.
   /// </summary>
   internal class HangerRun : IHangerRun
   {
      public Guid Id { get; } = Guid.NewGuid();
      public Vector3 Direction { get; }
      public List<IElement_MEP> Straights { get; }
      public List<IHangerSpaceable> RunElements { get; }
      public Vector3 StartCoord { get; }
      public Vector3 EndCoord { get; }
      public GroupingLine GroupingLine { get; }

      /// <summary>
      /// The run reaches from the lowest to the highest connector of its straights along the
      /// direction; the direction points from start to end.
      /// </summary>
      public HangerRun(List<IHangerSpaceable> straights, List<IHangerSpaceable> fittings, Vector3 direction)
      {
         Straights = straights.Select(x => x.Element_MEP).ToList();
         var ends = Straights.SelectMany(x => x.Connectors).Select(x => x.Origin).OrderBy(x => Vector3.Dot(x, direction)).ToList();
         StartCoord = ends.First();
         EndCoord = ends.Last();
         Direction = Vector3.Normalize(EndCoord - StartCoord);
         // Straights first, then fittings, each in the order they sit along the run.
         RunElements = straights.OrderBy(x => along(x, direction))
            .Concat(fittings.OrderBy(x => along(x, direction))).ToList();
         GroupingLine = new GroupingLine(StartCoord, EndCoord, true);
      }

      private static float along(IHangerSpaceable spaceable, Vector3 direction)
      {
         return spaceable.Element_MEP.Connectors.Count == 0 ? 0 : spaceable.Element_MEP.Connectors.Min(x => Vector3.Dot(x.Origin, direction));
      }
   }
}
