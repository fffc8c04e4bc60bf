/*
 * Wraps one NamingPart_Settings for editing. The bindable properties read from and write to the
 * settings object, and every settings-backed setter also tells the owning NameGenerator_ViewModel
 * that NamePreview has changed. DisplayValue is the text this part contributes to the generated
 * name.
 */
using BradeLia.ViewModels;
using CydeVio.UserControls.Settings;
using System;

namespace CydeVio.UserControls.ViewModels
{
    public class NamingPart_ViewModel : ViewModel<NamingPart_Settings>
    {
        internal NamingPart_Settings Settings { get; set; }        
        internal NameGenerator_ViewModel NameGenerator_ViewModel { get; set; }
        public NamingPart_ViewModel(NamingPart_Settings settings, NameGenerator_ViewModel nameGenerator_ViewModel)
        {
            Settings = settings;
            NameGenerator_ViewModel = nameGenerator_ViewModel;
        }

        public bool IsTextEntry
        {
            get => Settings.IsTextEntry;
            set => NotifyPropertyChanged(notifyUpdateAndUpdateNamePreview(() => Settings.IsTextEntry = value));
        }
        public string TextEntryValue
        {
            get => Settings.TextEntryValue;
            set => NotifyPropertyChanged(notifyUpdateAndUpdateNamePreview(() => Settings.TextEntryValue = value));
        }
        public string Property
        {
            get => Settings.Property;
            set => NotifyPropertyChanged(notifyUpdateAndUpdateNamePreview(() => Settings.Property = value));
        }
        public string Delimiter
        {
            get => Settings.Delimiter;
            set => NotifyPropertyChanged(notifyUpdateAndUpdateNamePreview(() => Settings.Delimiter = value));
        }
        public int Order
        {
            get => Settings.Order;
            set => NotifyPropertyChanged(notifyUpdateAndUpdateNamePreview(() => Settings.Order = value));
        }
        /// <summary>
        /// Uses TextEntryValue or Property depending on IsTextEntry, then adds the delimiter. For
        /// example, IsTextEntry false, Property Level and Delimiter _ give Level_. A null string
        /// contributes nothing.
        /// </summary>
        internal string DisplayValue => (IsTextEntry ? TextEntryValue : Property) + Delimiter;

        /// <summary>
        /// Kept in the base view model's own storage rather than in Settings, so it changes neither
        /// the settings nor the preview.
        /// </summary>
        public bool IsSelected
        {
            get => Get<bool>();
            set => SetNotify(value);
        }


        public override NamingPart_Settings Model => Settings;

        /// <summary>
        /// New view models made from a model share this part's parent generator.
        /// </summary>
        public override ViewModel<NamingPart_Settings> GetViewModel(NamingPart_Settings model)
        {
            return new NamingPart_ViewModel(model, NameGenerator_ViewModel);
        }

        /// <summary>
        /// Runs the settings write first, so NamePreview is raised only after the settings hold the
        /// new value.
        /// </summary>
        private Action notifyUpdateAndUpdateNamePreview(Action action)
        {
            return () =>
            {
                action();
                NameGenerator_ViewModel.NotifyPropertyChanged(nameof(NameGenerator_ViewModel.NamePreview));
            };
        }
    }
}
