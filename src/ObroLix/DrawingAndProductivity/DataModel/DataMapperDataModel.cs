using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using BradeLia.Revit.HangerWorksPro.Automation;
using BradeLia.ViewModels;
using BradeLia.XMLSettings;
using DataMapper;
using ObroLix.HELPERS.Views;
using SelectAllLike.Model;

namespace ObroLix.DrawingAndProductivity.DataModel
{
    /// <summary>
    /// The data mapper dialog: the saved rules and automation rules, the model's properties each
    /// rule can take its value from (sources) and write to (targets), and the components each map
    /// type offers.
    /// </summary>
    public abstract class DataMapperDataModel : IViewModel
    {
        protected DataMapperDataModel(SettingsXML<DataMapperSettings> settings, SettingsXML<SelectAllLikeSettings> searchSettings)
        {
            Settings = settings;
            Search_Settings = searchSettings;
            foreach (DataMapperRule rule in settings.XMLSettings.DataMapperRules.Where(x => x != null))
                DataMapperRules.Add(rule);
            foreach (DataMapperAutomationRule rule in settings.XMLSettings.AutomationRules.Where(x => x != null))
                AutomationRules.Add(rule);
        }

        public SettingsXML<DataMapperSettings> Settings { get; }
        public SettingsXML<SelectAllLikeSettings> Search_Settings { get; }

        public BIMProSettingsCollection<DataMapperRule> DataMapperRules
        {
            get => Get(() => InitializeSettingsCollection<DataMapperRule>(rules_CollectionChanged));
            set => SetNotify(value);
        }

        public BIMProSettingsCollection<DataMapperAutomationRule> AutomationRules
        {
            get => Get(() => InitializeSettingsCollection<DataMapperAutomationRule>(rules_CollectionChanged));
            set => SetNotify(value);
        }

        private void rules_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => NotifyPropertyChanged(nameof(DataMapperRules));

        public abstract ObservableCollection<PropertyOrTextView> AllSourceItems { get; set; }
        public abstract ObservableCollection<PropertyView> AllTargetItems { get; set; }

        /// <summary> The sources of the properties (the slicers of the two lists), each once. </summary>
        public List<string> FilterSourceItems { get => Get<List<string>>(); set => SetNotify(value); }
        public List<string> FilterTargetItems { get => Get<List<string>>(); set => SetNotify(value); }

        internal abstract Dictionary<DataMapperMapTypes, List<DataComponentDefinition>> MapTypeToComponentMapping { get; }

        /// <summary> Opens the searches that pick what the rules run on. </summary>
        public abstract void AddSelectAllLikeSearch();

        public void EditSearches() => AddSelectAllLikeSearch();

        /// <summary>
        /// Joins the saved rules to the model's properties: a chosen source or target property
        /// becomes the model's property of the same key (one the model lacks stays as saved), and
        /// each rule can pick from the model's properties it hasn't chosen.
        /// </summary>
        public void ReconcileSettingsAndProperties()
        {
            Dictionary<string, PropertyView> byKey = AllTargetItems.Where(x => x?.Key != null).GroupBy(x => x.Key).ToDictionary(x => x.Key, x => x.First());
            PropertyView live(PropertyView saved) => saved?.Key != null && byKey.TryGetValue(saved.Key, out PropertyView found) ? found : saved;

            foreach (DataMapperRule rule in DataMapperRules)
            {
                foreach (PropertyOrTextView item in rule.SourceItems.Where(x => !x.IsTextEntry))
                    item.Property = live(item.Property);
                var chosen = new HashSet<string>(rule.SourceItems.Where(x => !x.IsTextEntry).Select(x => x.Property?.Key).Where(x => x != null));
                rule.AvailableSourceItems = new ObservableCollection<PropertyOrTextView>(AllSourceItems.Where(x => !chosen.Contains(x.Property?.Key)));
                rule.AvailableTargetItems = new ObservableCollection<PropertyView>(AllTargetItems);
                rule.Target = live(rule.Target);
            }
        }

        public void AddMapTypeToComponentMappingToRules()
        {
            foreach (DataMapperRule rule in DataMapperRules)
                rule.MapTypeToComponentMapping = MapTypeToComponentMapping;
        }
    }
}
