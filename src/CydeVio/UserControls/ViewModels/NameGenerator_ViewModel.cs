/*
 * Presents a name-generator settings object to the UI. Each setter writes through to
 * NameGenerator_Settings, and NamingParts wraps the settings' naming parts in NamingPart_ViewModel
 * instances that point back to this view model. NamePreview joins the parts' display values and
 * appends the zero-padded starting number.
 */
using BradeLia.ViewModels;
using CydeVio.UserControls.Settings;
using System.Collections.Generic;
using System.Linq;

namespace CydeVio.UserControls.ViewModels
{
    public class NameGenerator_ViewModel : IViewModel
    {
        internal NameGenerator_Settings Settings { get; }
        public NameGenerator_ViewModel()
        {

        }
        public NameGenerator_ViewModel(NameGenerator_Settings settings, List<string> namePropertyOptions)
        {
            Settings = settings;
            NamePropertyOptions = namePropertyOptions;
            // Each part receives this instance so its own setters can raise NamePreview changes
            // here.
            NamingParts = new ViewModelCollection<NamingPart_ViewModel, NamingPart_Settings>(Settings.NamingParts, (namingPart_Settings) => new NamingPart_ViewModel(namingPart_Settings, this));
        }
        public ViewModelCollection<NamingPart_ViewModel, NamingPart_Settings> NamingParts { get; set; }

        /// <summary>
        /// Changing this raises no NamePreview change, because the preview does not read it.
        /// </summary>
        public bool AutoIncrement
        {
            get => Settings.AutoIncrement;
            set
            {
                NotifyPropertyChanged(() => Settings.AutoIncrement = value);
            }
        }

        public int StartingNumber
        {
            get => Settings.StartingNumber;
            set
            {
                NotifyPropertyChanged(() => Settings.StartingNumber = value);
                NotifyPropertyChanged(nameof(NamePreview));
            }
        }
        public int NumberOfDigits
        {
            get => Settings.NumberOfDigits;
            set
            {
                NotifyPropertyChanged(() => Settings.NumberOfDigits = value);
                NotifyPropertyChanged(nameof(NamePreview));
            }
        }
        public List<string> NamePropertyOptions { get; set; } 
        /// <summary>
        /// Parts are joined in the collection's enumeration order.
        /// </summary>
        internal string NameFormat => string.Join("", NamingParts.Select(x => x.DisplayValue));
        /// <summary>
        /// Example: parts showing Site_ and Lvl-, with StartingNumber 7 and NumberOfDigits 3, give
        /// Site_Lvl-007; with NumberOfDigits 0 the number is not padded, giving Site_Lvl-7.
        /// </summary>
        public string NamePreview
        {
            get
            {
                var namFmt = NameFormat;
                return $"{namFmt}{StartingNumber.ToString($"D{NumberOfDigits}")}";
            }
        }
    }
}
