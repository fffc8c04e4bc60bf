using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Data;
using BradeLia.ViewModels;
using BradeLia.XMLSettings;
using Elements;

namespace ObroLix.DrawingAndProductivity.DataModel
{
    /// <summary>
    /// The form type mapper: the fabrication parts and families found, each with its calculated
    /// form type group and the one the user maps it to, the filters of the two lists, and the
    /// settings that keep the mappings.
    /// </summary>
    public abstract class FormTypeMapperDataModel : IViewModel
    {
        protected FormTypeMapperDataModel(SettingsXML<FormTypeMapperSettings> settings)
        {
            Settings = settings;
        }

        public SettingsXML<FormTypeMapperSettings> Settings { get; }

        public abstract ObservableCollection<FabPartView> FabParts { get; set; }
        public abstract ObservableCollection<FamilyView> Families { get; set; }

        public ICollectionView FabPartsCollectionView => Get(() => CollectionViewSource.GetDefaultView(FabParts));
        public ICollectionView FamiliesCollectionView => Get(() => CollectionViewSource.GetDefaultView(Families));

        /// <summary> The calculated groups present, which the lists can be filtered by. </summary>
        public List<FormTypeGroup> FabPartsCalculatedFormTypeFilters { get => Get<List<FormTypeGroup>>(); set => SetNotify(value); }
        public List<FormTypeGroup> FamiliesCalculatedFormTypeFilters { get => Get<List<FormTypeGroup>>(); set => SetNotify(value); }

        /// <summary> The filters chosen; none shows every row. </summary>
        public List<FormTypeGroup> SelectedCalculatedFormTypeFilters_FabParts { get; } = new List<FormTypeGroup>();
        public List<FormTypeGroup> SelectedFormTypeOverridFilters_FabParts { get; } = new List<FormTypeGroup>();
        public List<FormTypeGroup> SelectedCalculatedFormTypeFilters_Families { get; } = new List<FormTypeGroup>();
        public List<FormTypeGroup> SelectedFormTypeOverridFilters_Fabmilies { get; } = new List<FormTypeGroup>();
    }
}
