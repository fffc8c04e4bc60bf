using System.Collections.Generic;
using System.Linq;
using BradeLia.ViewModels;

namespace ObroLix.DrawingAndProductivity.DataModel
{
    /// <summary>
    /// The item numbering dialog: which items are numbered (the selection's or the active view's,
    /// by category), the settings, the parameter the numbers go to (from the items' parameters,
    /// narrowed by their sources), and the tags placed afterwards.
    /// </summary>
    public abstract class NumberItemsDataModel : IViewModel
    {
        public ItemNumberingSettings Settings
        {
            get => Get<ItemNumberingSettings>();
            set => SetNotify(value);
        }

        /// <summary> The items that can be numbered, by id. </summary>
        public Dictionary<string, ItemTagPropInfo> LocalStorage { get; protected set; } = new Dictionary<string, ItemTagPropInfo>();

        /// <summary> Every property of the items. </summary>
        public List<FilterFieldWithSource> ParameterFields { get; protected set; } = new List<FilterFieldWithSource>();

        public List<ItemStructure> SelectionStructure { get; protected set; } = new List<ItemStructure>();
        public List<ItemStructure> ActiveViewStructure { get; protected set; } = new List<ItemStructure>();

        /// <summary> Numbers the selected items (true) or the active view's. </summary>
        public bool UseSelection
        {
            get => Get<bool>();
            set => SetNotify(value, new[] { nameof(ItemsListStructure), nameof(NumberOfSelectedItems_Bool), nameof(SelectedItemsText) });
        }

        public List<ItemStructure> ItemsListStructure => UseSelection ? SelectionStructure : ActiveViewStructure;

        /// <summary> The sources the parameter list is narrowed to; none narrows nothing. </summary>
        public List<string> TargetFilters => ParameterFields.Select(x => x.Source).Distinct().OrderBy(x => x).ToList();
        public List<string> SelectedTargetFilters { get; } = new List<string>();

        public IEnumerable<FilterFieldWithSource> ItemsParametersList
            => ParameterFields.Where(x => SelectedTargetFilters.Count == 0 || SelectedTargetFilters.Contains(x.Source));

        public FilterFieldWithSource TargetParameter
        {
            get => Get<FilterFieldWithSource>();
            set
            {
                SetNotify(value);
                if (Settings != null && value != null)
                    Settings.TargetParameterName = value.Name;
            }
        }

        /// <summary> Tags can be placed in the active view. </summary>
        public bool AnnotateTagsFlag { get; protected set; }
        /// <summary> The user asks for tags. </summary>
        public bool AnnotateTags_Bool { get => Get<bool>(); set => SetNotify(value); }
        /// <summary> Tags of each category's default tag type rather than TargetAnnotationTag. </summary>
        public bool DefaultTag { get => Get<bool>(); set => SetNotify(value); }
        /// <summary> The family name of the tag placed. </summary>
        public string TargetAnnotationTag { get => Get<string>(); set => SetNotify(value); }
        public List<string> AnnotationTags { get; protected set; } = new List<string>();

        public bool NumberOfSelectedItems_Bool => GetIds(ItemsListStructure).Count > 0;
        public string SelectedItemsText => $"{GetIds(ItemsListStructure).Count} items";

        /// <summary> The ids of the items of the checked rows. </summary>
        public List<string> GetIds(List<ItemStructure> structure)
            => (structure ?? new List<ItemStructure>()).Where(x => x.IsChecked).SelectMany(x => x.ItemIds).Distinct().ToList();

        /// <summary> The fields that items can be grouped by (the grouping dialog's choices). </summary>
        public abstract List<FilterFieldWithSource> GetParamsObject();

        /// <summary> Keeps the settings when the dialog closes. </summary>
        public abstract void OnClose();

        public void SelectDeSelectAll(bool select)
        {
            ItemsListStructure.ForEach(x => x.IsChecked = select);
            OnTreeViewCheckChange();
        }

        /// <summary> Checks the row of that id alone. </summary>
        public void SelectOnly(string id)
        {
            ItemsListStructure.ForEach(x => x.IsChecked = x.Id == id);
            OnTreeViewCheckChange();
        }

        public void OnTreeViewCheckChange()
        {
            NotifyPropertyChanged(nameof(NumberOfSelectedItems_Bool));
            NotifyPropertyChanged(nameof(SelectedItemsText));
        }

        /// <summary> Adds the source to the parameter list's filters, or takes it off. </summary>
        public void ChangeSelectedTargetFilters(string source)
        {
            if (!SelectedTargetFilters.Remove(source))
                SelectedTargetFilters.Add(source);
            NotifyPropertyChanged(nameof(ItemsParametersList));
        }
    }
}
