using BradeLia.Elements;
using HangerWorksPro.Spacing;
using BradeLia.Common.Enumerations;

namespace HangerWorksPro_Revit.Spacing
{
   /// <summary>
   /// An MEP element to space hangers along, with the offset form its kind of part takes.
   /// </summary>
   internal class HangerSpaceable_Revit : IHangerSpaceable
   {
      internal HangerSpaceable_Revit(Element_MEP_Revit element)
      {
         Element_MEP = element;
         OffsetFormType = GetOffsetFormType(element.FormType);
      }

      public IElement_MEP Element_MEP { get; }
      public OffsetFormType OffsetFormType { get; }

      /// <summary>
      /// Straights are spaced along, elbows and caps, tees, crosses and taps, and couplings,
      /// reducers and unions each get their offset; hangers and supports are ignored.
      /// </summary>
      internal static OffsetFormType GetOffsetFormType(FormType formType)
      {
         string name = formType.ToString().Replace("UserSpecified_", "");
         switch (name)
         {
            case "Straight":
               return OffsetFormType.Straight;
            case "Elbow":
            case "Cap":
            case "BendKick90":
            case "BendStub90":
            case "BendOffset":
            case "ReturnBend":
               return OffsetFormType.ElbowCap;
            case "Tee":
            case "TeeOrWye":
            case "Wye":
            case "UprightWye":
            case "PulledTee":
            case "Cross":
            case "Tap":
            case "AngledTap":
            case "OLet":
               return OffsetFormType.CrossJunctionTap;
            case "Coupling":
            case "Union":
            case "Transition":
            case "ReducerConcentric":
            case "ReducerEccentric":
               return OffsetFormType.TransitionUnion;
            case "None":
            case "Ignore":
            case "Ignorable":
            case "Hanger":
            case "HangerBearer":
            case "HangerPart":
            case "SeismicSupport":
            case "Support":
               return OffsetFormType.None;
            default:
               return OffsetFormType.Other;
         }
      }
   }
}
