using System.Collections.Generic;
using HangerWorksPro.Settings;

namespace HangerWorksPro.FormData
{
   /// <summary>
   /// The hangers and supports a hanger selection offers. Family hangers take the BRADELIA
   /// supports, fabrication hangers the application's.
   /// </summary>
   public class HangerFormData : IHangerFormData
   {
      public List<Hanger_Settings> Hangers { get; set; } = new List<Hanger_Settings>();
      public List<HangerSupport_Settings> ApplicationHangerSupports { get; set; } = new List<HangerSupport_Settings>();
      public List<HangerSupport_Settings> BradeLiaHangerSupports { get; set; } = new List<HangerSupport_Settings>();

      /// <summary>
      /// The supports offered for the selected hanger; empty until a hanger is chosen.
      /// </summary>
      public List<HangerSupport_Settings> HangerSupports { get; private set; } = new List<HangerSupport_Settings>();

      /// <summary>
      /// Picks the support list for the selected hanger: null (no hanger) offers none.
      /// </summary>
      public void UpdateHangerSupports(bool? isFamilyHanger)
      {
         HangerSupports = isFamilyHanger == null ? new List<HangerSupport_Settings>()
            : isFamilyHanger.Value ? BradeLiaHangerSupports : ApplicationHangerSupports;
      }
   }
}
