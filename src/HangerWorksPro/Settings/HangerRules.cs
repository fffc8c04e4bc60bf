/*
 * Defines a hanger rule and its parts: hanger and support choice, naming, rack grouping, cuts,
 * distribution, spacing, offsets and insulation sizing. It also provides an extension that builds
 * a hanger base name from the rule's ordered naming parts. Rule clones copy nested settings
 * through their own Clone methods and leave null sub-settings null.
 */
using BradeLia.Maths.Sequences;
using BradeLia.Maths.Units;
using CydeVio.UserControls.Settings;
using System.Collections.Generic;
using System.Linq;

namespace HangerWorksPro.Settings
{
   public class HangerSupport_Settings
   {
      public string Name { get; set; } = "Default";
      public int ID { get; set; }

      public HangerSupport_Settings Clone()
      {
         return new HangerSupport_Settings()
         {
            Name = this.Name,
            ID = this.ID
         };
      }
      /// <summary>
      /// Unlike the getter-based defaults elsewhere, this is one static instance created once.
      /// HangerSelectionSettings starts with this same reference, so changing its fields is seen
      /// through every holder of it.
      /// </summary>
      public static HangerSupport_Settings Default = new HangerSupport_Settings();
   }
   public class Hanger_Settings
   {
      public string Name { get; set; }
      public HangerType HangerType { get; set; }
      public string ImageBase64 { get; set; }

      /// <summary>
      /// ImageBase64 takes no part in equality, so two settings differing only in image compare
      /// equal.
      /// </summary>
      public override bool Equals(object obj)
      {
         var hangerSettings = obj as Hanger_Settings;

         return hangerSettings != null &&
             Name == hangerSettings.Name &&
             EqualityComparer<HangerType>.Default.Equals(HangerType, hangerSettings.HangerType);
      }

      /// <summary>
      /// The hash combines the same two fields that Equals compares, which keeps the two consistent
      /// for use as dictionary or set keys.
      /// </summary>
      public override int GetHashCode()
      {
         var hashCode = 1981731544;
         hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Name);
         hashCode = hashCode * -1521134295 + EqualityComparer<HangerType>.Default.GetHashCode(HangerType);
         return hashCode;
      }

      public Hanger_Settings Clone()
      {
         return new Hanger_Settings()
         {
            Name = Name,
            HangerType = this.HangerType?.Clone(),
            ImageBase64 = this.ImageBase64
         };
      }
   }
   public class HangerRule_Settings
   {
      public string RuleName { get; set; }
      public HangerSelectionSettings HangerSelection { get; set; } = new HangerSelectionSettings();
      public NameGenerator_Settings NameGenerator { get; set; } = NameGenerator_Settings.Default;
      public RackHanger_Settings RackHanger { get; set; } = RackHanger_Settings.Default;
      public RackHangerCuts_Settings RackHangerCuts { get; set; } = new RackHangerCuts_Settings();
      public SequenceType DistributionType { get; set; } = SequenceType.LastEqual;

      public bool IsSingleHanger { get; set; } = false;
      public bool HasSpacing { get; set; } = true;
      public bool ShowMultiHangerSections { get; set; } = true;
      public Length Spacing { get; set; } = DefaultSpacing;
      /// <summary>
      /// A getter, so every rule receives its own new Length of 8 in FractionalFootInches.
      /// </summary>
      public static Length DefaultSpacing
      {
         get
         {
            return new Length(8, LengthUnits.FractionalFootInches);
         }
      }
      public Offset_Settings Offsets { get; set; } = Offset_Settings.Default;
      public bool SizeToInsulation { get; set; } = true;

      /// <summary>
      /// RuleName, IsSingleHanger and ShowMultiHangerSections are copied along with the other
      /// settings. The null-conditional calls let missing sub-settings stay null.
      /// </summary>
      public HangerRule_Settings Clone()
      {
         return new HangerRule_Settings()
         {
            RuleName = this.RuleName,
            IsSingleHanger = this.IsSingleHanger,
            ShowMultiHangerSections = this.ShowMultiHangerSections,
            HangerSelection = this.HangerSelection?.Clone(),
            NameGenerator = this.NameGenerator?.Clone(),
            RackHanger = this.RackHanger?.Clone(),
            RackHangerCuts = this.RackHangerCuts?.Clone(),
            DistributionType = this.DistributionType,
            HasSpacing = this.HasSpacing,
            Spacing = this.Spacing?.Clone(),
            Offsets = this.Offsets?.Clone(),
            SizeToInsulation = this.SizeToInsulation
         };
      }
   }

    internal static class HangerRule_Extensions
    {
        /// <summary>
        /// Parts are sorted by Order, and LINQ OrderBy keeps list order among parts with equal
        /// Order. Non-text parts emit the material or service abbreviation plus their delimiter.
        /// Any other property emits only the delimiter, with null treated as empty. Text parts emit
        /// their text plus their delimiter. Example: Material "-", text "HGR" "-" and Service with
        /// no delimiter, given "CU" and "DW", give "CU-HGR-DW".
        /// </summary>
        internal static string GetHangerBaseName(this HangerRule_Settings hangerRule, string materialAbbreviation, string serviceAbbreviation)
        {
            List<NamingPart_Settings> namingParts = hangerRule.NameGenerator.NamingParts;
            if (namingParts.Count == 0)
                return string.Empty;

            IEnumerable<string> baseNames = namingParts.OrderBy(x => x.Order).Select(x =>
            {
                if (x.IsTextEntry == false)
                {
                    switch (x.Property)
                    {
                        case "Material":
                            return materialAbbreviation + x.Delimiter;
                        case "Service":
                            return serviceAbbreviation + x.Delimiter;
                        default:
                            return x.Delimiter ?? "";
                    }
                }
                else
                    return x.TextEntryValue + x.Delimiter;
            });

            // Pieces are joined with no separator, so delimiters are the only spacing between
            // parts.
            return string.Join("", baseNames);
        }
    }
}
