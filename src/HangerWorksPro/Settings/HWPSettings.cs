/*
 * Defines the root persisted settings: global options, per-content MEP settings, service
 * definition ids and service mappings. Each MEPContent_Settings entry ties a key, name and
 * material to an OffsetFormType, which FittingDataBuilder uses to pick a fitting's offset.
 */
using System.Collections.Generic;

namespace HangerWorksPro.Settings
{
   using BradeLia.XMLSettings;
   using Spacing;

   public class ServiceDefinition_Settings
   {
      public string Name { get; set; }
      public string FillWeight { get; set; }
      /// <summary>
      /// A new Guid is generated for every constructed instance, including any instance built only
      /// to be filled in afterwards.
      /// </summary>
      public System.Guid ID { get; set; } = System.Guid.NewGuid();
   }
   public class HWPSettings : ISettingsXML
   {
      public BradeLia.XMLSettings.BRADELIA_Version SettingsVersion { get; set; }
      public GlobalSettings GlobalSettings { get; set; } = GlobalSettings.Default;
      public List<MEPContent_Settings> MEPContentSettings { get; set; } = new List<MEPContent_Settings>();
      public List<System.Guid> ServiceDefinitionIds { get; set; } = new List<System.Guid>();
      public List<ServiceMapping_Settings> ServiceMappingSettings { get; set; } = new List<ServiceMapping_Settings>();
   }
   public class MEPContent_Settings : System.ICloneable
   {
      public string Key { get; set; }
      public string Name { get; set; }
      public string Material { get; set; }
      public OffsetFormType OffsetFormType { get; set; }

      /// <summary>
      /// The explicit ICloneable implementation forwards to the typed Clone, so both return the
      /// same kind of field-by-field copy.
      /// </summary>
      object System.ICloneable.Clone()
      {
         return this.Clone();
      }

      public MEPContent_Settings Clone()
      {
         return new MEPContent_Settings()
         {
            Key = this.Key,
            Name = this.Name,
            Material = this.Material,
            OffsetFormType = this.OffsetFormType
         };
      }
   }
}
