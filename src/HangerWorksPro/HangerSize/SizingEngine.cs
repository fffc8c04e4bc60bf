using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using BradeLia.Common.Enumerations;
using BradeLia.Maths.Units;
using HangerWorksPro.HangerSizing;

namespace HangerWorksPro.HangerSize
{
   /// <summary>
   /// What a hanger supports where it stands: the straights its cross line meets, how wide they
   /// reach across the run, and the centre between the outermost ones.
   /// </summary>
   internal class HangerSizingResult<T>
   {
      public T HangerSizable { get; set; }
      public List<IElementSizable> SupportedStraights { get; set; } = new List<IElementSizable>();
      public Length ElementSpanLength { get; set; }
      public Vector3 NewOrigin { get; set; }
   }

   internal static class SizingEngine
   {
      /// <summary>
      /// A straight is supported when the horizontal line across the run through the hanger
      /// meets it. Its width counts across the run (a round one by its diameter), with the
      /// insulation on both sides when sizing to insulation.
      /// </summary>
      internal static HangerSizingResult<T> GetHangerSizes<T>(T hangerSizable, Vector3 runDirection, List<IElementSizable> elementSizes, bool sizeToInsulation)
         where T : IHangerSizable
      {
         var origin = hangerSizable.StartingPosition;
         var across = Vector3.Cross(runDirection, Vector3.UnitZ);
         across = across.LengthSquared() < 1e-12f ? Vector3.UnitX : Vector3.Normalize(across);
         var extents = new List<(IElementSizable Element, float Offset, float HalfWidth)>();
         foreach (var element in elementSizes)
         {
            var connectors = element.Element_MEP.Connectors;
            if (connectors.Count < 2)
               continue;
            var start = connectors[0].Origin;
            var run = connectors[1].Origin - start;
            // Where the cross line meets the element's run, in plan.
            float denominator = run.X * across.Y - run.Y * across.X;
            if (Math.Abs(denominator) < 1e-9f)
               continue;
            float t = ((origin.X - start.X) * across.Y - (origin.Y - start.Y) * across.X) / denominator;
            if (t < -1e-4f || t > 1 + 1e-4f)
               continue;
            var point = start + t * run;
            float halfWidth = (float)((element.ConnectorShape == ConnectorShape.Round ? element.Diameter : element.Width)?[LengthUnits.DecimalFeet] ?? 0) / 2;
            if (sizeToInsulation)
               halfWidth += (float)(element.Element_MEP.Insulation?.InsulationThickness?[LengthUnits.DecimalFeet] ?? 0);
            extents.Add((element, Vector3.Dot(point - origin, across), halfWidth));
         }
         var result = new HangerSizingResult<T>
         {
            HangerSizable = hangerSizable,
            SupportedStraights = extents.OrderBy(x => x.Offset).Select(x => x.Element).ToList(),
            ElementSpanLength = new Length(0, LengthUnits.DecimalFeet),
            NewOrigin = origin
         };
         if (extents.Count > 0)
         {
            float low = extents.Min(x => x.Offset - x.HalfWidth);
            float high = extents.Max(x => x.Offset + x.HalfWidth);
            result.ElementSpanLength = new Length(high - low, LengthUnits.DecimalFeet);
            result.NewOrigin = origin + across * ((low + high) / 2);
         }
         return result;
      }
   }
}
