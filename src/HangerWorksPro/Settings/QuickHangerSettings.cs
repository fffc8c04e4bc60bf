/*
 * Persisted settings holding a version and the single hanger rule used for quick hangers.
 */
using BradeLia.XMLSettings;
using BradeLia.Maths.Units;

namespace HangerWorksPro.Settings
{

   public class QuickHangerSettings : ISettingsXML
   {
      public BradeLia.XMLSettings.BRADELIA_Version SettingsVersion { get; set; }

      public HangerRule_Settings QuickHangerRule { get; set; }
   }
}
