using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using BradeLia.ViewModels;

namespace EvteRex.DataModels.ColumnMapper
{
    /// <summary> A BIM parameter that a FabPro column can take its values from, named by where it comes from (Source). </summary>
    public class BIMColumnParameter : IColumnParameter
    {
        public string BIMParamName { get; set; }
        public string Source { get; set; }
        public bool isAssigned() => !string.IsNullOrEmpty(BIMParamName) && BIMParamName != CustomColumnMapRule_ViewModel.None;
        public override string ToString() => BIMParamName;
    }

    /// <summary> A FabPro item or drawing list column. </summary>
    public class FabColumnParameter : IColumnParameter
    {
        public string FabColumnName { get; set; }
        public bool isAssigned() => !string.IsNullOrEmpty(FabColumnName) && FabColumnName != CustomColumnMapRule_ViewModel.None;
        public override string ToString() => FabColumnName;
    }

    /// <summary>
    /// One mapping rule: the BIM parameter whose values fill a FabPro column. Both lists start with a
    /// "&lt;None&gt;" entry; the BIM parameters can be narrowed by source and searched by name, the
    /// FabPro columns searched by name.
    /// </summary>
    public class CustomColumnMapRule_ViewModel : IViewModel
    {
        public const string None = "<None>";

        public CustomColumnMapRule_ViewModel(IEnumerable<BIMColumnParameter> bimParameters, IEnumerable<FabColumnParameter> fabColumns)
        {
            AllBIMParameters = new[] { new BIMColumnParameter { BIMParamName = None } }.Concat(bimParameters.Where(p => p.BIMParamName != None)).ToList();
            AllFABColumns = new[] { new FabColumnParameter { FabColumnName = None } }.Concat(fabColumns.Where(c => c.FabColumnName != None)).ToList();
            SelectedBIMParameter = AllBIMParameters[0];
            SelectedFabColumn = AllFABColumns[0];
            FilteredBIMParameters = new ObservableCollection<BIMColumnParameter>(AllBIMParameters);
            FilteredFABColumns = new ObservableCollection<FabColumnParameter>(AllFABColumns);
        }

        public List<BIMColumnParameter> AllBIMParameters { get; }
        public List<FabColumnParameter> AllFABColumns { get; }

        public BIMColumnParameter SelectedBIMParameter { get => Get<BIMColumnParameter>(); set => SetNotify(value); }
        public FabColumnParameter SelectedFabColumn { get => Get<FabColumnParameter>(); set => SetNotify(value); }

        public ObservableCollection<BIMColumnParameter> FilteredBIMParameters { get => Get<ObservableCollection<BIMColumnParameter>>(); set => SetNotify(value); }
        public ObservableCollection<FabColumnParameter> FilteredFABColumns { get => Get<ObservableCollection<FabColumnParameter>>(); set => SetNotify(value); }

        public string BIMParamSearchText { get => Get<string>(); set => SetNotify(value); }
        public string FABColumnSearchText { get => Get<string>(); set => SetNotify(value); }

        /// <summary> The sources the BIM parameters are narrowed to; none means all. </summary>
        public List<string> SelectedSources { get; private set; } = new List<string>();

        /// <summary> Narrows the BIM parameters to the selected sources and the search text. </summary>
        public void FilterParams()
        {
            string search = BIMParamSearchText ?? string.Empty;
            FilteredBIMParameters = new ObservableCollection<BIMColumnParameter>(AllBIMParameters.Where(p =>
                p.BIMParamName == None
                || ((SelectedSources.Count == 0 || SelectedSources.Contains(p.Source)) && p.BIMParamName.IndexOf(search, System.StringComparison.OrdinalIgnoreCase) >= 0)));
        }

        /// <summary> Takes the sources picked (their comma-separated display text) and filters again. </summary>
        public void SelectSourceAndFilter(string sources)
        {
            SelectedSources = (sources ?? string.Empty).Split(',').Select(s => s.Trim()).Where(s => s.Length > 0).ToList();
            FilterParams();
        }
    }

    /// <summary>
    /// The column mapper: one rule per FabPro column of the item list and of the drawing list,
    /// each offering the BIM parameters of that list; the controller loads and saves them.
    /// </summary>
    public class ColumnMapperViewModel : IViewModel
    {
        internal ColumnMapperViewModel(IColumnMapperController controller, ICustomColumnMapper_FormData formData)
        {
            Controller = controller;
            ItemColumnMappings = rules(formData.BIMParameters_Items, formData.FabColumns_Items);
            DrawingColumnMappings = rules(formData.BIMParameters_Drawings, formData.FabColumns_Drawings);
            Controller?.LoadFromExtensibleStorage(this);
        }

        internal IColumnMapperController Controller { get; }

        public ObservableCollection<CustomColumnMapRule_ViewModel> ItemColumnMappings { get; }
        public ObservableCollection<CustomColumnMapRule_ViewModel> DrawingColumnMappings { get; }

        private static ObservableCollection<CustomColumnMapRule_ViewModel> rules(Dictionary<string, BIMColumnParameter> bimParameters, Dictionary<string, FabColumnParameter> fabColumns)
            => new ObservableCollection<CustomColumnMapRule_ViewModel>((fabColumns?.Values ?? Enumerable.Empty<FabColumnParameter>()).Select(column =>
                new CustomColumnMapRule_ViewModel(bimParameters?.Values ?? Enumerable.Empty<BIMColumnParameter>(), fabColumns.Values) { SelectedFabColumn = column }));
    }
}
