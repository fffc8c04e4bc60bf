/*
 * Holds the spool-creation options that are saved as XML settings and bound to a view model.
 * Stored options sit beside computed properties marked XmlIgnore, which derive the prefix field's
 * visibility, its validity and its tooltip text from SpoolNameGenerationOption and Prefix. The
 * setters of those two properties raise change notifications for the computed names, so the view
 * re-reads them when an input changes.
 */
using System.Linq;
using System.Xml.Serialization;
using static BradeLia.Net.Extensions.Primitives.EnumExtensions;
using System.Collections.Generic;
using System.Windows;
using BradeLia.XMLSettings;
using BradeLia.ViewModels;
using BradeLia.Net.Utilities.StringValidators;

namespace ObroLix.Spools
{
    public class CreateSpoolSettings : IViewModel, ISettingsXML
    {

        private const string _prefixToolTip = "Prefix for each spool to be followed by a unique number.";
        #region General
        public bool ColorSpools { get; set; } = true;
        public bool SetFabProParameters { get; set; } = true;
        public bool UseSkippedNumbers { get; set; } = true;
        #endregion

        #region Spool Name

        [XmlIgnore]
        public Visibility PrefixVisibility => SpoolNameGenerationOption == SpoolNameGenerationOption.ByPrefix ? Visibility.Visible : Visibility.Collapsed;
        [XmlIgnore]
        public Visibility RevitDefaultVisibility => SpoolNameGenerationOption == SpoolNameGenerationOption.RevitDefault ? Visibility.Hidden : Visibility.Visible;

        [XmlIgnore]
        public bool PrefixIsValid => SpoolNameGenerationOption != SpoolNameGenerationOption.ByPrefix || !BradeLiaFabClient_NameValidator.IsInvalid(this.Prefix);

        [XmlIgnore]
        public Visibility PrefixValidVisibility => PrefixIsValid ? Visibility.Collapsed : Visibility.Visible;

        [XmlIgnore]
        public string InvalidPrefixToolTip
        {
            get
            {
                // A null, empty or whitespace-only prefix gets this message instead of a list of
                // invalid characters.
                if (string.IsNullOrWhiteSpace(this.Prefix))
                {
                    return "Prefix Cannot be empty";
                }
                return "Contains invalid characters: " + string.Join(" ", BradeLiaFabClient_NameValidator.GetInvalidChars(this.Prefix));
            }
        }
        

        [XmlIgnore]
        public string PrefixToolTip
        {
            get
            {
                // When the prefix is invalid, the error text comes first, then a newline, then the
                // general hint.
                return PrefixIsValid ? $"{_prefixToolTip}" : $"{InvalidPrefixToolTip}\n{_prefixToolTip}";
            }
        }

        
        [XmlIgnore]
        public Dictionary<SpoolNameGenerationOption, string> SpoolNameGenerationOptions { get; } = GetDescriptionMap<SpoolNameGenerationOption>(x => x != SpoolNameGenerationOption.None);
        public SpoolNameGenerationOption SpoolNameGenerationOption { get => Get(ifNull: SpoolNameGenerationOption.ByExistingSpools);
            set => SetNotify(value, new[] { "PrefixIsValid", "PrefixVisibility", "PrefixValidVisibility", "RevitDefaultVisibility" }); }

        [XmlIgnore]
        public Dictionary<NestedFamilyOption, string> NestedFamilyOptions { get; } = GetDescriptionMap<NestedFamilyOption>(x => x != NestedFamilyOption.None);
        public NestedFamilyOption NestedFamilyOption { get => Get(ifNull: NestedFamilyOption.NoNestedFamilies);
            set => SetNotify(value, new[] { "PrefixIsValid", "PrefixVisibility", "PrefixValidVisibility", "RevitDefaultVisibility" }); 
        }

        public string Prefix { get => Get(ifNull: string.Empty);
            // A prefix change affects validity and tooltips but not the visibility properties,
            // which depend only on the option.
            set => SetNotify(value, new[] { "PrefixIsValid", "InvalidPrefixToolTip", "PrefixValidVisibility", "PrefixToolTip" });
        }

        
        public bool NameSpoolsIndividually { get; set; }

        public bool UsePointToPointSpooling { get => Get(ifNull: true);
            set => SetNotify(value); }

        public BRADELIA_Version SettingsVersion { get; set; }

        #endregion
        #region PLS
        public bool IncludeTapsAndOlets { get; set; } = true;
        #endregion
    }
}
