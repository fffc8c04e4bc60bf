using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using BradeLia.Maths.Units;
using HangerWorksPro.HangerServices;
using HangerWorksPro.Settings;
using HangerWorksPro_Revit.HangerSizing;

namespace HangerWorksPro_Revit.HangerRodSizing
{
   /// <summary>
   /// A rod of a hanger, at the hanger's origin or at one end of its attachment, reaching up to
   /// the structure above.
   /// </summary>
   internal class RodSizable_Base
   {
      internal const string RodLengthParameterName = "Rod Length";

      private static readonly BuiltInCategory[] structureCategories =
      {
         BuiltInCategory.OST_Floors, BuiltInCategory.OST_Roofs, BuiltInCategory.OST_StructuralFraming, BuiltInCategory.OST_Ceilings
      };

      private readonly HangerSizable_Revit hanger;

      /// <summary>
      /// side: 0 for the hanger's origin, -1 or 1 for the ends of its attachment.
      /// </summary>
      internal RodSizable_Base(HangerSizable_Revit hanger, int side)
      {
         this.hanger = hanger;
         Side = side;
      }

      internal int Side { get; }
      internal HangerSupport_Settings RodKit { get; private set; }
      internal Element Structure { get; private set; }
      internal double RodLength { get; private set; }

      internal XYZ Origin
      {
         get
         {
            var origin = new XYZ(hanger.StartingPosition.X, hanger.StartingPosition.Y, hanger.StartingPosition.Z);
            if (Side == 0 || !(hanger.Hanger is FamilyInstance instance))
               return origin;
            return origin + instance.HandOrientation * (Side * hanger.AttachmentLength / 2);
         }
      }

      /// <summary>
      /// The floors, roofs, framing and ceilings a rod may hang from.
      /// </summary>
      internal static ICollection<ElementId> GetValidStructureIds(Document document)
      {
         return new FilteredElementCollector(document).WhereElementIsNotElementType()
            .Where(e => e.Category != null && structureCategories.Contains((BuiltInCategory)e.Category.Id.IntegerValue))
            .Select(e => e.Id).ToList();
      }

      internal void AssignRodKit(HangerSupport_Settings rodKit)
      {
         RodKit = rodKit;
      }

      /// <summary>
      /// The nearest structure straight above the rod and the distance to it; (null, 0) when
      /// there is none or no 3D view to look in.
      /// </summary>
      internal (Element structure, double rodLength) GetNearestStructureInDirection(ICollection<ElementId> validStructureIds, Document document)
      {
         var view = document.ActiveView as View3D ?? new FilteredElementCollector(document).OfClass(typeof(View3D)).Cast<View3D>().FirstOrDefault(v => !v.IsTemplate);
         if (view == null || validStructureIds.Count == 0)
            return (null, 0);
         var nearest = new ReferenceIntersector(validStructureIds, FindReferenceTarget.Element, view).FindNearest(Origin, XYZ.BasisZ);
         return nearest == null ? (null, 0) : (document.GetElement(nearest.GetReference().ElementId), nearest.Proximity);
      }

      /// <summary>
      /// The rod reaches the structure, rounded up to the rounding length when the document's
      /// global settings ask.
      /// </summary>
      internal void SetRodLengthAndData(Element structure, double rodLength)
      {
         var global = HWPSettingsPool.Instances.TryGetValue(hanger.Hanger.Document, out var pool) ? pool.HWPSettings.GlobalSettings : null;
         double rounding = global?.RoundRodLength == true ? global.RodRoundingLength?[LengthUnits.DecimalFeet] ?? 0 : 0;
         if (rounding > 0)
            rodLength = System.Math.Ceiling(rodLength / rounding - 1e-9) * rounding;
         Structure = structure;
         RodLength = rodLength;
         hanger.Hanger.LookupParameter(RodLengthParameterName)?.Set(rodLength);
      }
   }
}
