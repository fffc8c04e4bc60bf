using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using System.Xml.Serialization;
using BradeLia.Data;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Revit.HangerWorksPro.Automation;
using BradeLia.UI.Extensions;
using BradeLia.ViewModels;
using BradeLia.XMLSettings;
using DataMapper;
using ObroLix.HELPERS.Views;

namespace ObroLix.DrawingAndProductivity.DataModel
{
    /// <summary> The data mapper's rules, and the automation rules that run them, kept per model. </summary>
    public class DataMapperSettings : ISettingsXML
    {
        public List<DataMapperRule> DataMapperRules { get; set; } = new List<DataMapperRule>();
        public List<DataMapperAutomationRule> AutomationRules { get; set; } = new List<DataMapperAutomationRule>();
        public BRADELIA_Version SettingsVersion { get; set; }
    }

    /// <summary>
    /// A data mapper rule: the properties (and text) that, in order, make the value written to the
    /// target property, between the components its map type offers. The lists it picks from are
    /// the model's, set when the dialog opens; they are not kept.
    /// </summary>
    public class DataMapperRule : IViewModel, IBIMProSettingsRuleExpandable
    {
        public Guid ID { get; set; } = Guid.NewGuid();
        public string RuleName { get => Get<string>(); set => SetNotify(value); }
        public bool IsSelected { get => Get<bool>(); set => SetNotify(value); }

        [XmlIgnore]
        public bool IsBeingEdited { get => Get<bool>(); set => SetNotify(value); }

        public DataMapperMapTypes MapType { get => Get<DataMapperMapTypes>(); set => SetNotify(value, nameof(Components)); }

        /// <summary> The map types, and the components the rule's map type offers (none for self updating). </summary>
        [XmlIgnore]
        public List<DataMapperMapTypes> MapTypes { get; } = EnumExtensions.GetEnumValues<DataMapperMapTypes>();
        [XmlIgnore]
        public List<DataComponentDefinition> Components => MapTypeToComponentMapping != null && MapTypeToComponentMapping.TryGetValue(MapType, out var components) ? components : null;

        public DataComponent SourceComponent { get => Get<DataComponent>(); set => SetNotify(value); }
        public DataComponent TargetComponent { get => Get<DataComponent>(); set => SetNotify(value); }

        /// <summary> The chosen properties and text entries, by Order. </summary>
        public ObservableCollection<PropertyOrTextView> SourceItems { get; set; } = new ObservableCollection<PropertyOrTextView>();
        public PropertyView Target { get => Get<PropertyView>(); set => SetNotify(value); }

        [XmlIgnore]
        public ObservableCollection<PropertyOrTextView> AvailableSourceItems
        {
            get => Get<ObservableCollection<PropertyOrTextView>>();
            set => SetNotify(value, new[] { nameof(SourceItemsCollectionView) });
        }

        [XmlIgnore]
        public ObservableCollection<PropertyView> AvailableTargetItems
        {
            get => Get<ObservableCollection<PropertyView>>();
            set => SetNotify(value, new[] { nameof(TargetItemsCollectionView) });
        }

        [XmlIgnore]
        public ICollectionView SourceItemsCollectionView => AvailableSourceItems == null ? null : CollectionViewSource.GetDefaultView(AvailableSourceItems);
        [XmlIgnore]
        public ICollectionView TargetItemsCollectionView => AvailableTargetItems == null ? null : CollectionViewSource.GetDefaultView(AvailableTargetItems);

        /// <summary> The sources (slicers) the lists are narrowed to; none narrows nothing. </summary>
        [XmlIgnore]
        public List<string> SelectedSourceFilters { get; } = new List<string>();
        [XmlIgnore]
        public List<string> SelectedTargetFilters { get; } = new List<string>();

        /// <summary> The components each map type offers (the model's, set when the dialog opens). </summary>
        [XmlIgnore]
        public Dictionary<DataMapperMapTypes, List<DataComponentDefinition>> MapTypeToComponentMapping { get; set; }

        public System.Windows.Controls.UserControl GetCollapsedCard() => null;

        public System.Windows.Controls.UserControl GetExpandedCard() => new UI.DataMapperExpandedControl();

        /// <summary> A copy under a new ID, with its own list of source items. </summary>
        public IBIMProSettingsRuleBase Clone() => new DataMapperRule
        {
            RuleName = RuleName,
            IsSelected = IsSelected,
            MapType = MapType,
            SourceComponent = SourceComponent,
            TargetComponent = TargetComponent,
            SourceItems = new ObservableCollection<PropertyOrTextView>(SourceItems),
            Target = Target,
            AvailableSourceItems = AvailableSourceItems == null ? null : new ObservableCollection<PropertyOrTextView>(AvailableSourceItems),
            AvailableTargetItems = AvailableTargetItems,
            MapTypeToComponentMapping = MapTypeToComponentMapping,
        };
    }
}
