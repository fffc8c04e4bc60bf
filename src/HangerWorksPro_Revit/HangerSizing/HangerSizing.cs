using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using Autodesk.Revit.DB;
using BradeLia.Common.Enumerations;
using BradeLia.Elements;
using BradeLia.Maths.Units;
using HangerWorksPro.HangerSizing;
using HangerWorksPro.Settings;
using HangerWorksPro_Revit.AnchorPlacement;
using HangerWorksPro_Revit.HangerPlacement;
using HangerWorksPro_Revit.HangerRodSizing;

namespace HangerWorksPro_Revit.HangerSizing
{
   /// <summary>
   /// The size of a straight as its connectors give it.
   /// </summary>
   internal class ElementSizable_Revit : IElementSizable
   {
      internal ElementSizable_Revit(Element_MEP_Revit element)
      {
         Element_MEP = element;
         var connector = element?.Connectors.FirstOrDefault();
         ConnectorShape = connector?.ConnectorShape ?? ConnectorShape.Invalid;
         Height = connector?.Height;
         Width = connector?.Width;
         Diameter = connector?.EffectiveDiameter;
      }

      public IElement_MEP Element_MEP { get; }
      public ConnectorShape ConnectorShape { get; }
      public Length Height { get; }
      public Length Width { get; }
      public Length Diameter { get; }
   }

   /// <summary>
   /// A placed hanger family instance: one rod for a single hanger, two (at the attachment ends)
   /// for one that spans several runs, which has an attachment length to size.
   /// </summary>
   internal class HangerSizable_Revit : IHangerSizable
   {
      internal const string AttachmentLengthParameterName = "Attachment Length";

      internal HangerSizable_Revit(IPlacedHanger placedHanger, AnchorSymbolDataPool anchorSymbols)
      {
         Hanger = placedHanger.Hanger;
         AnchorSymbols = anchorSymbols;
         var position = placedHanger.HangerPosition;
         StartingPosition = new Vector3((float)position.X, (float)position.Y, (float)position.Z);
         CanSupportMultiRun = Hanger.LookupParameter(AttachmentLengthParameterName) != null;
         RodSizables = CanSupportMultiRun
            ? new List<RodSizable_Base> { new RodSizable_Base(this, -1), new RodSizable_Base(this, 1) }
            : new List<RodSizable_Base> { new RodSizable_Base(this, 0) };
      }

      public Element Hanger { get; }
      public AnchorSymbolDataPool AnchorSymbols { get; }
      public Vector3 StartingPosition { get; private set; }
      public bool CanSupportMultiRun { get; }
      public List<RodSizable_Base> RodSizables { get; }

      /// <summary>
      /// The attachment length in feet once sized.
      /// </summary>
      public double AttachmentLength { get; private set; }

      /// <summary>
      /// The attachment reaches across the supported straights, past the rods by the rod offset
      /// and past those by the extension on each side, rounded up when the global settings ask.
      /// </summary>
      public void SetAttachmentSize(Length elementSpanLength, RackHangerCuts_Settings cutSettings, HangerSupport_Settings supportSettings, GlobalSettings globalSettings)
      {
         double length = elementSpanLength?[LengthUnits.DecimalFeet] ?? 0;
         if (cutSettings != null)
            length += 2 * ((cutSettings.RodOffsetFromElementLength?[LengthUnits.DecimalFeet] ?? 0) + (cutSettings.AttachmentExtensionLength?[LengthUnits.DecimalFeet] ?? 0));
         double rounding = globalSettings?.RoundAttachmentLength == true ? globalSettings.AttachmentRoundingLength?[LengthUnits.DecimalFeet] ?? 0 : 0;
         if (rounding > 0)
            length = System.Math.Ceiling(length / rounding - 1e-9) * rounding;
         AttachmentLength = length;
         Hanger.LookupParameter(AttachmentLengthParameterName)?.Set(length);
      }

      public void ReCenterHanger(Vector3 newOrigin)
      {
         var move = new XYZ(newOrigin.X - StartingPosition.X, newOrigin.Y - StartingPosition.Y, 0);
         if (move.GetLength() > 1e-9)
            Hanger.Location.Move(move);
         StartingPosition = new Vector3(newOrigin.X, newOrigin.Y, StartingPosition.Z);
      }
   }

   internal class HangerSizableFactory
   {
      private readonly AnchorSymbolDataPool anchorSymbols;

      internal HangerSizableFactory(AnchorSymbolDataPool anchorSymbols)
      {
         this.anchorSymbols = anchorSymbols;
      }

      internal HangerSizable_Revit GetHangerSizable(IPlacedHanger placedHanger) => new HangerSizable_Revit(placedHanger, anchorSymbols);
   }
}
