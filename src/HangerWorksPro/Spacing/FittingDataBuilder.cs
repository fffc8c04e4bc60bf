/*
 * Turns fittings into FittingData for hanger spacing. For each fitting it looks up the custom
 * offset for its OffsetFormType, and drops any fitting whose type is disabled or not one of the
 * four handled cases. It also projects the element's origin onto the placement line. Offsets are
 * read in decimal feet, so MinimumAllowableOffset always carries that unit.
 */
using BradeLia.Maths.Geometry;
using BradeLia.Maths.Units;
using BradeLia.Maths.Vectors;
using System.Collections.Generic;
using System.Linq;

namespace HangerWorksPro.Spacing
{
   internal class FittingDataBuilder
   {
      private Settings.Offset_Custom_Settings customOffsetSettings { get; set; }

      public FittingDataBuilder(Settings.Offset_Custom_Settings customOffsetSettings)
      {
         this.customOffsetSettings = customOffsetSettings;
      }

      /// <summary>
      /// The result is a lazy LINQ query, so settings are read and projections computed each time
      /// it is enumerated, not at this call.
      /// </summary>
      internal IEnumerable<FittingData> GetFittingsData(IEnumerable<IHangerSpaceable> fittings, InfiniteLine placementLine)
      {
         return fittings.Select(x => getFittingData(x, placementLine)).Where(x => x != null);
      }

      /// <summary>
      /// Fittings with no offset are returned as null, which GetFittingsData then filters out.
      /// </summary>
      private FittingData getFittingData(IHangerSpaceable fitting, InfiniteLine placementLine)
      {
         double? offset = getOffsetValue(fitting);
         if (!offset.HasValue || offset.HasValue == false)
            return null;

         return new FittingData(fitting.Element_MEP.Id, fitting.Element_MEP.VectorBasis.Origin.ProjectOnto(placementLine), offset.Value);
      }

      /// <summary>
      /// Returns null when the type's Enabled flag is off, or when the type matches none of the
      /// four cases. Example: ElbowCap with Enabled_ElbowCap false gives null, and the fitting is
      /// skipped.
      /// </summary>
      private double? getOffsetValue(IHangerSpaceable hangersSpaceable)
      {
         double? offsetLength = null;
         switch (hangersSpaceable.OffsetFormType)
         {
            case OffsetFormType.CrossJunctionTap:
               if (customOffsetSettings.Enabled_CrossJunctionTap)
                  offsetLength = customOffsetSettings.OffsetLength_CrossJunctionTap[LengthUnits.DecimalFeet];
               break;
            case OffsetFormType.ElbowCap:
               if (customOffsetSettings.Enabled_ElbowCap)
                  offsetLength = customOffsetSettings.OffsetLength_ElbowCap[LengthUnits.DecimalFeet];
               break;
            case OffsetFormType.TransitionUnion:
               if (customOffsetSettings.Enabled_TransitionUnion)
                  offsetLength = customOffsetSettings.OffsetLength_TransitionUnion[LengthUnits.DecimalFeet];
               break;
            case OffsetFormType.Other:
               if (customOffsetSettings.Enabled_Other)
                  offsetLength = customOffsetSettings.OffsetLength_Other[LengthUnits.DecimalFeet];
               break;
         }

         return offsetLength;
      }
   }

   /// <summary>
   /// Immutable result pairing a fitting's element id with its location on the placement line and
   /// its minimum offset in decimal feet.
   /// </summary>
   internal class FittingData
   {
      internal string FittingId { get; }
      internal System.Numerics.Vector3 FittingLocation { get; }
      internal double MinimumAllowableOffset { get; }

      public FittingData(string fittingId, System.Numerics.Vector3 fittingLocation, double minimumAllowableOffset)
      {
         this.FittingId = fittingId;
         this.FittingLocation = fittingLocation;
         this.MinimumAllowableOffset = minimumAllowableOffset;
      }
   }
}
