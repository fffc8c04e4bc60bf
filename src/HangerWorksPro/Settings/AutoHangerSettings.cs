/*
 * Holds the persisted settings for automatic hanger placement: named rules, each with an optional
 * search filter and a full HangerRule_Settings. It also holds the offset options for fittings and
 * run ends, and global rounding and content flags. Most classes give a Clone that calls Clone on
 * each nested settings object or Length, so an edited copy does not change the original. Static
 * Default properties are getters that build a new instance on every access, so callers can change
 * a default without affecting anyone else.
 */
using BradeLia.Maths.Units;
using BradeLia.XMLSettings;
using SelectAllLike.Model;
using System.Collections.Generic;

namespace HangerWorksPro.Settings
{
   /// <summary>
   /// Pairs a display name and selection flag with a hanger rule and an optional search filter,
   /// which FilterBySearch switches on.
   /// </summary>
   public class AutoHangerRule_Settings
   {
      public string Name { get; set; }
      public bool FilterBySearch { get; set; } = false;
      public Search SelectAllLikeRule { get; set; } = new Search();
      public HangerRule_Settings HangerRule { get; set; } = new HangerRule_Settings();
      public bool IsSelected { get; set; } = false;

      /// <summary>
      /// IsSelected is not copied, so a clone always starts unselected.
      /// </summary>
      public AutoHangerRule_Settings Clone()
      {
         return new AutoHangerRule_Settings()
         {
            Name = this.Name,
            FilterBySearch = this.FilterBySearch,
            SelectAllLikeRule = this.SelectAllLikeRule.Clone(),
            HangerRule = this.HangerRule.Clone()
         };
      }
   }

   /// <summary>
   /// Top-level persisted rule list, with a separate selection used for quick hanger placement.
   /// </summary>
   public class AutoHangerSettings : ISettingsXML
   {
      public BradeLia.XMLSettings.BRADELIA_Version SettingsVersion { get; set; }

      public List<AutoHangerRule_Settings> Rules { get; set; } = new List<AutoHangerRule_Settings>();

      public HangerSelectionSettings QuickHangerSelectionRule { get; set; }
   }

   public class HangerSelectionSettings
   {
      public Hanger_Settings Hanger { get; set; }
      public HangerSupport_Settings Support { get; set; } = HangerSupport_Settings.Default;
      /// <summary>
      /// Hanger has no default, so a clone of a selection whose Hanger is null keeps it null; Support
      /// defaults to the shared static instance.
      /// </summary>
      public HangerSelectionSettings Clone()
      {
         return new HangerSelectionSettings()
         {
            Hanger = this.Hanger?.Clone(),
            Support = this.Support.Clone()
         };
      }
   }

   public class Offset_Custom_Settings
   {
      public static Offset_Custom_Settings Default { get { return new Offset_Custom_Settings(); } }
      /// <summary>
      /// All four form-type offsets take the single joint offset, while the four Enabled flags keep
      /// their default of true.
      /// </summary>
      public static Offset_Custom_Settings GetFromJointsSettings(Offset_Joints_Settings jointSettings)
      {
         return new Offset_Custom_Settings()
         {
            OffsetLength_CrossJunctionTap = jointSettings.Offset,
            OffsetLength_ElbowCap = jointSettings.Offset,
            OffsetLength_TransitionUnion = jointSettings.Offset,
            OffsetLength_Other = jointSettings.Offset
         };
      }

      /// <summary>
      /// Each form type has an Enabled flag and a length. Fitting offsets are looked up per type,
      /// and a disabled type yields no offset.
      /// </summary>
      public bool Enabled_CrossJunctionTap { get; set; } = true;
      public Length OffsetLength_CrossJunctionTap { get; set; } = new Length(2, LengthUnits.FractionalFootInches);

      public bool Enabled_ElbowCap { get; set; } = true;
      public Length OffsetLength_ElbowCap { get; set; } = new Length(2, LengthUnits.FractionalFootInches);

      public bool Enabled_TransitionUnion { get; set; } = true;
      public Length OffsetLength_TransitionUnion { get; set; } = new Length(2, LengthUnits.FractionalFootInches);

      public bool Enabled_Other { get; set; } = true;
      public Length OffsetLength_Other { get; set; } = new Length(2, LengthUnits.FractionalFootInches);

      /// <summary>
      /// The Enabled flags are copied by value, and each length is copied through Length.Clone.
      /// </summary>
      public Offset_Custom_Settings Clone()
      {
         return new Offset_Custom_Settings()
         {
            Enabled_CrossJunctionTap = this.Enabled_CrossJunctionTap,
            OffsetLength_CrossJunctionTap = this.OffsetLength_CrossJunctionTap.Clone(),
            Enabled_ElbowCap = this.Enabled_ElbowCap,
            OffsetLength_ElbowCap = this.OffsetLength_ElbowCap.Clone(),
            Enabled_TransitionUnion = this.Enabled_TransitionUnion,
            OffsetLength_TransitionUnion = this.OffsetLength_TransitionUnion.Clone(),
            Enabled_Other = this.Enabled_Other,
            OffsetLength_Other = this.OffsetLength_Other.Clone()
         };
      }
   }
   /// <summary>
   /// A single offset length shared by every kind of joint; GetFromJointsSettings spreads it across
   /// the custom settings.
   /// </summary>
   public class Offset_Joints_Settings
   {
      public static Offset_Joints_Settings Default { get { return new Offset_Joints_Settings(); } }
      public Length Offset { get; set; } = new Length(2, LengthUnits.FractionalFootInches);

      public Offset_Joints_Settings Clone()
      {
         return new Offset_Joints_Settings()
         {
            Offset = this.Offset.Clone()
         };
      }
   }
   /// <summary>
   /// Start and end offsets each have their own on/off flag and length, both on by default.
   /// </summary>
   public class Offset_StartEndOfRun_Settings
   {
      public static Offset_StartEndOfRun_Settings Default { get { return new Offset_StartEndOfRun_Settings(); } }
      public bool HasStartOffset { get; set; } = true;
      public Length StartOffset { get; set; } = new Length(2, LengthUnits.FractionalFootInches);

      public bool HasEndOffset { get; set; } = true;
      public Length EndOffset { get; set; } = new Length(2, LengthUnits.FractionalFootInches);

      public Offset_StartEndOfRun_Settings Clone()
      {
         return new Offset_StartEndOfRun_Settings()
         {
            HasStartOffset = this.HasStartOffset,
            StartOffset = this.StartOffset.Clone(),
            HasEndOffset = this.HasEndOffset,
            EndOffset = this.EndOffset.Clone()
         };
      }
   }

   /// <summary>
   /// All three offset variants are kept whatever OffsetSelectionType is, so switching the type
   /// does not discard the others' values.
   /// </summary>
   public class Offset_Settings
   {
      public static Offset_Settings Default { get { return new Offset_Settings(); } }
      public OffsetSelectionType OffsetSelectionType { get; set; } = OffsetSelectionType.StartEndOfRun;

      public Offset_StartEndOfRun_Settings StartEndOfRun_Settings { get; set; } = Offset_StartEndOfRun_Settings.Default;
      public Offset_Joints_Settings Joints_Settings { get; set; } = Offset_Joints_Settings.Default;
      public Offset_Custom_Settings Custom_Settings { get; set; } = Offset_Custom_Settings.Default;

      public Offset_Settings Clone()
      {
         return new Offset_Settings()
         {
            OffsetSelectionType = this.OffsetSelectionType,
            StartEndOfRun_Settings = this.StartEndOfRun_Settings.Clone(),
            Joints_Settings = this.Joints_Settings.Clone(),
            Custom_Settings = this.Custom_Settings.Clone()
         };
      }
   }

   /// <summary>
   /// Rounding switches for rod and attachment lengths, each with its own increment, plus flags for
   /// which content libraries to load.
   /// </summary>
   public class GlobalSettings : ISettingsXML
   {
      public static GlobalSettings Default { get { return new GlobalSettings(); } }
      public BradeLia.XMLSettings.BRADELIA_Version SettingsVersion { get; set; }

      public bool RoundRodLength { get; set; } = true;
      public Length RodRoundingLength { get; set; } = new Length(1, LengthUnits.FractionalInches);

      public bool RoundAttachmentLength { get; set; } = true;
      public Length AttachmentRoundingLength { get; set; } = new Length(2, LengthUnits.FractionalInches);

      public bool LoadBradeLiaContent { get; set; } = true;
      public bool LoadITMContent { get; set; } = true;
   }

   /// <summary>
   /// Associates a service name with a Guid override identifier.
   /// </summary>
   public class ServiceMapping_Settings
   {
      public string Name { get; set; }
      public System.Guid ServiceOverrideId { get; set; }
   }
}
