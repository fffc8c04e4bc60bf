using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using HangerWorksPro.HangerSize;
using HangerWorksPro.RunSplitting;
using HangerWorksPro_Revit.HangerSizing;

namespace HangerWorksPro_Revit.HangerPlacement
{
   /// <summary>
   /// The outcome of a placement: failed with a message, or succeeded with the hangers sized.
   /// </summary>
   internal class HangerPlacementResult
   {
      private HangerPlacementResult(bool isSuccess, string message, List<HangerSizingResult<HangerSizable_Revit>> hangers)
      {
         IsSuccess = isSuccess;
         Message = message;
         Hangers = hangers ?? new List<HangerSizingResult<HangerSizable_Revit>>();
      }

      internal bool IsSuccess { get; }
      internal string Message { get; }
      internal List<HangerSizingResult<HangerSizable_Revit>> Hangers { get; }

      internal static HangerPlacementResult Failed(string message) => new HangerPlacementResult(false, message, null);

      internal static HangerPlacementResult Succeded(List<HangerSizingResult<HangerSizable_Revit>> hangers = null) => new HangerPlacementResult(true, string.Empty, hangers);
   }

   internal class PlacedHanger : IPlacedHanger
   {
      internal PlacedHanger(Element hanger, XYZ hangerPosition)
      {
         Hanger = hanger;
         HangerPosition = hangerPosition;
      }

      public Element Hanger { get; }
      public XYZ HangerPosition { get; }
   }

   /// <summary>
   /// Places one hanger at each insertion point of a run, facing along the run.
   /// </summary>
   internal abstract class HangerPlacer_Base
   {
      protected HangerPlacer_Base(Document document)
      {
         Document = document;
      }

      protected Document Document { get; }

      internal List<IPlacedHanger> PlaceHangers((IHangerRun Run, List<XYZ> InsertionPoints) runAndPoints)
      {
         var direction = new XYZ(runAndPoints.Run.Direction.X, runAndPoints.Run.Direction.Y, 0);
         return runAndPoints.InsertionPoints.Select(point => placeHanger(point, direction.GetLength() < 1e-9 ? XYZ.BasisX : direction.Normalize()))
            .Where(x => x != null).ToList();
      }

      protected abstract IPlacedHanger placeHanger(XYZ point, XYZ runDirection);
   }

   /// <summary>
   /// Places a hanger family type on the highest level at or below the point.
   /// </summary>
   internal class FamilyHangerPlacer : HangerPlacer_Base
   {
      private readonly FamilySymbol symbol;

      internal FamilyHangerPlacer(Document document, FamilySymbol symbol) : base(document)
      {
         this.symbol = symbol;
      }

      protected override IPlacedHanger placeHanger(XYZ point, XYZ runDirection)
      {
         if (!symbol.IsActive)
            symbol.Activate();
         var level = new FilteredElementCollector(Document).OfClass(typeof(Level)).Cast<Level>()
            .Where(l => l.ProjectElevation <= point.Z + 1e-9).OrderByDescending(l => l.ProjectElevation).FirstOrDefault();
         var instance = Document.Create.NewFamilyInstance(point, symbol, level, StructuralType.NonStructural);
         // The family faces +Y when placed; turn it to face along the run.
         double angle = Math.Atan2(runDirection.Y, runDirection.X) - Math.PI / 2;
         if (Math.Abs(angle) > 1e-9)
            instance.Location.Rotate(Line.CreateBound(point, point + XYZ.BasisZ), angle);
         return new PlacedHanger(instance, point);
      }
   }

   internal class HangerPlacerFactory
   {
      private readonly Document document;

      internal HangerPlacerFactory(Document document)
      {
         this.document = document;
      }

      /// <summary>
      /// A placer for a hanger family type; null for any other hanger.
      /// </summary>
      internal HangerPlacer_Base GetHangerPlacementFactory(object hanger)
      {
         return hanger is FamilySymbol symbol ? new FamilyHangerPlacer(document, symbol) : null;
      }
   }
}
