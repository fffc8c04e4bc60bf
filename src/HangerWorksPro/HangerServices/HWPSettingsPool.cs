using System.Collections.Generic;
using Autodesk.Revit.DB;
using HangerWorksPro.Settings;

namespace HangerWorksPro.HangerServices
{
   /// <summary>
   /// The HangerWorks Pro settings of each open document.
   /// </summary>
   internal class HWPSettingsPool
   {
      internal static Dictionary<Document, HWPSettingsPool> Instances { get; } = new Dictionary<Document, HWPSettingsPool>();

      internal HWPSettingsPool(HWPSettings settings)
      {
         HWPSettings = settings;
      }

      internal HWPSettings HWPSettings { get; }
   }
}
