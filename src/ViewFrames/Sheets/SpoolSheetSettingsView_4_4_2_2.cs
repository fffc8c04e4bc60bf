/*
 * Backs the spool sheet settings dialog. The constructor reads the document's view templates once
 * into sorted name lists, builds an editable wrapper for each view creation setting, then loads
 * the title block names and parameter maps. The scalar properties read and write the settings
 * object directly. Unset schedule templates are shown as "<None>", and the title block bounds are
 * converted between text and nullable numbers in the current culture. The view setting wrapper
 * collections change only through the Add and Remove methods. GetSettings returns the same object
 * that every setter wrote into.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using Autodesk.Revit.DB;
using BradeLia.ViewModels;
using ObroLix.HELPERS.Families;
using ObroLix.MvvmFramework.Bindings;
using ObroLix.Spools.Views;
using Tags.UI.ViewModel;
using ViewFrames_Revit.Sheets;
using ViewFrames_Revit.Views;

namespace ViewFrames.Sheets
{
    /// <summary>
    /// Spool sheet settings being edited in the DIY spool sheet dialog: the title block (custom or
    /// by size), its area as text, its parameter maps, the view settings with the view templates
    /// they can use, the schedules' templates and the tag rules; edits write through to the settings.
    /// </summary>
    internal class SpoolSheetSettingsView_4_4_2_2 : IViewModel
    {
        private readonly SpoolSheetSettings _settings;

        public SpoolSheetSettingsView_4_4_2_2(SpoolSheetSettings settings, Document doc)
        {
            // A null settings object is replaced by a default one, so every getter below has
            // something to read.
            _settings = settings ?? new SpoolSheetSettings();
            // Templates are collected once per construction, so templates created while the dialog
            // is open do not appear in the lists.
            List<View> templates = new FilteredElementCollector(doc).OfClass(typeof(View)).Cast<View>().Where(v => v.IsTemplate).ToList();
            // Names of one view type's templates, sorted, with "<None>" first so that no template
            // can be picked. For Section templates "B" and "A" this gives ["<None>", "A", "B"].
            List<string> names(ViewType type) => templates.Where(v => v.ViewType == type).Select(v => v.Name).OrderBy(n => n).Prepend("<None>").ToList();
            View3DTemplateNames = names(ViewType.ThreeD);
            ViewPlanTemplateNames = names(ViewType.FloorPlan);
            ViewSectionTemplateNames = names(ViewType.Section);
            ScheduleTemplateNames = names(ViewType.Schedule);
            // Each wrapper receives the document, its own setting and the shared name list for its
            // view type; plan and elevation wrappers below get their lists the same way.
            IsometricViewSettingViews = new ObservableCollection<ViewCreationIsometricSettingView>(_settings.IsometricViewSettings.Select(s => new ViewCreationIsometricSettingView(doc, s, View3DTemplateNames)));
            PlanViewSettingViews = new ObservableCollection<ViewCreationPlanSettingView>(_settings.PlanViewSettings.Select(s => new ViewCreationPlanSettingView(doc, s, ViewPlanTemplateNames)));
            ElevationViewSettingViews = new ObservableCollection<ViewCreationElevationSettingView>(_settings.ElevationViewSettings.Select(s => new ViewCreationElevationSettingView(doc, s, ViewSectionTemplateNames)));
            // These run last, after the template lists exist. Both refresh methods also raise
            // change notifications for the lists they replace.
            RefreshTitleblockFullNames(doc);
            RefreshParameterMaps();
        }

        public SpoolSheetSettings GetSettings() => _settings;

        public List<string> View3DTemplateNames { get; }
        public List<string> ViewPlanTemplateNames { get; }
        public List<string> ViewSectionTemplateNames { get; }
        public List<string> ScheduleTemplateNames { get; }
        public List<string> TitleblockFullNames { get; private set; }
        public List<string> TitleblockParameterNamesDisplay { get; set; } = new List<string>();
        public List<SpoolSheetParameterMapView> ParameterMapViews { get; set; }

        public ObservableCollection<ViewCreationIsometricSettingView> IsometricViewSettingViews { get; }
        public ObservableCollection<ViewCreationPlanSettingView> PlanViewSettingViews { get; }
        public ObservableCollection<ViewCreationElevationSettingView> ElevationViewSettingViews { get; }

        /// <summary>
        /// The tag rule view models are kept in the base class's property store through Get and
        /// SetNotify, not in _settings. The constructor never assigns them, so they are set from
        /// outside.
        /// </summary>
        public SpoolSheetTagRule_ViewModel CutTagRule { get => Get<SpoolSheetTagRule_ViewModel>(); set => SetNotify(value); }
        public SpoolSheetTagRule_ViewModel MaterialTagRule { get => Get<SpoolSheetTagRule_ViewModel>(); set => SetNotify(value); }
        public SpoolSheetTagRule_ViewModel JointTagRule { get => Get<SpoolSheetTagRule_ViewModel>(); set => SetNotify(value); }
        public SpoolSheetTagRule_ViewModel SizeTagRule { get => Get<SpoolSheetTagRule_ViewModel>(); set => SetNotify(value); }
        public SpoolSheetTagRule_ViewModel ContinuationTagRule { get => Get<SpoolSheetTagRule_ViewModel>(); set => SetNotify(value); }
        public QuickTag_ViewModel QuickTagViewModel { get => Get<QuickTag_ViewModel>(); set => SetNotify(value); }

        public bool LoadCustomTitleblock { get => _settings.LoadCustomTitleblock; set => NotifyPropertyChanged(() => _settings.LoadCustomTitleblock = value); }
        public string TitleblockName { get => _settings.TitleblockName; set => NotifyPropertyChanged(() => _settings.TitleblockName = value); }

        /// <summary> The custom title block's family and type, from its full name; null when none is named. </summary>
        public FamilySymbolMap TitleblockMap
        {
            get
            {
                // A null or empty title block name yields no map at all, rather than a map with
                // empty names.
                if (string.IsNullOrEmpty(_settings.TitleblockName)) return null;
                // The stored full name is split back into family and type names by the same helper
                // that builds full names elsewhere.
                BIMProFamilyName.GetSplitName(_settings.TitleblockName, out string familyName, out string symbolName);
                return new FamilySymbolMap { FamilyName = familyName, SymbolName = symbolName };
            }
        }
        public string LogoFilePath { get => _settings.LogoFilePath; set => NotifyPropertyChanged(() => _settings.LogoFilePath = value); }
        /// <summary>
        /// A null template name is shown as "&lt;None&gt;". Choosing "&lt;None&gt;" stores that
        /// literal string, not null.
        /// </summary>
        public string BomViewTemplateName { get => _settings.BomViewTemplateName ?? "<None>"; set => NotifyPropertyChanged(() => _settings.BomViewTemplateName = value); }
        public string CutListViewTemplateName { get => _settings.CutListViewTemplateName ?? "<None>"; set => NotifyPropertyChanged(() => _settings.CutListViewTemplateName = value); }
        public string JointTrackingViewTemplateName { get => _settings.JointTrackingViewTemplateName ?? "<None>"; set => NotifyPropertyChanged(() => _settings.JointTrackingViewTemplateName = value); }

        /// <summary> The title block area as the text boxes show it; text that is no number clears the bound. </summary>
        public string TitleblockMinX { get => text(_settings.TitleblockMinX); set => NotifyPropertyChanged(() => _settings.TitleblockMinX = number(value)); }
        public string TitleblockMinY { get => text(_settings.TitleblockMinY); set => NotifyPropertyChanged(() => _settings.TitleblockMinY = number(value)); }
        public string TitleblockMaxX { get => text(_settings.TitleblockMaxX); set => NotifyPropertyChanged(() => _settings.TitleblockMaxX = number(value)); }
        public string TitleblockMaxY { get => text(_settings.TitleblockMaxY); set => NotifyPropertyChanged(() => _settings.TitleblockMaxY = number(value)); }

        /// <summary>
        /// Null shows as an empty box. Numbers are formatted in the current culture, so 1.5 shows
        /// as "1,5" where the comma is the decimal separator.
        /// </summary>
        private static string text(double? value) => value?.ToString(CultureInfo.CurrentCulture) ?? string.Empty;
        /// <summary>
        /// Parsing uses NumberStyles.Float, which allows a sign, a decimal point, an exponent and
        /// surrounding spaces but no thousands separators. With en-US, "2.5" gives 2.5, while
        /// "1,000", "abc" and an empty box all give null.
        /// </summary>
        private static double? number(string value) => double.TryParse(value, NumberStyles.Float, CultureInfo.CurrentCulture, out double n) ? n : (double?)null;

        /// <summary> The model's title block types, "Family: Type", sorted. </summary>
        public void RefreshTitleblockFullNames(Document doc)
        {
            // Title block types are turned into full names; Distinct removes repeated names before
            // sorting.
            TitleblockFullNames = new FilteredElementCollector(doc).OfCategory(BuiltInCategory.OST_TitleBlocks).OfType<FamilySymbol>()
                .Select(s => BIMProFamilyName.GetFullName(s.FamilyName, s.Name)).Distinct().OrderBy(n => n).ToList();
            // TitleblockFullNames has a private plain setter, so the change is announced here by
            // name.
            NotifyPropertyChanged(nameof(TitleblockFullNames));
        }

        /// <summary> The title block parameter maps of the settings, sorted. </summary>
        public void RefreshParameterMaps()
        {
            // When the settings have no map list, an empty list is created and stored on the
            // settings first, so maps added later go into the settings' own list. The wrappers are
            // ordered by their own default comparison.
            ParameterMapViews = (_settings.TitleblockParameterMaps ?? (_settings.TitleblockParameterMaps = new List<ParameterMap>())).Select(m => new SpoolSheetParameterMapView(m)).OrderBy(v => v).ToList();
            NotifyPropertyChanged(nameof(ParameterMapViews));
        }

        public void AddIsometricViewSettingView(ViewCreationIsometricSettingView view) => IsometricViewSettingViews.Add(view);
        public void AddPlanViewSettingView(ViewCreationPlanSettingView view) => PlanViewSettingViews.Add(view);
        public void AddElevationViewSettingView(ViewCreationElevationSettingView view) => ElevationViewSettingViews.Add(view);

        /// <summary>
        /// ToList copies the input before removing. Without the copy, passing the collection itself
        /// would change it while it is being enumerated.
        /// </summary>
        public void RemoveIsometricViewSettingViews(IEnumerable<ViewCreationIsometricSettingView> views) => views.ToList().ForEach(v => IsometricViewSettingViews.Remove(v));
        public void RemovePlanViewSettingViews(IEnumerable<ViewCreationPlanSettingView> views) => views.ToList().ForEach(v => PlanViewSettingViews.Remove(v));
        public void RemoveElevationViewSettingViews(IEnumerable<ViewCreationElevationSettingView> views) => views.ToList().ForEach(v => ElevationViewSettingViews.Remove(v));
    }
}
