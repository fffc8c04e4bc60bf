using System.Collections.ObjectModel;

namespace HangerWorksPro.AnchorPlacement
{
   /// <summary>
   /// The anchor rules edited in the anchor setup dialog.
   /// </summary>
   public class AnchorPlacementViewModel
   {
      public ObservableCollection<AnchorRule> Rules { get; } = new ObservableCollection<AnchorRule>();
   }

   /// <summary>
   /// Which anchor to use for a structure and connection, and how far the rod reaches into it.
   /// </summary>
   public class AnchorRule : IAnchorRuleData
   {
      public AnchorShape AnchorShape { get; set; } = AnchorShape.None;
      public string AnchorType { get; set; } = AnchorPlacement.AnchorType.None.ToString();
      public string AnchorDescription { get; set; } = string.Empty;
      public string AnchorStructureType { get; set; } = AnchorPlacement.AnchorStructureType.None.ToString();
      public string AnchorConnectionType { get; set; } = AnchorPlacement.AnchorConnectionType.None.ToString();
      public double AnchorRodExtension { get; set; }
   }
}
