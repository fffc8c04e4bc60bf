/*
 * Keeps the state behind a spool grid: a list of spool records shown through a WPF collection view
 * that is sorted, optionally grouped by package, and filtered by a search text plus per-column
 * value filters. Derived classes supply the data and the actions, such as reading spools for a
 * scope, building sheets, exporting, uploading and renaming. This base class turns the list into
 * selection summaries, button labels and the distinct value lists that column filter pop-ups
 * offer. ReadSpoolItems fills the list on the dispatcher thread, and UpdateAfterDataLoaded then
 * re-raises notifications for the computed properties and filter lists. Filter choices come in
 * through ApplyFilter, are kept in Filters keyed by column, and are enforced by one view
 * predicate.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;
using System.Data;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Interop;
using BradeLia;
using CydeVio;
using BradeLia.ViewModels;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Net.Utilities;
using EvteRex.Extensions;
using BradeLia.XMLSettings;
using EvteRex.DataModels.DrawingAndProductivity;
using CydeVio.UserControls.ViewModels;
using Spooling;

namespace ObroLix.Spools.Views
{
    public abstract class SpoolManagerDataModel : IViewModel, INotifyPropertyChanged
    {
        public const int MaxSelectedSpoolsCount = 200;

        /// <summary>
        /// Backing list for every spool row; it is created once in the constructor and only cleared
        /// and refilled afterwards, so the default view built over it stays valid.
        /// </summary>
        private readonly List<AssemblyDataModel> _spools;
        /// <summary>
        /// Default collection view over _spools; sorting, grouping and the filter predicate are all
        /// set on this one view.
        /// </summary>
        protected readonly ICollectionView _spoolsView;
        protected string _searchTextPackage;

        public abstract bool SelectedOnly { get; set; }
        public abstract IEnumerable<SelectionScopeVM> AvailableScopes { get; }
        public abstract SelectionScopeVM SelectionScope { get; set; }
        public abstract bool IsExportAvaliable { get; }
        public abstract bool IsMAJExportAvaliable { get; }
        public abstract bool UploadFamilyInstanceSubComponents { get; set; }
        public abstract bool UploadFabricationAncillaries { get; set; }
        public abstract bool UploadHangerCuts { get; set; }

        public ICollectionView SpoolsView
        {
            get { return _spoolsView; }
        }
        public List<AssemblyDataModel> Spools
        {
            get { return _spools; }
        }
        /// <summary>
        /// Evaluated lazily, so each read re-scans Spools for rows whose Selected flag is set; the
        /// properties below call it several times per read.
        /// </summary>
        public IEnumerable<AssemblyDataModel> SelectedSpools
        {
            get { return Spools.Where(x => x.Selected); }
        }

        /// <summary>
        /// Setting the text stores it and re-installs the view filter, so the grid narrows as the
        /// user types.
        /// </summary>
        public string SearchText
        {
            get { return Get<string>(); }
            set
            {
                SetNotify(value);
                applySpoolsFiltration();
            }
        }

        public bool SelectedOnlyEnabled
        {
            get => Get<bool>();
            set => SetNotify(value);
        }
        /// <summary>
        /// True only when two or more spools are selected; a single selection gives false.
        /// </summary>
        public bool SeveralSpoolRowSelected
        {
            get
            {
                if (SelectedSpools.Count() < 2)
                    return false;
                return true;
            }
        }
        public bool AnySpoolRowSelected
        {
            get { return SelectedSpools.Any(); }
        }
        /// <summary>
        /// Tri-state value for a select-all checkbox: false when nothing is selected, true when
        /// every spool is selected, null for a partial selection. For example, 3 selected out of 10
        /// gives null. An empty list gives false because the zero check comes first.
        /// </summary>
        public bool? AnySpoolSelected
        {
            get
            {
                var _selectedCount = SelectedSpools.Count();

                if (_selectedCount == 0)
                    return false;

                var _totalCount = Spools.Count;

                if (_selectedCount == _totalCount)
                    return true;

                return null;
            }
        }
        public string SelectedSpoolsCount
        {
            get
            {
                // Text such as "4 spools selected"; it is computed on each read, so it only
                // updates on screen when a change notification is raised for it.
                return $"{SelectedSpools.Count()} spools selected";
            }
        }
        public bool ShowPopUp
        {
            get => Get<bool>();
            set => SetNotify(value);
        }
        /// <summary>
        /// Returns a new list copied from CurrentPackages on each read.
        /// </summary>
        public List<CheckBoxPackageViewModel> AvaliablePackagesCollection => CurrentPackages.ToList();
        public ICollectionView CurrentPackagesView { get; set; }
        public List<CheckBoxPackageViewModel> CurrentPackages { get; set; }
        public bool RetainVisibilityGraphics
        {
            get => Get<bool>();
            set => SetNotify(value);
        }
        /// <summary>
        /// Picks the build button caption from the selected spools' sheet state. If none has a
        /// sheet the result is "Build"; this includes an empty selection, because All is true on an
        /// empty sequence. If all have one it is "Rebuild". A mix, such as two selected with only
        /// one having a sheet, gives "(Re)Build".
        /// </summary>
        public string BuildSheetsLabel
        {
            get
            {
                if (SelectedSpools?.All(x => !x.HasSheet) == true)
                    return "Build";

                if (SelectedSpools?.Any(x => !x.HasSheet) != true)
                    return "Rebuild";

                return "(Re)Build";
            }
        }
        public bool AnySpoolSelectedHasSheet
        {
            get
            {
                return SelectedSpools.Any(x => x.HasSheet);
            }
        }
        /// <summary>
        /// Builds the settings choices from the special entries of SpecialSelectionActionMap plus
        /// each spool's current settings path. Union removes duplicates using SettingsPath_View
        /// equality, and the result is sorted by Name, so the special entries are mixed in
        /// alphabetically rather than kept at the top.
        /// </summary>
        public List<SettingsPath_View> SettingsPaths
        {
            get
            {
                var _specialItems = SpecialSelectionActionMap.Keys.Select(x => new SettingsPath_View(x));
                var _spoolsPaths = Spools.Select(x => x.SettingsPath);

                return _specialItems.Union(_spoolsPaths)
                    .OrderBy(x => x.Name)
                    .ToList();
            }
        }
        /// <summary>
        /// Maps each special settings name to the action run when the user picks it. Each action
        /// returns a success flag and the settings path to use. The entries are filled in the
        /// constructor.
        /// </summary>
        public Dictionary<string, Func<(bool Success, SettingsPath_View Data)>> SpecialSelectionActionMap { get; private set; }

        public ExportMAJSettings ExportMAJSettings { get; private set; }

        /// <summary>
        /// Creates a new BitmapSource from the embedded bitmap handle on every read;
        /// Int32Rect.Empty takes the whole bitmap.
        /// </summary>
        public BitmapSource ExportMAJImage => Imaging.CreateBitmapSourceFromHBitmap(EmbeddedResource.ValidateMAJ_32.IntPtr, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());

        public ColumnFilterSettings ColumnFilterSettings { get; private set; }
        /// <summary>
        /// True as soon as any spool has a settings path other than AlwaysAsk.
        /// </summary>
        public bool HideSettingsMappingToggle => Spools.Any(x => x.SettingsPath.Name != SettingsPath_View.AlwaysAsk);
        public bool ShowSettingsMapping
        {
            // The stored setting can only turn the mapping on. While HideSettingsMappingToggle is
            // true, the getter returns true whatever the setter last stored.
            get => Settings.ShowSettingsMapping || HideSettingsMappingToggle;
            set
            {
                Settings.ShowSettingsMapping = value;
                NotifyPropertyChanged(nameof(ShowSettingsMapping));
            }
        }

        public ObservableCollection<string> PrintSettings { get; set; }

        /// <summary>
        /// Needs at least one selected spool with a valid package, and no selected spool whose name
        /// the fab client name validator rejects. One bad name blocks the whole upload, and an
        /// empty selection gives false.
        /// </summary>
        public bool AnySpoolSelectedReadyToUpload
        {
            get
            {
                var _isPackageValid = SelectedSpools.Any(s => s.IsPackageValid);
                return _isPackageValid && !SelectedSpools.Any(x => BradeLia.Net.Utilities.StringValidators.BradeLiaFabClient_NameValidator.IsInvalid(x.SpoolName));
            }
        }
        /// <summary>
        /// Reflects the view after filtering, so it can be true while Spools still holds rows.
        /// </summary>
        public bool IsSpoolsViewEmpty => SpoolsView.IsEmpty;

        public bool IsUploading
        {
            get => Get<bool>();
            set => SetNotify(value);
        }

        public bool IsFabDataFetching
        {
            get => Get<bool>();
            set => SetNotify(value);
        }
        public bool IsDataAlreadyLoaded
        {
            get => Get<bool>();
            set => SetNotify(value);
        }

        /// <summary>
        /// Captured in the constructor from Dispatcher.CurrentDispatcher, so it is the dispatcher
        /// of whichever thread built the object. ReadSpoolItems marshals list changes through it.
        /// </summary>
        protected Dispatcher Dispatcher { get; private set; }

        /// <summary>
        /// Each column visibility property below reads and writes straight through to the
        /// ColumnFilterSettings object passed in, then raises its own change notification so the
        /// bound column updates.
        /// </summary>
        public bool IsSpoolTemplateColumnVisible
        {
            get
            {
                return ColumnFilterSettings.IsSpoolTemplateColumnVisible;
            }

            set
            {
                ColumnFilterSettings.IsSpoolTemplateColumnVisible = value;
                NotifyPropertyChanged(nameof(IsSpoolTemplateColumnVisible));
            }
        }
        public bool IsAreaColumnVisible
        {
            get
            {
                return ColumnFilterSettings.IsAreaColumnVisible;
            }

            set
            {
                ColumnFilterSettings.IsAreaColumnVisible = value;
                NotifyPropertyChanged(nameof(IsAreaColumnVisible));
            }
        }
        public bool IsHasSheetColumnVisible
        {
            get
            {
                return ColumnFilterSettings.IsHasSheetColumnVisible;
            }

            set
            {
                ColumnFilterSettings.IsHasSheetColumnVisible = value;
                NotifyPropertyChanged(nameof(IsHasSheetColumnVisible));
            }
        }
        /// <summary>
        /// The grouping flag lives in Settings. The setter stores it first because ToggleGrouping
        /// reads it back through the getter, and the view is refreshed after the notification so
        /// the grouping is applied to the rows.
        /// </summary>
        public bool IsGroupingToggled
        {
            get { return Settings.IsGroupingToggled; }
            set
            {
                Settings.IsGroupingToggled = value;
                ToggleGrouping();
                NotifyPropertyChanged(nameof(IsGroupingToggled), () => SpoolsView.Refresh());
            }
        }
        public bool IsHasPdfColumnVisible
        {
            get
            {
                return ColumnFilterSettings.IsHasPdfColumnVisible;
            }

            set
            {
                ColumnFilterSettings.IsHasPdfColumnVisible = value;
                NotifyPropertyChanged(nameof(IsHasPdfColumnVisible));
            }
        }
        public bool IsPdfPathColumnVisible
        {
            get
            {
                return ColumnFilterSettings.IsPdfPathColumnVisible;
            }

            set
            {
                ColumnFilterSettings.IsPdfPathColumnVisible = value;
                NotifyPropertyChanged(nameof(IsPdfPathColumnVisible));
            }
        }
        public bool IsMAJPathColumnVisible
        {
            get
            {
                return ColumnFilterSettings.IsMAJPathColumnVisible;
            }

            set
            {
                ColumnFilterSettings.IsMAJPathColumnVisible = value;
                NotifyPropertyChanged(nameof(IsMAJPathColumnVisible));
            }
        }
        public bool IsDueDateColumnVisible
        {
            get
            {
                return ColumnFilterSettings.IsDueDateColumnVisible;
            }

            set
            {
                ColumnFilterSettings.IsDueDateColumnVisible = value;
                NotifyPropertyChanged(nameof(IsDueDateColumnVisible));
            }
        }

        public bool IsFabCompletedOnColumnVisible
        {
            get
            {
                return ColumnFilterSettings.IsFabCompletedOnColumnVisible;
            }

            set
            {
                ColumnFilterSettings.IsFabCompletedOnColumnVisible = value;
                NotifyPropertyChanged(nameof(IsFabCompletedOnColumnVisible));
            }
        }

        public bool IsFpBudgetColumnVisible
        {
            get
            {
                return ColumnFilterSettings.IsFpBudgetColumnVisible;
            }

            set
            {
                ColumnFilterSettings.IsFpBudgetColumnVisible = value;
                NotifyPropertyChanged(nameof(IsFpBudgetColumnVisible));
            }
        }

        public bool IsHoursLeftColumnVisible
        {
            get
            {
                return ColumnFilterSettings.IsHoursLeftColumnVisible;
            }

            set
            {
                ColumnFilterSettings.IsHoursLeftColumnVisible = value;
                NotifyPropertyChanged(nameof(IsHoursLeftColumnVisible));
            }
        }
        public bool IsEstimatedHoursColumnVisible
        {
            get
            {
                return ColumnFilterSettings.IsEstimatedHoursColumnVisible;
            }

            set
            {
                ColumnFilterSettings.IsEstimatedHoursColumnVisible = value;
                NotifyPropertyChanged(nameof(IsEstimatedHoursColumnVisible));
            }
        }
        public bool IsWorkItemsColumnVisible
        {
            get
            {
                return ColumnFilterSettings.IsWorkItemsColumnVisible;
            }

            set
            {
                ColumnFilterSettings.IsWorkItemsColumnVisible = value;
                NotifyPropertyChanged(nameof(IsWorkItemsColumnVisible));
            }
        }

        public bool IsPrintSettingsColumnVisible
        {
            get
            {
                // The column is shown only when the user has it switched on and the derived class
                // reports that export is available. The setter stores the raw choice unchanged.
                return ColumnFilterSettings.IsPrintSettingsColumnVisible && IsExportAvaliable;
            }

            set
            {
                ColumnFilterSettings.IsPrintSettingsColumnVisible = value;
                NotifyPropertyChanged(nameof(IsPrintSettingsColumnVisible));
            }
        }

        public bool IsUploadedDateTimeColumnVisible
        {
            get
            {
                return ColumnFilterSettings.IsUploadedDateTimeColumnVisible;
            }

            set
            {
                ColumnFilterSettings.IsUploadedDateTimeColumnVisible = value;
                NotifyPropertyChanged(nameof(IsUploadedDateTimeColumnVisible));
            }
        }

        public bool IsServerStatusColumnVisible
        {
            get
            {
                return ColumnFilterSettings.IsServerStatusColumnVisible;
            }

            set
            {
                ColumnFilterSettings.IsServerStatusColumnVisible = value;
                NotifyPropertyChanged(nameof(IsServerStatusColumnVisible));
            }
        }

        public bool IsWorkFlowColumnVisible
        {
            get
            {
                return ColumnFilterSettings.IsWorkFlowColumnVisible;
            }

            set
            {
                ColumnFilterSettings.IsWorkFlowColumnVisible = value;
                NotifyPropertyChanged(nameof(IsWorkFlowColumnVisible));
            }
        }
        public bool IsPercentCompleteColumnVisible
        {
            get
            {
                return ColumnFilterSettings.IsPercentCompleteColumnVisible;
            }

            set
            {
                ColumnFilterSettings.IsPercentCompleteColumnVisible = value;
                NotifyPropertyChanged(nameof(IsPercentCompleteColumnVisible));
            }
        }

        /// <summary>
        /// True when at least one column filter holds selected values. ApplyFilter removes entries
        /// whose selection is empty, so normally any entry counts.
        /// </summary>
        public bool IsFilterApplied => Filters.Any(f => f.Value.Any());

        /// <summary>
        /// The backing fields start as true, so export is active until a derived class or binding
        /// turns it off.
        /// </summary>
        public bool IsExportActive
        {
            get
            {
                return _isExportActive;
            }
            set
            {
                _isExportActive = value;
                NotifyPropertyChanged(nameof(IsExportActive));
            }
        }

        public bool IsExportMAJActive
        {
            get
            {
                return _isExportMAJActive;
            }
            set
            {
                _isExportMAJActive = value;
                NotifyPropertyChanged(nameof(IsExportMAJActive));
            }
        }
        /// <summary>
        /// Lets the view tell "no rows because of filters" apart from "no data at all": true only
        /// when the filtered view is empty and at least one column filter is set.
        /// </summary>
        public bool IsDataGridEmptyAfterFiterApplied => IsSpoolsViewEmpty && IsFilterApplied;

        public IDictionary<FilterLineItem, IEnumerable<FilterListItem>> Filters { get; private set; }
        /// <summary>
        /// Returns a new list of the filtered columns on each read.
        /// </summary>
        public IList<FilterLineItem> AppliedFilters => Filters.Keys.ToList();

        /// <summary>
        /// Each filter collection property below builds a new ListCollectionView from the current
        /// spools every time it is read, so re-raising its change notification is enough to refresh
        /// the pop-up values. Distinct removes repeated values only as far as FilterListItem
        /// equality treats them as the same.
        /// </summary>
        public ListCollectionView PackageFilterCollection
        {
            get
            {
                var _listCollection = new ListCollectionView(Spools.Select(s => getPackageFilterItem(s.PackageName, s.IsPackageValid)).Distinct().ToList());
                // Sorting on IsValid descending puts valid packages first, so the "<No Package
                // Assigned>" entry, which is built as invalid, sinks to the bottom.
                _listCollection.SortDescriptions.Add(new SortDescription(nameof(FilterListItem.IsValid), ListSortDirection.Descending));
                _listCollection.SortDescriptions.Add(new SortDescription(nameof(FilterListItem.SortValue), ListSortDirection.Ascending));
                return _listCollection;
            }
        }
        public ListCollectionView SpoolTemplateFilterCollection
        {
            get
            {
                var _listCollection = new ListCollectionView(Spools.Select(s => getStringFilterItem(s.SettingsPathName)).Distinct().ToList());
                _listCollection.SortDescriptions.Add(new SortDescription(nameof(FilterListItem.DisplayName), ListSortDirection.Ascending));
                return _listCollection;
            }
        }
        public ListCollectionView AreaFilterCollection
        {
            get
            {
                var _listCollection = new ListCollectionView(Spools.Select(s => getStringFilterItem(s.Area)).Distinct().ToList());
                _listCollection.SortDescriptions.Add(new SortDescription(nameof(FilterListItem.SortValue), ListSortDirection.Ascending));
                return _listCollection;
            }
        }
        public ListCollectionView HasSheetFilterCollection
        {
            get
            {
                // The filter item value is the bool itself, which is what the bool branch of
                // spoolMatchFilters compares against.
                var _listCollection = new ListCollectionView(Spools.Select(s => new FilterListItem(s.HasSheet, s.HasSheet ? "Has sheet" : "Doesn't have sheet")).Distinct().ToList());
                _listCollection.SortDescriptions.Add(new SortDescription(nameof(FilterListItem.DisplayName), ListSortDirection.Ascending));
                return _listCollection;
            }
        }
        public ListCollectionView HasPdfFilterCollection
        {
            get
            {
                var _listCollection = new ListCollectionView(Spools.Select(s => new FilterListItem(s.HasPdf, s.HasPdf ? "Has PDF" : "Doesn't have PDF")).Distinct().ToList());
                _listCollection.SortDescriptions.Add(new SortDescription(nameof(FilterListItem.DisplayName), ListSortDirection.Ascending));
                return _listCollection;
            }
        }
        public ListCollectionView PrintSettingFilterCollection
        {
            get
            {
                var _listCollection = new ListCollectionView(Spools.Select(s => getStringFilterItem(s.PrintSetting)).Distinct().ToList());
                _listCollection.SortDescriptions.Add(new SortDescription(nameof(FilterListItem.DisplayName), ListSortDirection.Ascending));
                return _listCollection;
            }
        }
        public ListCollectionView UploadedTimeFilterCollection
        {
            get
            {
                // Date items carry a DateTime value at day precision, and spoolMatchFilters
                // compares UploadedDateTime against it.
                var _listCollection = new ListCollectionView(Spools.Select(s => getDateFilterItem(s.UploadedDateTime)).Distinct().ToList());
                _listCollection.SortDescriptions.Add(new SortDescription(nameof(FilterListItem.DisplayName), ListSortDirection.Ascending));
                return _listCollection;
            }
        }
        public ListCollectionView StatusFilterCollection
        {
            get
            {
                var _listCollection = new ListCollectionView(Spools.Select(s => getStringFilterItem(s.ServerStatus)).Distinct().ToList());
                _listCollection.SortDescriptions.Add(new SortDescription(nameof(FilterListItem.DisplayName), ListSortDirection.Ascending));
                return _listCollection;
            }
        }
        public ListCollectionView WorkFlowFilterCollection
        {
            get
            {
                var _listCollection = new ListCollectionView(Spools.Select(s => getStringFilterItem(s.WorkFlow)).Distinct().ToList());
                _listCollection.SortDescriptions.Add(new SortDescription(nameof(FilterListItem.DisplayName), ListSortDirection.Ascending));
                return _listCollection;
            }
        }
        public ListCollectionView FPBudgetFilterCollection
        {
            get
            {
                var _listCollection = new ListCollectionView(Spools.Select(s => getStringFilterItem(s.FpBudget)).Distinct().ToList());
                _listCollection.SortDescriptions.Add(new SortDescription(nameof(FilterListItem.DisplayName), ListSortDirection.Ascending));
                return _listCollection;
            }
        }
        public ListCollectionView DueDateFilterCollection
        {
            get
            {
                var _listCollection = new ListCollectionView(Spools.Select(s => getStringFilterItem(s.DueDate)).Distinct().ToList());
                _listCollection.SortDescriptions.Add(new SortDescription(nameof(FilterListItem.DisplayName), ListSortDirection.Ascending));
                return _listCollection;
            }
        }
        public ListCollectionView FabCompletedOnFilterCollection
        {
            get
            {
                var _listCollection = new ListCollectionView(Spools.Select(s => getStringFilterItem(s.FabCompletedOn)).Distinct().ToList());
                _listCollection.SortDescriptions.Add(new SortDescription(nameof(FilterListItem.DisplayName), ListSortDirection.Ascending));
                return _listCollection;
            }
        }
        public ListCollectionView HoursLeftFilterCollection
        {
            get
            {
                var _listCollection = new ListCollectionView(Spools.Select(s => getStringFilterItem(s.HoursLeft)).Distinct().ToList());
                _listCollection.SortDescriptions.Add(new SortDescription(nameof(FilterListItem.DisplayName), ListSortDirection.Ascending));
                return _listCollection;
            }
        }
        public ListCollectionView EstimatedHoursFilterCollection
        {
            get
            {
                var _listCollection = new ListCollectionView(Spools.Select(s => getStringFilterItem(s.EstimatedTimeLeft)).Distinct().ToList());
                _listCollection.SortDescriptions.Add(new SortDescription(nameof(FilterListItem.DisplayName), ListSortDirection.Ascending));
                return _listCollection;
            }
        }
        public ListCollectionView WorkItemsFilterCollection
        {
            get
            {
                // The count is turned into a string before building the item, so this pop-up's
                // values are strings.
                var _listCollection = new ListCollectionView(Spools.Select(s => getStringFilterItem(s.WorkItemsCount.ToString())).Distinct().ToList());
                _listCollection.SortDescriptions.Add(new SortDescription(nameof(FilterListItem.DisplayName), ListSortDirection.Ascending));
                return _listCollection;
            }
        }
        public ListCollectionView CompleteFilterCollection
        {
            get
            {
                var _listCollection = new ListCollectionView(Spools.Select(s => getStringFilterItem(s.PercentComplete)).Distinct().ToList());
                _listCollection.SortDescriptions.Add(new SortDescription(nameof(FilterListItem.DisplayName), ListSortDirection.Ascending));
                return _listCollection;
            }
        }
        /// <summary>
        /// Starts as a default instance, but the constructor replaces it with the settings
        /// argument.
        /// </summary>
        public SpoolManagerSettings Settings { get; } = new SpoolManagerSettings();

        protected bool _isExportActive = true;
        protected bool _isExportMAJActive = true;

        /// <summary>
        /// Order matters here. The list and its default view must exist before sorting and
        /// filtering are set on the view. SelectedOnly is set through the abstract setter, so the
        /// derived override runs before the derived class's own constructor body. ToggleGrouping
        /// runs last because it reads IsGroupingToggled from the Settings object that is assigned
        /// just before it.
        /// </summary>
        public SpoolManagerDataModel(SpoolManagerSettings settings, ColumnFilterSettings columnFilterSettings, ExportMAJSettings exportMAJSettings)
        {
            _spools = new List<AssemblyDataModel>();

            _spoolsView = CollectionViewSource.GetDefaultView(_spools);

            // With the default arguments this installs only the IsPackageValid descending sort, so
            // rows with a valid package come first.
            SortSpoolsView();

            Dispatcher = Dispatcher.CurrentDispatcher;

            IsDataAlreadyLoaded = false;

            SelectedOnly = true;
            SelectedOnlyEnabled = false;

            ApplyFilters();

            CurrentPackages = new List<CheckBoxPackageViewModel>();
            CurrentPackagesView = CollectionViewSource.GetDefaultView(CurrentPackages);

            Filters = new Dictionary<FilterLineItem, IEnumerable<FilterListItem>>();
            // The list starts with a "<Default>" entry.
            PrintSettings = new ObservableCollection<string>() { "<Default>" };
            SpecialSelectionActionMap = new Dictionary<string, Func<(bool Success, SettingsPath_View Data)>>()
            {
                [SettingsPath_View.CreateNew] = CreateNewSettings,
                [SettingsPath_View.OpenExisting] = openExistingSettings,
                [SettingsPath_View.AlwaysAsk] = () => (true, SettingsPath_View.AlwaysAsk),
            };

            Settings = settings;
            ExportMAJSettings = exportMAJSettings;
            ColumnFilterSettings = columnFilterSettings;

            ToggleGrouping();
        }

        /// <summary>
        /// Operations the derived manager must supply. The virtual ones with empty bodies do
        /// nothing unless a derived class overrides them.
        /// </summary>
        public abstract void FetchData();
        public abstract void RefreshData();
        public abstract void SelectInModel();
        public virtual void OpenSelectedPdfs() { }
        public abstract void OpenSelectedSheets();
        public abstract void CreatePackage();
        public abstract void SetPackageData(IEnumerable<AssemblyDataModel> spools, string packageName, string packageId);
        public virtual void AddPdfForSelectedSpools() { }
        public virtual void AddMAJForSelectedSpools() { }
        public virtual void ExportSelectedSheets(Window window) { }
        public virtual void ExportMAJs(Window window) { }
        public virtual void UploadSelectedSheets() { }
        public abstract void SelectionChanged();
        public abstract void BulkRename(string newName);
        public abstract void RenameSelectedAssembliesBySelectionOrder(string suggestedName);
        public abstract int UpdateSheets(bool deleteAndRecreate, IEnumerable<AssemblyDataModel> assembliesToUpdate);

        public abstract (bool Success, SettingsPath_View Data) CreateNewSettings();
        public abstract (bool Success, SettingsPath_View Data) ModifySettings(string path);
        public abstract (bool Success, SettingsPath_View Data) AskUserForSettings();
        public abstract void InitializeSpoolData(SelectionScopeVM scope);
        public abstract void Window_Closing(object sender, CancelEventArgs e);
        public virtual void UpdatePrintSetting(AssemblyDataModel assemblyDataModel, string settingName)
        {
            assemblyDataModel.PrintSetting = settingName;
        }

        /// <summary>
        /// Records or clears one column's filter, then re-filters the view. An empty selection
        /// removes that column's entry instead of storing an empty list, which keeps
        /// IsFilterApplied meaningful. A new FilterLineItem is built for each call, so finding the
        /// existing entry depends on FilterLineItem equality over its property and column names.
        /// </summary>
        public void ApplyFilter(string propertyName, string columnName, IEnumerable<FilterListItem> filterSelectedItems)
        {
            var _lineItem = new FilterLineItem(propertyName, columnName);
            if (filterSelectedItems.Any())
            {
                if (Filters.ContainsKey(_lineItem))
                    Filters[_lineItem] = filterSelectedItems;
                else
                    Filters.Add(_lineItem, filterSelectedItems);
            }
            else
            {
                if (Filters.ContainsKey(_lineItem))
                    Filters.Remove(_lineItem);
            }
            ApplyFilters();
        }
        
        /// <summary>
        /// Re-installs the view filter, then notifies the filter-dependent flags so the
        /// applied-filter list and the empty-grid message update together.
        /// </summary>
        public void ApplyFilters()
        {
            applySpoolsFiltration();

            NotifyPropertyChanged(nameof(AppliedFilters));
            NotifyPropertyChanged(nameof(IsSpoolsViewEmpty));
            NotifyPropertyChanged(nameof(IsFilterApplied));

            NotifyPropertyChanged(nameof(IsDataGridEmptyAfterFiterApplied));
        }
        /// <summary>
        /// Any pending grid edit is committed first, so the values being edited are in the spool
        /// objects. Then every public property whose type is exactly ListCollectionView, including
        /// any a derived class declares, is re-announced by reflection, and the filter pop-ups
        /// rebuild their value lists.
        /// </summary>
        public void UpdateFilters()
        {
            CommitViewChanges();

            foreach (var _filterViewPropertyInfo in GetType().GetProperties().Where(p => p.PropertyType == typeof(ListCollectionView)))
                NotifyPropertyChanged(_filterViewPropertyInfo.Name);
        }

        /// <summary>
        /// These properties are computed on read and raise no notifications of their own, so after
        /// the list is filled they are re-announced together, followed by a rebuild of the filter
        /// value lists.
        /// </summary>
        public void UpdateAfterDataLoaded()
        {
            NotifyPropertyChanged(nameof(IsSpoolsViewEmpty));
            NotifyPropertyChanged(nameof(AnySpoolSelected));
            NotifyPropertyChanged(nameof(AnySpoolRowSelected));
            NotifyPropertyChanged(nameof(SelectedSpoolsCount));
            NotifyPropertyChanged(nameof(AnySpoolSelectedHasSheet));
            NotifyPropertyChanged(nameof(AnySpoolSelectedReadyToUpload));
            NotifyPropertyChanged(nameof(SettingsPaths));
            NotifyPropertyChanged(nameof(SeveralSpoolRowSelected));

            UpdateFilters();
        }

        /// <summary>
        /// The direction passed in is treated as the current one and flipped. Ascending yields
        /// Descending, Descending yields Ascending, and null yields Descending. The new direction
        /// is returned so the caller can pass it back on the next click. IsPackageValid descending
        /// always stays the first sort key. A SpoolName request is handled by installing
        /// MultipleAssemblyDataModelComparer as the custom sort instead of adding a sort
        /// description. DeferRefresh makes the view re-sort only once, when the block ends.
        /// </summary>
        public ListSortDirection SortSpoolsView(ListSortDirection? sortDirection = ListSortDirection.Ascending, params string[] propertyNames)
        {
            ListSortDirection _sortDirection = sortDirection == null ? ListSortDirection.Descending : sortDirection == ListSortDirection.Ascending ? ListSortDirection.Descending : ListSortDirection.Ascending;
            using (SpoolsView.DeferRefresh())
            {
                SpoolsView.SortDescriptions.Clear();
                SpoolsView.SortDescriptions.Add(new SortDescription(nameof(AssemblyDataModel.IsPackageValid), ListSortDirection.Descending));
                foreach (var _propertyName in propertyNames)
                {
                    if (_propertyName == nameof(AssemblyDataModel.SpoolName))
                        (SpoolsView as ListCollectionView).CustomSort = new MultipleAssemblyDataModelComparer(_sortDirection);
                    else
                        SpoolsView.SortDescriptions.Add(new SortDescription(_propertyName, _sortDirection));
                }

            }
            return _sortDirection;
        }

        /// <summary>
        /// Clearing and adding both go through the dispatcher captured in the constructor, so the
        /// list behind the bound view is changed on that thread while the scope read may run
        /// elsewhere. With no SelectionScope the list is just left empty.
        /// </summary>
        protected void ReadSpoolItems()
        {

            Dispatcher.Invoke(() => _spools.Clear());

            if (this.SelectionScope != null)
            {
                // Selected spools are moved to the front. OrderByDescending is a stable sort, so
                // rows keep the order ReadSpoolItemsByScope gave within the selected and
                // unselected groups.
                IOrderedEnumerable<AssemblyDataModel> _spoolItems = ReadSpoolItemsByScope(this.SelectionScope).OrderByDescending(x => x.Selected);

                if (_spoolItems.Any())
                    Dispatcher.Invoke(() => _spools.AddRange(_spoolItems));
            }
        }
        protected void CommitViewChanges()
        {
            ((IEditableCollectionView)_spoolsView).CommitEdit();
        }
        /// <summary>
        /// Assigning a new predicate makes the view re-run it over every item. The predicate reads
        /// SearchText and Filters when it runs, not when it is assigned. Items that are not
        /// AssemblyDataModel always pass.
        /// </summary>
        private void applySpoolsFiltration()
        {
            _spoolsView.Filter = _viewItem =>
            {
                var _item = _viewItem as AssemblyDataModel;
                if (_item == null) return true;
                return spoolMatchSearch(_item) && spoolMatchFilters(_item);
            };
            NotifyPropertyChanged(nameof(IsSpoolsViewEmpty));
        }

        /// <summary>
        /// An empty or null search text matches every spool. Otherwise the name must contain the
        /// text, ignoring case, under invariant culture rules.
        /// </summary>
        private bool spoolMatchSearch(AssemblyDataModel spool)
        {
            if (string.IsNullOrEmpty(SearchText))
                return true;

            return spool.SpoolName.Contains(SearchText, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Combines the column filters with AND across columns and OR within a column. A spool
        /// passes a column if its value matches any selected item, and it must pass every column
        /// that has selections. A filter whose property name is not a public instance property of
        /// the spool is ignored.
        /// </summary>
        private bool spoolMatchFilters(AssemblyDataModel spool)
        {
            var _result = true;

            var _propertyInfos = spool.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
            foreach (var _filter in Filters)
            {
                var _property = _propertyInfos.FirstOrDefault(p => p.Name == _filter.Key.PropertyName);
                if (_property != null && _filter.Value.Any())
                {
                    var _propertyValue = _property.GetValue(spool);

                    // A blank spool value, either null or a whitespace string, passes when the
                    // user picked the blank item. getStringFilterItem builds that item with a null
                    // value for "<Not Set>". The match leaves the result unchanged and moves on to
                    // the next column.
                    if ((_propertyValue == null || (_property.PropertyType == typeof(string) && string.IsNullOrWhiteSpace(_propertyValue as string))) &&
                        _filter.Value.Any(f => f.Value == null || (f.Value.GetType() == typeof(string) && string.IsNullOrWhiteSpace(f.Value as string))))
                    {
                        _result &= true;
                        continue;
                    }
                    else if ((_property.Name == nameof(AssemblyDataModel.UploadedDateTime) && _property.PropertyType == typeof(string)))
                    {
                        var _dateTimeString = _propertyValue as string;

                        var _convertedDateTimeString = string.IsNullOrWhiteSpace(_dateTimeString) ? default(DateTime) : DateTime.Parse(_dateTimeString);
                        var _date = _convertedDateTimeString.Date;

                        _result = _result && _filter.Value.Any(f => (DateTime)f.Value == _date);
                    }
                    else if (_propertyValue != null && _propertyValue is bool && _filter.Value.All(p => p.Value is bool))
                    {
                        _result = _result && _filter.Value.Any(f => (bool)f.Value == (bool)_propertyValue);
                    }
                    else
                    {
                        // Other values must equal a selected item's value through Equals on the
                        // item's value, so the item value and the property value need the same
                        // type to match.
                        _result = _result && _filter.Value.Any(f => f.Value != null && f.Value.Equals(_propertyValue));
                    }
                }
            }
            return _result;
        }

        /// <summary>
        /// Supplies the spool rows for a scope; ReadSpoolItems orders the result and moves it into
        /// the list.
        /// </summary>
        protected abstract List<AssemblyDataModel> ReadSpoolItemsByScope(SelectionScopeVM scope);

        /// <summary>
        /// Shows a Windows Forms file dialog for an existing XML settings file. Cancelling returns
        /// false with an empty path, and OK returns true with the chosen file name. The starting
        /// file name comes from the SpoolSheetSettings description, or an empty string if that is
        /// null.
        /// </summary>
        private (bool Success, SettingsPath_View Data) openExistingSettings()
        {
            var _fileDilalog = new System.Windows.Forms.OpenFileDialog()
            {
                Title = "Save Settings",
                Filter = "Settings files (*.xml)|*.xml|All files (*.*)|*.*",
                DefaultExt = "xml",
                FileName = SettingsType.SpoolSheetSettings.GetDescription() ?? "",
            };

            if (_fileDilalog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                return (false, new SettingsPath_View(""));

            return (true, new SettingsPath_View(_fileDilalog.FileName));
        }

        /// <summary>
        /// A blank name or the literal "&lt;No Package Assigned&gt;" becomes an invalid item shown
        /// as "&lt;No Package Assigned&gt;". It keeps the original value so it can still be matched
        /// against the spool's property.
        /// </summary>
        private FilterListItem getPackageFilterItem(string propertyValue, bool isValid) =>
            string.IsNullOrWhiteSpace(propertyValue) || propertyValue == "<No Package Assigned>" ? new FilterListItem(propertyValue, "<No Package Assigned>", isValid: false) : new FilterListItem(propertyValue, isValid);

        /// <summary>
        /// Blank strings map to a null-valued "&lt;Not Set&gt;" item; spoolMatchFilters treats a
        /// null item value as matching blank spool values.
        /// </summary>
        private FilterListItem getStringFilterItem(string propertyValue) => string.IsNullOrWhiteSpace(propertyValue) ? new FilterListItem(null, "<Not Set>", isValid: true) : new FilterListItem(propertyValue, isValid: true);
        /// <summary>
        /// Dates are reduced to their day part and shown in short date form, so several times on
        /// the same day collapse into one entry when FilterListItem equality compares values. Blank
        /// strings map to default(DateTime).
        /// </summary>
        private FilterListItem getDateFilterItem(string propertyValue) => string.IsNullOrWhiteSpace(propertyValue) ? new FilterListItem(default(DateTime), "<Not Set>", isValid: true) : new FilterListItem(DateTime.Parse(propertyValue).Date, DateTime.Parse(propertyValue).Date.ToShortDateString(), isValid: true);

        /// <summary>
        /// Groups rows by PackageName when grouping is on and removes all grouping when it is off.
        /// Each call with grouping on adds another group description.
        /// </summary>
        private void ToggleGrouping()
        {
            if (IsGroupingToggled)
                _spoolsView.GroupDescriptions.Add(new PropertyGroupDescription(nameof(AssemblyDataModel.PackageName)));
            else
                _spoolsView.GroupDescriptions.Clear();
        }
    }
}
