/*
 * Abstract base for a view model that loads rules, custom lengths and custom end preps from
 * XML-backed settings into observable collections when constructed, and fills in defaults when the
 * lists come back empty. UpdateSettingsAndSerialize copies the edited collections back into the
 * same settings object and writes it out. Subclasses supply how an end-prep side is shown for a
 * direction.
 */
using BradeLia;
using BradeLia.Net.Extensions.System_Classes;
using BradeLia.XMLSettings;
using System.Linq;
using System.Numerics;
using System.Xml.Serialization;
using BradeLia.ViewModels;
using EvteRex.Extensions;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace ObroLix.Annotation.DataModel
{
    public abstract class IRandomsDataModel : IViewModel
    {
        /// <summary>
        /// Shared with the serializer: the constructor reads from it and UpdateSettingsAndSerialize
        /// writes back to it.
        /// </summary>
        internal SettingsXML<RandomsSettings> Settings { get; set; }
        public RandomsSettings XMLSettings => Settings?.XMLSettings;
        public Vector3 RightDirection { get; }
        public Vector3 UpDirection { get; }

        public bool Run { get; set; }

        public BIMProSettingsCollection<RandomsRule> Rules
        {
            get => Get(() => this.InitializeSettingsCollection<RandomsRule>(RandomsRules_CollectionChanged));
            set => SetNotify(value);
        }

        private void RandomsRules_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            NotifyPropertyChanged(nameof(RandomsRules_CollectionChanged));
        }

        public ObservableCollection<string> CustomEndPreps
        {
            get => Get(() => this.InitializeCollection<string>(customEndPreps_CollectionChanged));
            set => SetNotify(value);
        }

        private void customEndPreps_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            NotifyPropertyChanged(nameof(customEndPreps_CollectionChanged));
        }

        public ObservableCollection<string> CustomLengths
        {
            get => Get(() => this.InitializeCollection<string>(customLengths_CollectionChanged));
            set => SetNotify(value);
        }

        private void customLengths_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            NotifyPropertyChanged(nameof(customLengths_CollectionChanged));
        }

        protected IRandomsDataModel(SettingsXML<RandomsSettings> settings, Vector3 rightDirection, Vector3 upDirection)
        {
            Settings = settings;
            RightDirection = rightDirection;
            UpDirection = upDirection;
            // XMLSettings is read through Settings?, so a null settings argument makes it null and
            // this loop throws; settings and its lists must be present. Null rules are skipped.
            foreach (var x in XMLSettings.Rules.Where(x => x != null))
                Rules.Add(x);
            // Null or empty entries are dropped before the default check below.
            foreach (var length in XMLSettings.CustomLengths.Where(x => !string.IsNullOrEmpty(x)))
                CustomLengths.Add(length);
            foreach (var endprep in XMLSettings.CustomEndPreps.Where(x => !string.IsNullOrEmpty(x)))
                CustomEndPreps.Add(endprep); 
            // Defaults apply only when nothing survived filtering, e.g. an XML list of ["", null]
            // leaves zero entries, so both default lengths are added.
            if (CustomLengths.Count == 0)
            {
                CustomLengths.Add("6\"");
                CustomLengths.Add("12\"");
            }
            if (CustomEndPreps.Count == 0)
            {
                CustomEndPreps.Add("Plain End");
            }
        }

        public void UpdateSettingsAndSerialize()
        {
            // The lists must be copied in before SerializeToXML, otherwise the previously loaded
            // values are what gets written.
            Settings.XMLSettings.Rules = Rules.ToList();
            Settings.XMLSettings.CustomLengths = CustomLengths.ToList();
            Settings.XMLSettings.CustomEndPreps = CustomEndPreps.ToList();
            Settings.SerializeToXML();
        }

        /// <summary>
        /// Each subclass decides how an end-prep side is displayed for the given direction.
        /// </summary>
        public abstract void DisplaySelectedEndPrepSide(Vector3 vectorDirection);
    }
}
