/*
 * Collects spool map options for a set of assembly instances in a Revit document and hands them
 * back through Settings and Result. The constructor loads saved settings, trying the
 * model-specific file, then the shared default file, then a new object, and builds lookup tables
 * that feed the combo boxes and map their display text back to values. Selection handlers keep the
 * plan-only checkboxes and the template lists in step with the chosen view types. The create
 * handler rebuilds Settings from the controls, rejects a name already used by a view or sheet, and
 * closes with Ok, while the closing handler writes the current Settings to both settings files.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using static ObroLix.HELPERS.Application.FabPro1;
using ObroLix.BRADELIA.WPF.Controls;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Families;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Net.Utilities.StringValidators;
using BradeLia.XMLSettings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ViewFrames_Revit.Views;
using BradeLia.Revit.Utilities;
using Visibility = System.Windows.Visibility;

namespace ObroLix.Spools.UI
{
    /// <summary>
    /// Interaction logic for RunCreateSpoolMapDlg.xaml
    /// </summary>
    public partial class RunCreateSpoolMapDlg
    {
        /// <summary>
        /// Used by the element collectors, and its title names the model-specific settings file.
        /// </summary>
        private Document _doc;
        private List<string> _serviceNames;
        /// <summary>
        /// Static, so every instance shares it, and each constructor rebuilds it before the combo
        /// boxes read it.
        /// </summary>
        private static Dictionary<string, SpoolMapVisibilityOptions> _visibilityOptions; 
        /// <summary>
        /// Keys have the form "FamilyName: TypeName" and are shown as-is in the title block combo
        /// box; each maps to that type's size.
        /// </summary>
        private Dictionary<string, FamilySymbolSize> _titleblockNameSymbolSizes;
        private static Dictionary<string, SpoolMapViewTypeOption> _descriptionViewTypes;
        private static Dictionary<string, ElementId> _levelNameIds;
        /// <summary>
        /// Loaded in the constructor, replaced by the create handler, and written to disk by the
        /// closing handler.
        /// </summary>
        internal SpoolMapSettings Settings;
        /// <summary>
        /// Starts as Cancel and becomes Ok only on a successful create, just before the window
        /// closes.
        /// </summary>
        internal DialogResult Result;

        internal RunCreateSpoolMapDlg(Document doc, List<AssemblyInstance> assemblies)
        {
            BradeLia.Logging.Log.Instance.Debug("RunCreateSpoolMapDlg start");
            // Passing the document title gives the per-model path; the next call passes an empty
            // string for the shared default path.
            string fileName = DocUtils.GetModelOrUserSettingsPathName(BradeLia.XMLSettings.SettingsType.SpoolMapSettings, doc.Title);
            string defaultFileName = DocUtils.GetModelOrUserSettingsPathName(BradeLia.XMLSettings.SettingsType.SpoolMapSettings, string.Empty);
            // A per-model file takes precedence, and the default file is read only when the
            // per-model file is absent.
            if (System.IO.File.Exists(fileName))
            {
                Settings = SpoolMapSettings.DeSerializeFromXml(doc, fileName);
            }
            else if (System.IO.File.Exists(defaultFileName))
            {
                Settings = SpoolMapSettings.DeSerializeFromXml(doc, defaultFileName);
            }
            // Covers neither file existing, and also a null result from deserializing one.
            if (Settings == null)
            {
                Settings = new SpoolMapSettings();
            }

            _doc = doc;
            Result = HELPERS.Application.FabPro1.DialogResult.Cancel;

            var serviceNames = new List<string>();
            foreach (var assembly in assemblies)
            {
                serviceNames.AddRange(SpoolHelpers_Revit.GetAssemblyServices(assembly));
            }
            // Services repeated across assemblies appear once, sorted; for example, assemblies
            // giving ["B","A"] and ["A"] yield ["A","B"].
            _serviceNames = serviceNames.Distinct()
                .OrderBy(pString => pString)
                .ToList();

            _titleblockNameSymbolSizes = new Dictionary<string, FamilySymbolSize>();
            var titleblockSymbols = new FilteredElementCollector(doc).OfClass(typeof(FamilySymbol))
                .OfCategory(BuiltInCategory.OST_TitleBlocks).Cast<FamilySymbol>().ToList();
            foreach (var symbol in titleblockSymbols)
            {
                // Two symbols with the same family and type name would collide on Add, so only the
                // first is kept.
                if (_titleblockNameSymbolSizes.ContainsKey(symbol.FamilyName + ": " + symbol.Name)) continue;
                _titleblockNameSymbolSizes.Add(symbol.FamilyName + ": " + symbol.Name, new FamilySymbolSize(symbol));
            }

            // Each combo box shows these descriptions, and the handlers turn the selected text
            // back into the enum with this dictionary, so the descriptions must be distinct.
            _descriptionViewTypes = new Dictionary<string, SpoolMapViewTypeOption>
            {
                {SpoolMapViewTypeOption.Plan.GetDescription(), SpoolMapViewTypeOption.Plan},
                {SpoolMapViewTypeOption.SEIsometric.GetDescription(), SpoolMapViewTypeOption.SEIsometric},
                {SpoolMapViewTypeOption.SWIsometric.GetDescription(), SpoolMapViewTypeOption.SWIsometric},
                {SpoolMapViewTypeOption.NEIsometric.GetDescription(), SpoolMapViewTypeOption.NEIsometric},
                {SpoolMapViewTypeOption.NWIsometric.GetDescription(), SpoolMapViewTypeOption.NWIsometric},
                {SpoolMapViewTypeOption.NIsometric.GetDescription(), SpoolMapViewTypeOption.NIsometric},
                {SpoolMapViewTypeOption.EIsometric.GetDescription(), SpoolMapViewTypeOption.EIsometric},
                {SpoolMapViewTypeOption.WIsometric.GetDescription(), SpoolMapViewTypeOption.WIsometric},
                {SpoolMapViewTypeOption.SIsometric.GetDescription(), SpoolMapViewTypeOption.SIsometric},
            };

            _levelNameIds = new Dictionary<string, ElementId>();
            var levels = new FilteredElementCollector(doc).OfClass(typeof(Level)).Cast<Level>().ToList();
            foreach (var level in levels)
            {
                _levelNameIds.Add(level.Name, level.Id);
            }

            _visibilityOptions = new Dictionary<string, SpoolMapVisibilityOptions>
            {
                {SpoolMapVisibilityOptions.Hide.GetDescription(), SpoolMapVisibilityOptions.Hide},
                {SpoolMapVisibilityOptions.Halftone.GetDescription(), SpoolMapVisibilityOptions.Halftone},
                {SpoolMapVisibilityOptions.Black.GetDescription(), SpoolMapVisibilityOptions.Black},
            };

            // Must come after all the dictionaries and Settings exist, because the ItemsSource and
            // SelectedIndex assignments below raise handlers that read them.
            InitializeComponent();

            lstServices.ItemsSource = _serviceNames;

            // wait until title block enumeration is done to initialize combobox for title block
            cmbTitleblock.ItemsSource = _titleblockNameSymbolSizes.Keys;
            // Raises the title block handler, which copies the first type's size into Settings.
            cmbTitleblock.SelectedIndex = 0;

            // Both view-type combo boxes share the same key collection.
            cmbDefaultViewType.ItemsSource = cmbSecondViewType.ItemsSource = _descriptionViewTypes.Keys;
            // Each SelectedIndex assignment raises the view-type handler. That handler fills the
            // template list and enables the grid and dimension boxes only for Plan.
            cmbDefaultViewType.SelectedIndex = 0;
            cmbSecondViewType.SelectedIndex = 0;

            cmbDefaultViewVisibility.ItemsSource = cmbSecondViewVisibility.ItemsSource = _visibilityOptions.Keys;
            // Picks the first description, which is Hide, for both visibility boxes.
            cmbDefaultViewVisibility.SelectedIndex = 0;
            cmbSecondViewVisibility.SelectedIndex = 0;

            // Makes the loaded Settings the binding source for the window.
            DataContext = Settings;
            // These lines must run after the view-type selections above. Those selections set the
            // boxes from the first type, and this enables them only for views saved as Plan.
            cbDefaultGridToGrid.IsEnabled = Settings.DefaultView.ViewType == SpoolMapViewTypeOption.Plan;
            cbSecondGridToGrid.IsEnabled = Settings.SecondView.ViewType == SpoolMapViewTypeOption.Plan;
            cbDefaultViewLayoutDimensions.IsEnabled = Settings.DefaultView.ViewType == SpoolMapViewTypeOption.Plan;
            cbSecondViewLayoutDimensions.IsEnabled = Settings.SecondView.ViewType == SpoolMapViewTypeOption.Plan;

            BradeLia.Logging.Log.Instance.Debug("RunCreateSpoolMapDlg end");
        }

        /// <summary>
        /// Both plan-only boxes are enabled only when Plan is chosen. The
        /// template list is rebuilt and reset to "&lt;None&gt;".
        /// </summary>
        private void cmbDefaultViewType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A null selection counts as not Plan; otherwise the displayed description is looked
            // up to get its enum value.
            var isPlan = cmbDefaultViewType.SelectedValue != null && _descriptionViewTypes[cmbDefaultViewType.SelectedValue.ToString()] == SpoolMapViewTypeOption.Plan;
            cbDefaultViewLayoutDimensions.IsEnabled = isPlan;
            cbDefaultGridToGrid.IsEnabled = isPlan;
            // Rebuilt on every change so the list reflects the document's current templates.
            var _viewTemplatesList = getViewTemplatesList();
            cmbDefaultViewTemplate.ItemsSource = _viewTemplatesList.Keys;
            cmbDefaultViewTemplate.SelectedIndex = 0;
        }

        /// <summary>
        /// Mirrors the default view handler for the second view's controls: plan-only boxes are
        /// enabled only for Plan, and the template list is rebuilt and reset to "&lt;None&gt;".
        /// </summary>
        private void cmbSecondViewType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var isPlan = cmbSecondViewType.SelectedValue != null && _descriptionViewTypes[cmbSecondViewType.SelectedValue.ToString()] == SpoolMapViewTypeOption.Plan;
            cbSecondViewLayoutDimensions.IsEnabled = isPlan;
            cbSecondGridToGrid.IsEnabled = isPlan;
            var _viewTemplatesList = getViewTemplatesList();
            cmbSecondViewTemplate.ItemsSource = _viewTemplatesList.Keys;
            cmbSecondViewTemplate.SelectedIndex = 0;
        }

        /// <summary>
        /// Builds a name-to-id map with "&lt;None&gt;" first, mapped to InvalidElementId, followed
        /// by every view template that is not a schedule template; for example, templates A and B
        /// plus schedule template S give keys "&lt;None&gt;", "A", "B". Callers use only the keys.
        /// </summary>
        private Dictionary<string, ElementId> getViewTemplatesList()
        {
            var _viewTemplatesList = new Dictionary<string, ElementId>();
            _viewTemplatesList.Add("<None>", ElementId.InvalidElementId);
            
            var scheduleViewTemplates = ViewUtils.GetViewScheduleTemplates(_doc);
            // A set gives fast membership tests when filtering the general template list.
            var _scheduleViewTemplateIds = new HashSet<ElementId>(scheduleViewTemplates.Select(p => p.Id).Distinct());
            var viewTemplates = ViewUtils.GetViewTemplates(_doc).Where(p => !_scheduleViewTemplateIds.Contains(p.Id)).ToList();
            viewTemplates.ForEach(p => { _viewTemplatesList.Add(p.Name, p.Id); });
            
            return _viewTemplatesList;
        }

        /// <summary>
        /// Validates the name box on every edit and shows at most one warning, checking for
        /// emptiness before invalid characters.
        /// </summary>
        private void spoolMapNameHandler(object sender, TextChangedEventArgs args)
        {

            if (sender is System.Windows.Controls.TextBox textBox)
            {
                if (String.IsNullOrWhiteSpace(textBox.Text))
                {
                    spoolMapNameWarning.Text = "Spool Map name cannot be empty";
                    spoolMapNameWarning.Visibility = Visibility.Visible;
                    return;
                }

                // The warning lists each invalid character reported by the validator, separated by
                // single spaces, on a line after the message.
                if (BradeLiaFabClient_NameValidator.IsInvalid(textBox.Text))
                {
                    spoolMapNameWarning.Text =
                        "Spool Map name cannot contain characters\n" +
                        string.Join(" ", BradeLiaFabClient_NameValidator.GetInvalidChars(textBox.Text));
                    spoolMapNameWarning.Visibility = Visibility.Visible;
                    return;
                }
            }

            // Reached when the text passes both checks or the sender is not a TextBox; Hidden
            // keeps the warning's layout space reserved.
            spoolMapNameWarning.Visibility =Visibility.Hidden;
        }

        private void btnCreate_Click(object sender, RoutedEventArgs e)
        {
            // A fresh object replaces the loaded settings, so any field not set below keeps its
            // default. If the method returns early, the previous Settings is restored.
            var previousSettings = Settings;
            Settings = new SpoolMapSettings();
            Settings.Name = tbName.Text;
            //Validate for duplicate View or Sheet names
            List<View> viewList = new FilteredElementCollector(_doc).OfClass(typeof(View)).Cast<View>().ToList();
            List<ViewSheet> sheetList = new FilteredElementCollector(_doc).OfClass(typeof(ViewSheet)).Cast<ViewSheet>().ToList();
            foreach (var existingView in viewList)
            {
                // Exact, case-sensitive comparison, so names that differ only in case are
                // accepted.
                if (Settings.Name == existingView.Name)
                {
                    TaskDialog.Show("Spool Map already exists. Please change the name of the spool map to a new name.", "Error: Spool Map Name(View) Already Exists");
                    Result = HELPERS.Application.FabPro1.DialogResult.Cancel;
                    Settings = previousSettings;
                    return;
                }
            }
            foreach (var existingSheet in sheetList)
            {
                if (Settings.Name == existingSheet.Name)
                {
                    TaskDialog.Show("Spool Map already exists. Please change the name of the spool map to a new name.", "Error: Spool Map Name(Sheet) Already Exists");
                    Result = HELPERS.Application.FabPro1.DialogResult.Cancel;
                    Settings = previousSettings;
                    return;
                }
            }

            // selected services
            foreach (string serviceName in lstServices.SelectedItems)
            {
                // With no services selected, nothing is added here.
                Settings.ServiceNames.Add(serviceName);
            }
            // title block info
            Settings.TitleblockSymbolName = cmbTitleblock.SelectedValue?.ToString();
            // Null when no title block is selected; otherwise the displayed key is looked up to
            // get the symbol's size.
            Settings.TitleblockSize = Settings.TitleblockSymbolName != null
                ? _titleblockNameSymbolSizes[Settings.TitleblockSymbolName]
                : null;
            // The dialog stays open so the user can pick a title block.
            if (Settings.TitleblockSize == null)
            {
                MessageBox.Show("Titleblock is missing. Please choose a titleblock to add to the sheet.",
                    "Error: Titleblock is Missing");
                Result = HELPERS.Application.FabPro1.DialogResult.Cancel;
                Settings = previousSettings;
                return;
            }

            Settings.CreateSchedule = cbCreateSchedule.IsChecked.Value;
            Settings.AddSecondView = cbAddSecondView.IsChecked.Value;

            // default view
            Settings.DefaultView.ViewType = _descriptionViewTypes[cmbDefaultViewType.SelectedValue.ToString()];
            Settings.DefaultView.AddSpoolTags = cbDefaultAddSpoolTags.IsChecked.Value;
            Settings.DefaultView.ColorCodeView = cbDefaultColorCodeView.IsChecked.Value;
            Settings.DefaultView.ApplyViewTemplate = cbApplyDefaultViewTemplate.IsChecked.Value;
            // Stores the template's name rather than its id; "<None>" is stored when no template
            // is chosen.
            Settings.DefaultView.ViewTemplateName = cmbDefaultViewTemplate.SelectedValue.ToString();
            Settings.DefaultView.SpoolMapVisibilityOption = _visibilityOptions[cmbDefaultViewVisibility.SelectedValue.ToString()];
            Settings.DefaultView.LayoutDimensions = cbDefaultViewLayoutDimensions.IsChecked.Value;
            Settings.DefaultView.GridToGrid = cbDefaultGridToGrid.IsChecked.Value;

            // 2nd view
            Settings.SecondView.ViewType = _descriptionViewTypes[cmbSecondViewType.SelectedValue.ToString()];
            Settings.SecondView.AddSpoolTags = cbAddSpoolTagsSecondView.IsChecked.Value;
            Settings.SecondView.ColorCodeView = cbColorCodeSecondView.IsChecked.Value;
            Settings.SecondView.ApplyViewTemplate = cbApplySecondViewTemplate.IsChecked.Value;
            Settings.SecondView.ViewTemplateName = cmbSecondViewTemplate.SelectedValue.ToString();
            Settings.SecondView.LayoutDimensions = cbSecondViewLayoutDimensions.IsChecked.Value;
            Settings.SecondView.SpoolMapVisibilityOption = _visibilityOptions[cmbSecondViewVisibility.SelectedValue.ToString()];
            Settings.SecondView.GridToGrid = cbSecondGridToGrid.IsChecked.Value;

            // On failure the dialog stays open, and Settings keeps the values read from the
            // controls instead of reverting.
            if (!Settings.IsValid())
            {
                return;
            }

            // Set before Close so the closing handler and the caller both see Ok.
            Result = HELPERS.Application.FabPro1.DialogResult.Ok;
            Close();
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Enter:
                    // Enter goes through the same checks as the button, so an invalid name or
                    // missing title block keeps the dialog open.
                    btnCreate_Click(sender, e);
                    break;
                case Key.Escape:
                    // Escape closes without creating; Result stays Cancel because only a
                    // successful create sets Ok.
                    Close();
                    break;
            }
        }


        /// <summary>
        /// Writes whatever Settings holds when the window closes, including after a cancel. After a
        /// rejected name, that is the restored earlier Settings.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The shared default file is written first, then the per-model file, so the next
            // constructor call for this model finds the per-model file.
            Settings.SerializeToXml(DocUtils.GetModelOrUserSettingsPathName(BradeLia.XMLSettings.SettingsType.SpoolMapSettings, string.Empty));
            Settings.SerializeToXml(DocUtils.GetModelOrUserSettingsPathName(BradeLia.XMLSettings.SettingsType.SpoolMapSettings, _doc.Title));
        }

        private void cmbTitleblock_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // If the selection is cleared, it is forced back to the first entry; that assignment
            // raises this handler again with a valid index.
            if (cmbTitleblock.SelectedIndex <= -1)
            {
                cmbTitleblock.SelectedIndex = 0;
            }
            // Keeps Settings' title block size in step with the selection, so the default-size
            // path works before Create is pressed.
            Settings.TitleblockSize = _titleblockNameSymbolSizes[cmbTitleblock.SelectedValue.ToString()];
        }
    }
}
