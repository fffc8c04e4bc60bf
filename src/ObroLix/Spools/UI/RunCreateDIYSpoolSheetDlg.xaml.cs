/*
 * A Revit dialog for editing spool sheet settings. The constructor loads settings from a supplied
 * XML path, or else from model-specific and then user-wide default files. It converts their
 * dimension rules, wraps them in a settings view model that becomes the DataContext, and builds
 * the tag-rule view models from one shared tag controller. The button handlers save XML to
 * SettingsPath and set ExitState before Close, and Window_Closing then writes the settings to both
 * default files. To pick an area on a sheet, the window hides, a temporary sheet is created inside
 * a transaction group that is rolled back, and the window comes back through ShowDialog.
 * IsVisibleChanged then commits pending grid edits.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Extensions;
using ObroLix.HELPERS.Families;
using ObroLix.BRADELIA.WPF.Controls;
using ObroLix.Spools.Views;
using BradeLia.Data.KeyDefs;
using BradeLia.Fab.Authentication;
using BradeLia.Logging;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.XMLSettings;
using CydeVio.UserControls.ViewModels;
using SelectAllLike.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ViewFrames.Sheets;
using ComboBox = System.Windows.Controls.ComboBox;
using TextBox = System.Windows.Controls.TextBox;
using ToggleButton = System.Windows.Controls.Primitives.ToggleButton;

namespace ObroLix.Spools.UI
{
	/// <summary>
	/// Interaction logic for RunCreateDIYSpoolSheetDlg.xaml
	/// </summary>
	public partial class RunCreateDiySpoolSheetDlg : BIMProWindow, INotifyPropertyChanged
	{
		/// <summary>
		/// Target file for saveSettings. It is assigned from plain path strings (default, supplied
		/// or Save As) and read back through FullPath.
		/// </summary>
		public CydeVio.UserControls.ViewModels.SettingsPath_View SettingsPath { get; set; }
		/// <summary>
		/// Filled from the view model at construction and replaced in Window_Closing, so after the
		/// window closes it holds the last edited settings.
		/// </summary>
		internal ViewFrames_Revit.Sheets.SpoolSheetSettings Settings;

		/// <summary>
		/// Set by initializeBetaDimensionRules before the view model is built. Its Rules never
		/// contain GridToGrid or Layout rules after that call.
		/// </summary>
		public Dimensions.IDimensionDataModel_4_4_2_2 DimensionDataModel { get; set; }

		/// <summary>
		/// View model behind the whole window. It is the DataContext, and every handler reads and
		/// writes settings through it.
		/// </summary>
		private SpoolSheetSettingsView_4_4_2_2 _settingsView;
		private Document _doc;
		private UIDocument _uiDoc;

		/// <summary>
		/// Set by the OK, save and cancel handlers just before Close, so the caller can tell
		/// whether to run, only save, or do nothing.
		/// </summary>
		public ExitState ExitState { get; private set; }
		public bool ShowCancel { get; set; } = true;
		public bool ShowOkay { get; set; } = true;

		public bool ShowSaveAs { get; set; } = true;

		public bool ShowSaveAndClose { get; set; } = true;

		public bool ShowSaveAsClose { get; set; } = false;

		/// <summary>
		/// Raised only through NotifyPropertyChanged.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Order matters here: settings and the view model are built first, then DataContext, then
		/// InitializeComponent, and only then are named controls such as tabElectricalSchedules and
		/// the tab widths touched, because those fields exist only after InitializeComponent.
		/// </summary>
		internal RunCreateDiySpoolSheetDlg(UIDocument uiDoc, string settingsPath = null)
		{
			Log.Instance.Debug($"RunCreateDIYSpoolSheetDlg start");
			_uiDoc = uiDoc;
			_doc = _uiDoc.Document;

			// Both null and an empty string fall back to the default files.
			if (string.IsNullOrEmpty(settingsPath))
			{
				getDefaultSettingsFromAppData();
			}
			else
			{
				getSettingsFromSuppliedPath(settingsPath);
			}

			// Both loading branches create _settingsView, so Settings comes from the same object
			// that the view model edits.
			Settings = _settingsView?.GetSettings();

			if (_settingsView != null)
			{
				var searches = new List<Search>();
				// With a supplied file, the saved searches are read from that same XML, here as
				// SelectAllLikeSettings. With no path, the tag controller gets an empty search
				// list.
				if (settingsPath != null)
				{
					var settings = new SettingsXML<SelectAllLikeSettings>(settingsPath).XMLSettings;
					searches = settings.Searches;
				}
				// One controller is shared, so the cut, material, joint, size and continuation
				// rules all offer the same ModelTags list.
				Tags_Revit.QuickTag_RevitController quickTag_RevitController = new Tags_Revit.QuickTag_RevitController(uiDoc, Settings.QuickTagRules, searches);
				_settingsView.CutTagRule = new Tags.UI.ViewModel.SpoolSheetTagRule_ViewModel(Settings.CutTagRule, quickTag_RevitController.QuickTag_FormData.ModelTags);
				_settingsView.MaterialTagRule = new Tags.UI.ViewModel.SpoolSheetTagRule_ViewModel(Settings.MaterialTagRule, quickTag_RevitController.QuickTag_FormData.ModelTags);
				_settingsView.JointTagRule = new Tags.UI.ViewModel.SpoolSheetTagRule_ViewModel(Settings.JointTagRule, quickTag_RevitController.QuickTag_FormData.ModelTags);
				_settingsView.SizeTagRule = new Tags.UI.ViewModel.SpoolSheetTagRule_ViewModel(Settings.SizeTagRule, quickTag_RevitController.QuickTag_FormData.ModelTags);

				#region Get txt from TextNoteTypes
				// Every text note type name in the model is collected, de-duplicated and sorted
				// alphabetically. The list is passed only to the continuation tag rule, as an
				// extra set of choices.
				IEnumerable<TextNoteType> allTextNoteTypes = new FilteredElementCollector(uiDoc.Document).
					OfClass(typeof(TextNoteType)).Cast<TextNoteType>();

				var noteTags = allTextNoteTypes.
					Select(x => x.Name).
					Distinct().
					OrderBy(x => x).
					ToList();
				#endregion
				_settingsView.ContinuationTagRule = new Tags.UI.ViewModel.SpoolSheetTagRule_ViewModel(Settings.ContinuationTagRule, quickTag_RevitController.QuickTag_FormData.ModelTags, noteTags);
				_settingsView.QuickTagViewModel = new Tags.UI.ViewModel.QuickTag_ViewModel(Settings.QuickTagRules, quickTag_RevitController);
			}

			// Set before InitializeComponent so the XAML bindings start against the loaded view
			// model.
			DataContext = _settingsView;

			// Merged ahead of InitializeComponent, so the shared resources are present when the
			// XAML loads.
			BradeLia.UI.Extensions.WPFExtensions.MergeBradeLiaResourceDictionary(this);
			InitializeComponent();
			// The electrical schedules tab is visible when either conduit-bend feature is enabled
			// for the current login, and collapsed when neither is.
			var isVisibileflag = (BradeLiaFabRestClient.Instance.IsFeatureEnabled(BradeLia.Fab.Authentication.FeatureLocks.SendConduitBendsWithPreSpoolingData) ||
								  BradeLiaFabRestClient.Instance.IsFeatureEnabled(BradeLia.Fab.Authentication.FeatureLocks.SendConduitBendsWithRevitItems))
									? System.Windows.Visibility.Visible
									: System.Windows.Visibility.Collapsed;
			tabElectricalSchedules.Visibility = isVisibileflag;
			// Hooked so that returning from a boundary pick can commit grid edits; see
			// RunCreateDiySpoolSheetDlg_IsVisibleChanged.
			IsVisibleChanged += RunCreateDiySpoolSheetDlg_IsVisibleChanged;
			// Five tabs share the window width less 40, divided by every tab item in the control,
			// including the electrical one. For example, with Width 840 and 6 items, each tab is
			// 800 / 6 ≈ 133.3 wide.
			tabGeneral.Width = tabCustomTitleblock.Width = tabViews.Width = tabTags.Width = tabSchedules.Width = (Width - 40) / tControl.Items.Count;
			Title = Title ?? "";

			// Fills the parameter-name column for whatever titleblock is selected once the XAML
			// has loaded.
			refreshCustomTitleblockParameterNames();

			Log.Instance.Debug($"RunCreateDIYSpoolSheetDlg end");
		}

		/// <summary>
		/// Tries the model-specific file (named from the document title) first, then the user-wide
		/// file, then new default settings. SettingsPath is always set to the model-specific path,
		/// so a later save writes there even when the values came from the user-wide file.
		/// </summary>
		private void getDefaultSettingsFromAppData()
		{
			var settingsPath = DocUtils.GetModelOrUserSettingsPathName(SettingsType.SpoolSheetSettings, string.Empty);

			var modelName = _doc.Title;
			var modelSettingsPath = DocUtils.GetModelOrUserSettingsPathName(SettingsType.SpoolSheetSettings, modelName);
			var settings = ViewFrames_Revit.Sheets.SpoolSheetSettings.GetFromModelOrUser(_doc, modelSettingsPath)
						   ?? ViewFrames_Revit.Sheets.SpoolSheetSettings.GetFromModelOrUser(_doc, settingsPath)
						   ?? new ViewFrames_Revit.Sheets.SpoolSheetSettings();
			SettingsPath = modelSettingsPath;
			// Conversion runs before the view model is built, so the view model sees the filtered
			// dimension rules.
			initializeBetaDimensionRules(settings);

			_settingsView = new SpoolSheetSettingsView_4_4_2_2(settings, _doc);
		}
		/// <summary>
		/// As on the default path, new default settings stand in when the file cannot be read.
		/// </summary>
		private void getSettingsFromSuppliedPath(string settingsPath)
		{
			SettingsPath = settingsPath;
			var settings = ViewFrames_Revit.Sheets.SpoolSheetSettings.GetFromModelOrUser(_doc, settingsPath)
						   ?? new ViewFrames_Revit.Sheets.SpoolSheetSettings();
			initializeBetaDimensionRules(settings);
			_settingsView = new SpoolSheetSettingsView_4_4_2_2(settings, _doc);
		}
		/// <summary>
		/// Settings not yet marked as converted go through ConvertToDataModel; marked ones are read
		/// directly by the Revit data model. GridToGrid and Layout rules are then dropped, for
		/// example [GridToGrid, A, Layout] becomes [A]. The settings are marked converted, and the
		/// remaining rules are copied into Beta_DimensionSettings so that saved XML carries the
		/// filtered list.
		/// </summary>
		private void initializeBetaDimensionRules(ViewFrames_Revit.Sheets.SpoolSheetSettings settings)
		{
			if (!settings.AlreadyConvertedToBetaDimensionSettings)
			{
				DimensionDataModel = settings.ConvertToDataModel(_doc);
			}
			else
			{
				DimensionDataModel = new Dimensions_Revit.DimensionDataModel_Revit_4_4_2_2(_doc, settings);
			}

			DimensionDataModel.Rules = new ObservableCollection<Dimensions.IDimensionRule_4_4_2_2>(DimensionDataModel.Rules.Where(x => x.BradeLiaDimension != Dimensions.Common.Enumerations.BradeLiaDimensions.GridToGrid && x.BradeLiaDimension != Dimensions.Common.Enumerations.BradeLiaDimensions.Layout));
			settings.AlreadyConvertedToBetaDimensionSettings = true;
			var rules = DimensionDataModel.Rules.ToList();
			// This is a separate collection holding the same rule objects. Adding or removing
			// rules on DimensionDataModel.Rules later does not change this list, but edits to a
			// rule object show in both.
			settings.Beta_DimensionSettings.DimensionRules = new ObservableCollection<Dimensions.IDimensionRule_4_4_2_2>(rules);
		}

		/// <summary>
		/// Enter acts like OK (save, then run) and Escape acts like Cancel. Any error from those
		/// handlers is logged here rather than raised.
		/// </summary>
		private void Window_KeyDown(object sender, KeyEventArgs e)
		{
			Log.Instance.Info($"Window_KeyDown start");
			try
			{
				switch (e.Key)
				{
					case Key.Enter:
						btnOK_Click(sender, e);
						break;
					case Key.Escape:
						btnCancel_Click(sender, e);
						break;
				}
			}
			catch (Exception gex)
			{
				Log.Instance.Error(gex);
			}
		}

		/// <summary>
		/// Runs on every close, including Cancel and the title-bar close. It writes the current
		/// settings to both the user-wide and the model-specific default files, whatever
		/// SettingsPath points to, and refreshes Settings for the caller.
		/// </summary>
		private void Window_Closing(object sender, CancelEventArgs e)
		{
			var settings = _settingsView.GetSettings();
			settings.SerializeToXml(DocUtils.GetModelOrUserSettingsPathName(SettingsType.SpoolSheetSettings, string.Empty));
			settings.SerializeToXml(DocUtils.GetModelOrUserSettingsPathName(SettingsType.SpoolSheetSettings, _doc.Title));
			Settings = settings;
		}

		/// <summary>
		/// Saves to SettingsPath first and then closes, which also triggers Window_Closing and its
		/// writes to the default files.
		/// </summary>
		private void btnOK_Click(object sender, RoutedEventArgs e)
		{
			saveSettings();
			ExitState = ExitState.SaveAndRun;
			Close();
		}

		private void btnSaveAndClose_Click(object sender, RoutedEventArgs e)
		{
			saveSettings();
			ExitState = ExitState.SaveAndClose;
			Close();
		}
		/// <summary>
		/// ExitState and Close follow the Save As handler whether or not the user confirmed the
		/// file dialog.
		/// </summary>
		private void btnSaveAsClose_Click(object sender, RoutedEventArgs e)
		{
			btnSaveAs_Click(sender, e);
			ExitState = ExitState.SaveAndClose;
			Close();
		}
		/// <summary>
		/// Has no catch of its own, so a write failure reaches the calling handler.
		/// </summary>
		private void saveSettings()
		{
			_settingsView.GetSettings().SerializeToXml(SettingsPath.FullPath);
		}

		/// <summary>
		/// The suggested name is the settings type's description, an underscore and the document
		/// title. Only on OK does SettingsPath switch to the chosen file, so later OK or Save
		/// clicks write there too.
		/// </summary>
		private void btnSaveAs_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				System.Windows.Forms.SaveFileDialog dlg = new System.Windows.Forms.SaveFileDialog();
				dlg.Title = "Save Settings";
				dlg.Filter = "Settings files (*.xml)|*.xml|All files (*.*)|*.*";
				dlg.DefaultExt = "xml";
				dlg.FileName = BradeLia.XMLSettings.SettingsType.SpoolSheetSettings.GetDescription()
							 + "_"
							 + this._doc.Title;
				if (dlg.ShowDialog() != System.Windows.Forms.DialogResult.OK)
					return;

				SettingsPath = dlg.FileName;
				saveSettings();
			}
			catch
			{
			}
		}

		/// <summary>
		/// Builds a new view model from the chosen file and raises a change notification named
		/// "_settingsView". SettingsPath is left as it was, so a later OK writes the loaded values
		/// to the previous target file.
		/// </summary>
		private void btnOpen_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				System.Windows.Forms.OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog();
				dlg.Title = "Save Settings";
				dlg.Filter = "Settings files (*.xml)|*.xml|All files (*.*)|*.*";
				dlg.DefaultExt = "xml";
				dlg.FileName = BradeLia.XMLSettings.SettingsType.SpoolSheetSettings.GetDescription()
							 + "_"
							 + this._doc.Title;
				if (dlg.ShowDialog() != System.Windows.Forms.DialogResult.OK)
					return;

				var settings = ViewFrames_Revit.Sheets.SpoolSheetSettings.GetFromModelOrUser(_doc, dlg.FileName);
				_settingsView = new SpoolSheetSettingsView_4_4_2_2(settings, _doc);

				NotifyPropertyChanged("_settingsView");
			}
			catch
			{
			}
		}

		/// <summary>
		/// Saves nothing to SettingsPath, but Window_Closing still writes the current edits to the
		/// default files.
		/// </summary>
		private void btnCancel_Click(object sender, RoutedEventArgs e)
		{
			ExitState = ExitState.None;
			Close();
		}

		/// <summary>
		/// Stores whatever file name the picker returns as the logo path on the view model.
		/// </summary>
		private void browseLogoFilePath_Click(object sender, RoutedEventArgs e)
		{
			Log.Instance.Info($"browseLogoFilePath_Click start");
			try
			{
				System.Windows.Forms.OpenFileDialog logoLookId = new System.Windows.Forms.OpenFileDialog();
				logoLookId.Title = "Get Logo Image Location:";
				logoLookId.Filter = "Image files (*.bmp, *.jpg, *.jpeg) | *.bmp; *.jpg; *.jpeg;";
				logoLookId.ShowDialog();
				_settingsView.LogoFilePath = logoLookId.FileName;
			}
			catch (Exception gex)
			{
				Log.Instance.Error(gex);
			}
		}

		/// <summary>
		/// Shows the chosen path, then finds a loaded symbol whose family name matches the file
		/// name without its extension, ignoring case; for example "Spool_A.rfa" matches family
		/// "spool_a". If no symbol matches, the family is loaded in its own transaction and its
		/// first symbol is used. Selecting the combined name in the combo box then fires
		/// customTitleblockFamilySymbol_SelectionChanged, which refreshes the parameter names.
		/// </summary>
		private void browseTitleblockFilePath_Click(object sender, RoutedEventArgs e)
		{
			Log.Instance.Info($"browseTitleblockFilePath_Click start");
			try
			{
				System.Windows.Forms.OpenFileDialog titleblockFileId = new System.Windows.Forms.OpenFileDialog();
				titleblockFileId.Title = "Get Titleblock Image Location:";
				titleblockFileId.Filter = "Revit Families (*.rfa) | *.rfa";
				titleblockFileId.ShowDialog();
				selectedTitleblock.Text = titleblockFileId.FileName;
				// An empty name means the picker was dismissed, so there is nothing to match or
				// load.
				if (titleblockFileId.FileName == string.Empty)
					return;

				StringComparison _ignoreCase = StringComparison.InvariantCultureIgnoreCase;
				var _familyName = Path.GetFileNameWithoutExtension(titleblockFileId.FileName);
				// This searches every family symbol in the model, not only titleblock-category
				// ones.
				var titleblock = new FilteredElementCollector(_doc).OfClass(typeof(FamilySymbol)).Cast<FamilySymbol>().FirstOrDefault(pSym => pSym.FamilyName.Equals(_familyName, _ignoreCase));
				if (titleblock == null)
				{
					using (Transaction tran = new Transaction(_doc, "Load Titleblock"))
					{
						tran.Start();
						try
						{
							Family titleblockFamily = null;
							_doc.LoadFamily(titleblockFileId.FileName, out titleblockFamily);
							if (titleblockFamily != null)
							{
								var titleblockIds = titleblockFamily.GetFamilySymbolIds();
								// GetFamilySymbolIds returns a set, so this loop just takes its
								// first element.
								foreach (var titleblockId in titleblockIds)
								{
									titleblock = _doc.GetElement(titleblockId) as FamilySymbol;
									break;
								}
							}

							tran.Commit();
						}
						catch
						{
							tran.RollBack();
						}

						// Runs after the transaction ends, so the titleblock name list includes a
						// newly loaded family before the combo box is set to it.
						_settingsView.RefreshTitleblockFullNames(_doc);
					}
				}

				var fullTitleblockName = BIMProFamilyName.GetFullName(titleblock.FamilyName, titleblock.Name);
				customTitleblockFamilySymbol.SelectedItem = fullTitleblockName;
			}
			catch (Exception ex)
			{
				BradeLia.Logging.Log.Instance.Error(ex);
			}
		}

		/// <summary>
		/// The grid's ItemsSource is cleared before the maps are rebuilt and rebound. That makes
		/// the DataGrid drop its old rows and read the refreshed collection, even if
		/// RefreshParameterMaps returns the same instance.
		/// </summary>
		private void btnResetParams_Click(object sender, RoutedEventArgs e)
		{
			Log.Instance.Info($"btnResetParams_Click start");
			try
			{
				customTitleblockParameterMaps.ItemsSource = null;
				_settingsView.ParameterMapViews = null;
				_settingsView.RefreshParameterMaps();
				customTitleblockParameterMaps.ItemsSource = _settingsView.ParameterMapViews;
			}
			catch (Exception gex)
			{
				Log.Instance.Error(gex);
			}
		}

		/// <summary>
		/// Only edits in the parameter-name column are handled. The ComboBox editor's selected
		/// string is copied onto the selected row's ParameterName. Nothing happens when no row is
		/// selected or the editor is not a ComboBox.
		/// </summary>
		private void customTitleblockParameterMaps_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
		{
			Log.Instance.Info($"customTitleblockParameterMaps_CellEditEnding start");
			try
			{
				if (customTitleblockParameterMaps.SelectedIndex == -1)
				{
					return;
				}

				var selectedSettingView = customTitleblockParameterMaps.SelectedItem as SpoolSheetParameterMapView;

				if (e.Column == colParameterName)
				{
					var comboBox = e.EditingElement as ComboBox;
					if (comboBox == null)
						return;

					selectedSettingView.ParameterName = comboBox.SelectedItem as string;
				}
			}
			catch (Exception gex)
			{
				Log.Instance.Error(gex);
			}
		}

		private void customTitleblockFamilySymbol_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			refreshCustomTitleblockParameterNames();
		}

		/// <summary>
		/// Rebuilds the parameter-name choices for the titleblock selected in the combo box. The
		/// null check covers calls that arrive before the named grid exists, such as selection
		/// events raised while the XAML is still loading.
		/// </summary>
		private void refreshCustomTitleblockParameterNames()
		{
			Log.Instance.Info($"refreshCustomTitleblockParameterNames start");
			try
			{
				if (customTitleblockFamilySymbol.SelectedIndex == -1)
				{
					return;
				}

				if (customTitleblockParameterMaps == null)
					return;

				string _familyName;
				string _symbolName;
				// The combo box holds a combined family and symbol name. It is split and then
				// matched exactly, case included, against titleblock-category symbols, unlike the
				// case-insensitive match in browseTitleblockFilePath_Click.
				BIMProFamilyName.GetSplitName((string)customTitleblockFamilySymbol.SelectedItem, out _familyName, out _symbolName);
				var spoolSheetTitleblocks = new FilteredElementCollector(_doc).OfCategory(BuiltInCategory.OST_TitleBlocks).OfType<FamilySymbol>();
				var titleblock = spoolSheetTitleblocks.FirstOrDefault(p => p.FamilyName == _familyName && p.Name == _symbolName);

				if (titleblock != null)
				{
					var titleblockParamNames = FamilySymbolMap.GetParameterNames(titleblock, ViewFrames_Revit.Sheets.SpoolSheetSettings.TitleblockCategoryParameters);
					// "<None>" is put first exactly once. For example, ["Sheet Number", "Drawn
					// By"] becomes ["<None>", "Sheet Number", "Drawn By"]. If "<None>" is already
					// anywhere in the list, the list is left unchanged.
					if (!titleblockParamNames.Contains("<None>"))
						titleblockParamNames.Insert(0, "<None>");

					_settingsView.TitleblockParameterNamesDisplay = titleblockParamNames;
					// Clearing first makes the column re-read the list even when the view model
					// hands back the same instance.
					colParameterName.ItemsSource = null;
					colParameterName.ItemsSource = _settingsView.TitleblockParameterNamesDisplay;
				}
			}
			catch (Exception gex)
			{
				Log.Instance.Error(gex);
			}
		}

		/// <summary>
		/// Tag holds the template name from before this change. The notice appears only when moving
		/// from "&lt;None&gt;" to an entry past index 0. For example, going from "&lt;None&gt;" to
		/// index 2 shows it, but a later move from index 2 to 3 does not, because Tag then holds a
		/// real template name.
		/// </summary>
		private void cmbCutListViewTemplate_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			Log.Instance.Info($"cmbCutListViewTemplate_SelectionChanged start");
			try
			{
				if (cmbCutListViewTemplate.SelectedIndex > 0 && (string)cmbCutListViewTemplate.Tag == "<None>")
				{
					TaskDialog.Show("INFO", $"The following FabPro Columns are used for FabPro Spool Uploads - if they aren't used in your Schedule Template, values on your Spool Sheet may not match uploaded values in FabPro.\r\n- {BIMPro.FpTagNumber.ParameterName}\r\n- {BIMPro.FpDescription.ParameterName}\r\n- {BIMPro.FpSize.ParameterName}\r\n- {BIMPro.FpEndPrep1.ParameterName}\r\n- {BIMPro.FpEndPrep2.ParameterName}");
				}
				cmbCutListViewTemplate.Tag = _settingsView.CutListViewTemplateName;
			}
			catch (Exception gex)
			{
				Log.Instance.Error(gex);
			}
		}

		/// <summary>
		/// Index 0 or no selection counts as no template. Grouping, classifying and sorting
		/// controls are enabled only then, and disabled while a BOM template is chosen.
		/// </summary>
		private void cmbBOMViewTemplate_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			Log.Instance.Info($"cmbBOMViewTemplate_SelectionChanged start");
			try
			{
				var isNoneViewTemplate = cmbBOMViewTemplate.SelectedIndex <= 0;
				if (!isNoneViewTemplate && (string)cmbBOMViewTemplate.Tag == "<None>")
				{
					TaskDialog.Show("INFO",
									$"The following FabPro Columns are used for FabPro Spool Uploads - if they aren't used in your Schedule Template, values on your Spool Sheet may not match uploaded values in FabPro.\r\n- {BIMPro.FpTagNumber.ParameterName}\r\n- {BIMPro.FpDescription.ParameterName}\r\n- {BIMPro.FpSize.ParameterName}\r\n- Weight");
				}
				setRadioButtonsState(isNoneViewTemplate, radioGroupBOM, radioClassifyBOM, cbSortBOM, radioSortBOMAlpha, radioSortBOMSize);

				cmbBOMViewTemplate.Tag = _settingsView.BomViewTemplateName;
			}
			catch (Exception gex)
			{
				Log.Instance.Error(gex);
			}
		}

		/// <summary>
		/// Does nothing if any control is still null, which can happen while the XAML is loading.
		/// Otherwise it sets every control to the same enabled state.
		/// </summary>
		private void setRadioButtonsState(bool buttonState, params ToggleButton[] radioButtons)
		{
			if (radioButtons == null || radioButtons.Any(btn => btn == null))
				return;
			foreach (ToggleButton button in radioButtons)
			{
				button.IsEnabled = buttonState;
			}
		}

		/// <summary>
		/// Same pattern as the cut-list handler, but the notice lists the joint columns.
		/// </summary>
		private void cmbJointTrackingViewTemplate_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			Log.Instance.Info($"cmbJointTrackingViewTemplate_SelectionChanged start");
			try
			{
				if (cmbJointTrackingViewTemplate.SelectedIndex > 0 && (string)cmbJointTrackingViewTemplate.Tag == "<None>")
				{
					TaskDialog.Show("INFO", $"The following FabPro Columns are used for FabPro Spool Uploads - if they aren't used in your Schedule Template, values on your Spool Sheet may not match uploaded values in FabPro.\r\n- {BIMPro.FpJointTag.ParameterName}\r\n- {BIMPro.FpJointSize.ParameterName}\r\n- {BIMPro.FpJointDescription.ParameterName}\r\n- {BIMPro.FpJointMaterialName.ParameterName}");
				}
				cmbJointTrackingViewTemplate.Tag = _settingsView.JointTrackingViewTemplateName;
			}
			catch (Exception gex)
			{
				Log.Instance.Error(gex);
			}
		}

		/// <summary>
		/// The first view is titled "Isometric View". Each later one gets the next number, for
		/// example with 2 rows already present the title is "Isometric View (3)". New rows face SE
		/// and sit on the left.
		/// </summary>
		private void IsoAddView_Click(object sender, RoutedEventArgs e)
		{
			Log.Instance.Info($"IsoAddView_Click start");
			try
			{
				// Suffix
				var suffix = "Isometric View";
				if (_settingsView.IsometricViewSettingViews.Count != 0)
				{
					suffix += $" ({_settingsView.IsometricViewSettingViews.Count + 1})";
				}

				// New Setting
				var viewCreationIsometricSetting = new ViewFrames_Revit.Views.ViewCreationIsometricSetting
				{
					TitleSuffix = suffix,
					Orientation = ViewFrames_Revit.ViewOrientationOptions.SE,
					Placement = SheetPositionType.Left
				};

				// The setting is added to the settings object and its row to the view model, so
				// both lists stay in step. The remove handler undoes both.
				_settingsView.GetSettings()?.IsometricViewSettings.Add(viewCreationIsometricSetting);
				_settingsView.AddIsometricViewSettingView(new ViewFrames_Revit.Views.ViewCreationIsometricSettingView(_doc, viewCreationIsometricSetting, _settingsView.View3DTemplateNames));
			}
			catch (Exception gex)
			{
				Log.Instance.Error(gex);
			}
		}

		/// <summary>
		/// Needs at least one selected row. The selection is copied to a list first, because
		/// removing rows from the view model changes the grid's SelectedItems.
		/// </summary>
		private void IsoRemoveViews_Click(object sender, RoutedEventArgs e)
		{
			Log.Instance.Info($"IsoRemoveViews_Click start");
			try
			{
				if (isoViews.SelectedItems.Count == 0)
				{
					TaskDialog.Show("Error", "Please select one or more rows to remove.");
					return;
				}

				var selectedSettingViews = isoViews.SelectedItems.OfType<ViewFrames_Revit.Views.ViewCreationIsometricSettingView>().ToList();
				var setting = _settingsView.GetSettings();
				foreach (var selectedSettingView in selectedSettingViews)
				{
					var selectedSetting = selectedSettingView.GetSetting();
					setting.IsometricViewSettings.Remove(selectedSetting);
				}

				_settingsView.RemoveIsometricViewSettingViews(selectedSettingViews);
			}
			catch (Exception gex)
			{
				Log.Instance.Error(gex);
			}
		}

		/// <summary>
		/// Same as IsoAddView_Click, but for elevation views, with BestFit orientation and right
		/// placement.
		/// </summary>
		private void ElevAddView_Click(object sender, RoutedEventArgs e)
		{
			Log.Instance.Info($"ElevAddView_Click start");
			try
			{
				// Suffix
				var suffix = "Elevation View";
				if (_settingsView.ElevationViewSettingViews.Count != 0)
				{
					suffix += $" ({_settingsView.ElevationViewSettingViews.Count + 1})";
				}

				// New Setting
				var viewCreationElevationSetting = new ViewFrames_Revit.Views.ViewCreationElevationSetting
				{
					TitleSuffix = suffix,
					Orientation = ViewFrames_Revit.ViewOrientationOptions.BestFit,
					Placement = SheetPositionType.Right
				};

				_settingsView.GetSettings()?.ElevationViewSettings.Add(viewCreationElevationSetting);
				_settingsView.AddElevationViewSettingView(new ViewFrames_Revit.Views.ViewCreationElevationSettingView(_doc, viewCreationElevationSetting, _settingsView.ViewSectionTemplateNames));
			}
			catch (Exception gex)
			{
				Log.Instance.Error(gex);
			}
		}

		/// <summary>
		/// Same as IsoRemoveViews_Click, but for the elevation grid and settings.
		/// </summary>
		private void ElevRemoveViews_Click(object sender, RoutedEventArgs e)
		{
			Log.Instance.Info($"ElevRemoveViews_Click start");
			try
			{
				if (elevViews.SelectedItems.Count == 0)
				{
					TaskDialog.Show("Error", "Please select one or more rows to remove.");
					return;
				}

				var selectedSettingViews = elevViews.SelectedItems.OfType<ViewFrames_Revit.Views.ViewCreationElevationSettingView>().ToList();
				var setting = _settingsView.GetSettings();
				foreach (var selectedSettingView in selectedSettingViews)
				{
					var selectedSetting = selectedSettingView.GetSetting();
					setting.ElevationViewSettings.Remove(selectedSetting);
				}

				_settingsView.RemoveElevationViewSettingViews(selectedSettingViews);
			}
			catch (Exception gex)
			{
				Log.Instance.Error(gex);
			}
		}

		/// <summary>
		/// Same as IsoAddView_Click, but for plan views with center placement. Plan settings take
		/// no orientation.
		/// </summary>
		private void PlanAddView_Click(object sender, RoutedEventArgs e)
		{
			Log.Instance.Info($"PlanAddView_Click start");
			try
			{
				// Suffix
				var suffix = "Plan View";
				if (_settingsView.PlanViewSettingViews.Count != 0)
				{
					suffix += $" ({_settingsView.PlanViewSettingViews.Count + 1})";
				}

				// New Setting
				var viewCreationPlanSetting = new ViewFrames_Revit.Views.ViewCreationPlanSetting
				{
					TitleSuffix = suffix,
					Placement = SheetPositionType.Center
				};

				_settingsView.GetSettings()?.PlanViewSettings.Add(viewCreationPlanSetting);
				_settingsView.AddPlanViewSettingView(new ViewFrames_Revit.Views.ViewCreationPlanSettingView(_doc, viewCreationPlanSetting, _settingsView.ViewPlanTemplateNames));
			}
			catch (Exception gex)
			{
				Log.Instance.Error(gex);
			}
		}

		/// <summary>
		/// Same as IsoRemoveViews_Click, but for the plan grid and settings.
		/// </summary>
		private void PlanRemoveViews_Click(object sender, RoutedEventArgs e)
		{
			Log.Instance.Info($"PlanRemoveViews_Click start");
			try
			{
				if (planViews.SelectedItems.Count == 0)
				{
					TaskDialog.Show("Error", "Please select one or more rows to remove.");
					return;
				}

				var selectedSettingViews = planViews.SelectedItems.OfType<ViewFrames_Revit.Views.ViewCreationPlanSettingView>().ToList();
				var setting = _settingsView.GetSettings();
				foreach (var selectedSettingView in selectedSettingViews)
				{
					var selectedSetting = selectedSettingView.GetSetting();
					setting.PlanViewSettings.Remove(selectedSetting);
				}

				_settingsView.RemovePlanViewSettingViews(selectedSettingViews);
			}
			catch (Exception gex)
			{
				Log.Instance.Error(gex);
			}
		}

		private void ResetParameterMaps_Click(object sender, RoutedEventArgs e)
		{
		}

		/// <summary>
		/// Only the title suffix column is checked. A name that matches another row, ignoring case,
		/// is replaced with the row's current suffix plus the row count. For example, with rows
		/// "Elevation View" and "Elevation View (2)", typing "elevation view" on row 2 gives
		/// "Elevation View (2) (2)".
		/// </summary>
		private void elevViews_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
		{
			Log.Instance.Info($"elevViews_CellEditEnding start");
			try
			{
				if (elevViews.SelectedIndex == -1 || DialogResult == true)
				{
					return;
				}
				var selectedSettingView = elevViews.SelectedItem as ViewFrames_Revit.Views.ViewCreationElevationSettingView;
				if (e.Column == elevTitleSuffix)
				{
					var textBox = e.EditingElement as TextBox;
					if (textBox == null)
						return;
					foreach (var settingView in _settingsView.ElevationViewSettingViews)
					{
						if (!settingView.Equals(selectedSettingView)
							&& textBox.Text.Equals(settingView.TitleSuffix, StringComparison.InvariantCultureIgnoreCase))
						{
							TaskDialog.Show("Error", "Name already exists");
							textBox.Text = selectedSettingView.TitleSuffix + $" ({_settingsView.ElevationViewSettingViews.Count})";
							break;
						}
					}
				}
			}
			catch (Exception gex)
			{
				Log.Instance.Error(gex);
			}
		}

		/// <summary>
		/// Same duplicate-suffix rule as elevViews_CellEditEnding, applied to isometric rows.
		/// </summary>
		private void isoViews_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
		{
			Log.Instance.Info($"isoViews_CellEditEnding start");
			try
			{
				if (isoViews.SelectedIndex == -1 || DialogResult == true)
				{
					return;
				}
				var selectedSettingView = isoViews.SelectedItem as ViewFrames_Revit.Views.ViewCreationIsometricSettingView;
				if (e.Column == isoTitleSuffix)
				{
					var textBox = e.EditingElement as TextBox;
					if (textBox == null)
						return;
					foreach (var settingView in _settingsView.IsometricViewSettingViews)
					{
						if (!settingView.Equals(selectedSettingView)
							&& textBox.Text.Equals(settingView.TitleSuffix, StringComparison.InvariantCultureIgnoreCase))
						{
							TaskDialog.Show("Error", "Name already exists");
							textBox.Text = selectedSettingView.TitleSuffix + $" ({_settingsView.IsometricViewSettingViews.Count})";
							break;
						}
					}
				}
			}
			catch (Exception gex)
			{
				Log.Instance.Error(gex);
			}
		}

		/// <summary>
		/// Same duplicate-suffix rule as elevViews_CellEditEnding, applied to plan rows.
		/// </summary>
		private void planViews_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
		{
			Log.Instance.Info($"planViews_CellEditEnding start");
			try
			{
				if (planViews.SelectedIndex == -1 || DialogResult == true)
				{
					return;
				}
				var selectedSettingView = planViews.SelectedItem as ViewFrames_Revit.Views.ViewCreationPlanSettingView;
				if (e.Column == planTitleSuffix)
				{
					var textBox = e.EditingElement as TextBox;
					if (textBox == null)
						return;
					foreach (var settingView in _settingsView.PlanViewSettingViews)
					{
						if (!settingView.Equals(selectedSettingView)
							&& textBox.Text.Equals(settingView.TitleSuffix, StringComparison.InvariantCultureIgnoreCase))
						{
							TaskDialog.Show("Error", "Name already exists");
							textBox.Text = selectedSettingView.TitleSuffix + $" ({_settingsView.PlanViewSettingViews.Count})";
							break;
						}
					}
				}
			}
			catch (Exception gex)
			{
				Log.Instance.Error(gex);
			}
		}

		/// <summary>
		/// Uses the mapped custom titleblock when custom loading is on. Otherwise the name comes
		/// from UserSizeSelect, used as both family and symbol name. The picked bounds are stored
		/// as strings in the order min X, max X, min Y, max Y.
		/// </summary>
		private void pickTitleblockArea_Click(object sender, RoutedEventArgs e)
		{
			Log.Instance.Info($"pickTitleblockArea_Click start");
			try
			{
				var fullTitleblockName = string.Empty;
				if (_settingsView.LoadCustomTitleblock && _settingsView.TitleblockMap == null)
				{
					TaskDialog.Show("No Titleblock Selected", "A Custom Titleblock must be selected first");
					return;
				}

				if (_settingsView.LoadCustomTitleblock && _settingsView.TitleblockMap != null)
				{
					fullTitleblockName = BIMProFamilyName.GetFullName(_settingsView.TitleblockMap.FamilyName, _settingsView.TitleblockMap.SymbolName);
				}
				else
				{
					var sSettings = _settingsView.GetSettings();
					if (sSettings == null)
					{
						Log.Instance.Error("DIY Spool Sheets - Settings are null but Settings View is not");
						return;
					}
					var titleblockName = BIMProFamilyName.GetTitleblockName(sSettings.UserSizeSelect);
					fullTitleblockName = BIMProFamilyName.GetFullName(titleblockName, titleblockName);
				}

				var boundaryVals = getBoundariesFromUser(fullTitleblockName);
				if (boundaryVals != null)
				{
					_settingsView.TitleblockMinX = boundaryVals.Value.Item1.ToString();
					_settingsView.TitleblockMaxX = boundaryVals.Value.Item2.ToString();
					_settingsView.TitleblockMinY = boundaryVals.Value.Item3.ToString();
					_settingsView.TitleblockMaxY = boundaryVals.Value.Item4.ToString();
				}
				// getBoundariesFromUser hid the window, so it is shown again here. ShowDialog
				// blocks this handler until the window closes once more.
				ShowDialog();
			}
			catch (Exception gex)
			{
				Log.Instance.Error(gex);
			}
		}

		/// <summary>
		/// Returns (minX, maxX, minY, maxY) in sheet coordinates, or null. The group is rolled
		/// back, so the temporary sheet, its guide lines and its deletion all leave no trace in the
		/// model. The window is hidden before the pick so the user can work in the Revit view.
		/// </summary>
		private (double, double, double, double)? getBoundariesFromUser(string _titleblockFullName)
		{
			var activeView = _uiDoc.ActiveView;
			(double, double, double, double)? returnVal = null;
			using (TransactionGroup tranG = new TransactionGroup(_doc, "Define Boundaries"))
			{
				tranG.Start();
				var tempSheet = getTemporarySheet(_doc, _settingsView.GetSettings(), _titleblockFullName);
				this.Hide();
				returnVal = getBoundariesFromSheet(_uiDoc, tempSheet, activeView);
				tranG.RollBack();
			}

			return returnVal;
		}

		/// <summary>
		/// Looks up the titleblock by exact family and symbol name and falls back to
		/// settings.LoadTitleblock. It then draws, as detail lines, the saved titleblock area and
		/// every view area that has all four bounds set, so the user can see the existing regions
		/// while picking. If no titleblock can be found or loaded, it returns null.
		/// </summary>
		private ViewSheet getTemporarySheet(Document doc, ViewFrames_Revit.Sheets.SpoolSheetSettings settings, string fullTitleblockName)
		{
			Log.Instance.Info($"getTemporarySheet start");
			ViewSheet viewSheet = null;
			using (Transaction tranSheet = new Transaction(doc, "Define Boundaries"))
			{
				tranSheet.Start();
				try
				{
					var _possibleTitleblockTypes = new FilteredElementCollector(doc).OfClass(typeof(FamilySymbol)).
						OfCategory(BuiltInCategory.OST_TitleBlocks).OfType<FamilySymbol>().ToList();

					string _familyName;
					string _symbolName;
					BIMProFamilyName.GetSplitName(fullTitleblockName, out _familyName, out _symbolName);
					var sheetTitleblockType = _possibleTitleblockTypes.FirstOrDefault(p => p.FamilyName.Equals(_familyName) && p.Name.Equals(_symbolName));
					if (sheetTitleblockType == null)
						sheetTitleblockType = settings.LoadTitleblock(doc);
					if (sheetTitleblockType == null)
					{
						tranSheet.RollBack();
						return null;
					}
					viewSheet = ViewSheet.Create(doc, sheetTitleblockType.Id);
					if (viewSheet != null)
					{
						if (settings.TitleblockMinX != null)
						{
							if (settings.TitleblockMaxX != null)
							{
								if (settings.TitleblockMinY != null)
								{
									if (settings.TitleblockMaxY != null)
									{
										// Draw lines
										XYZ v1 = new XYZ(settings.TitleblockMinX.Value, settings.TitleblockMinY.Value, 0);
										XYZ v2 = new XYZ(settings.TitleblockMaxX.Value, settings.TitleblockMinY.Value, 0);
										XYZ v3 = new XYZ(settings.TitleblockMinX.Value, settings.TitleblockMaxY.Value, 0);
										XYZ v4 = new XYZ(settings.TitleblockMaxX.Value, settings.TitleblockMaxY.Value, 0);
										// Each edge is skipped when its ends coincide, because
										// Line.CreateBound rejects lines that are too short. For
										// example, a box with MinX equal to MaxX draws only its
										// two vertical edges, which lie on top of each other.
										if (!v1.IsAlmostEqualTo(v2))
										{
											Line line1 = Line.CreateBound(v1, v2);
											doc.Create.NewDetailCurve(viewSheet, line1);
										}
										if (!v1.IsAlmostEqualTo(v3))
										{
											Line line2 = Line.CreateBound(v1, v3);
											doc.Create.NewDetailCurve(viewSheet, line2);
										}
										if (!v3.IsAlmostEqualTo(v4))
										{
											Line line3 = Line.CreateBound(v3, v4);
											doc.Create.NewDetailCurve(viewSheet, line3);
										}
										if (!v4.IsAlmostEqualTo(v2))
										{
											Line line4 = Line.CreateBound(v4, v2);
											doc.Create.NewDetailCurve(viewSheet, line4);
										}
									}
								}
							}
						}
						// Isometric, plan and elevation settings are joined through their common
						// base type so one loop draws them all.
						foreach (var setting in settings.IsometricViewSettings.Cast<ViewFrames_Revit.Views.ViewCreationSettings>()
							.Concat(settings.PlanViewSettings.Cast<ViewFrames_Revit.Views.ViewCreationSettings>())
							.Concat(settings.ElevationViewSettings.Cast<ViewFrames_Revit.Views.ViewCreationSettings>()))
						{
							// Draw Lines
							if (setting.MinX != null)
							{
								if (setting.MaxX != null)
								{
									if (setting.MinY != null)
									{
										if (setting.MaxY != null)
										{
											XYZ v1 = new XYZ(setting.MinX.Value, setting.MinY.Value, 0);
											XYZ v2 = new XYZ(setting.MaxX.Value, setting.MinY.Value, 0);
											XYZ v3 = new XYZ(setting.MinX.Value, setting.MaxY.Value, 0);
											XYZ v4 = new XYZ(setting.MaxX.Value, setting.MaxY.Value, 0);
											if (!v1.IsAlmostEqualTo(v2))
											{
												Line line1 = Line.CreateBound(v1, v2);
												doc.Create.NewDetailCurve(viewSheet, line1);
											}
											if (!v1.IsAlmostEqualTo(v3))
											{
												Line line2 = Line.CreateBound(v1, v3);
												doc.Create.NewDetailCurve(viewSheet, line2);
											}
											if (!v3.IsAlmostEqualTo(v4))
											{
												Line line3 = Line.CreateBound(v3, v4);
												doc.Create.NewDetailCurve(viewSheet, line3);
											}
											if (!v4.IsAlmostEqualTo(v2))
											{
												Line line4 = Line.CreateBound(v4, v2);
												doc.Create.NewDetailCurve(viewSheet, line4);
											}
										}
									}
								}
							}
						}
					}
					tranSheet.Commit();
				}
				catch (Exception ex)
				{
					tranSheet.RollBack();
					Log.Instance.Error(ex);
				}
			}
			return viewSheet;
		}

		/// <summary>
		/// Switches to the temporary sheet, lets the user drag an enclosing box, and returns its
		/// corners. If the user cancels the pick, Revit throws, and the catch restores the previous
		/// view and returns null.
		/// </summary>
		private (double, double, double, double)? getBoundariesFromSheet(UIDocument uiDoc, ViewSheet tempSheet, View lastView)
		{
			Log.Instance.Info($"getBoundariesFromSheet start");
			try
			{
				var doc = uiDoc.Document;
				if (tempSheet != null)
				{
					uiDoc.SetActiveView_Safe(tempSheet);
					uiDoc.RefreshActiveView();
					var selectedBoundaryIds = uiDoc.Selection.PickBox(Autodesk.Revit.UI.Selection.PickBoxStyle.Enclosing, "Select outermost boundary where elements can land on the sheet");
					// Each axis is sorted, so the result is ordered whichever way the box was
					// dragged. For example, corners (2, 5) and (1, 3) give (1, 2, 3, 5).
					var sortedX = new List<double>() { selectedBoundaryIds.Min.X, selectedBoundaryIds.Max.X }.OrderBy(p => p);
					var sortedY = new List<double>() { selectedBoundaryIds.Min.Y, selectedBoundaryIds.Max.Y }.OrderBy(p => p);
					var boundaries = (sortedX.First(), sortedX.Last(), sortedY.First(), sortedY.Last());
					// The previous view is restored before the sheet is deleted, so the sheet
					// being deleted is no longer the active view.
					uiDoc.SetActiveView_Safe(lastView);
					uiDoc.RefreshActiveView();
					using (Transaction tran = new Transaction(doc, "Define Boundaries"))
					{
						tran.Start();
						try
						{
							doc.Delete(tempSheet.Id);
							tran.Commit();
						}
						catch (Exception gex)
						{
							tran.RollBack();
							Log.Instance.Error(gex);
						}
					}
					return boundaries;
				}
			}
			catch (Exception gex)
			{
				uiDoc.SetActiveView_Safe(lastView);
				Log.Instance.Error(gex);
			}
			return null;
		}

		/// <summary>
		/// Acts only when the placement combo box changes to Custom and the row was not already
		/// Custom. It picks bounds as pickTitleblockArea_Click does and stores them on the row's
		/// setting. The flag is set before ShowDialog because showing the window raises
		/// IsVisibleChanged, which commits the pending grid edit.
		/// </summary>
		private void isoViews_Placement_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			Log.Instance.Info($"isoViews_Placement_SelectionChanged start");
			try
			{
				if (isoViews.SelectedIndex == -1 || DialogResult == true)
				{
					return;
				}
				var selectedSettingView = isoViews.SelectedItem as ViewFrames_Revit.Views.ViewCreationIsometricSettingView;
				var comboBox = sender as ComboBox;
				if (comboBox == null)
					return;
				if (comboBox.SelectedValue == null || selectedSettingView.PlacementDisplay == null)
					return;
				if (comboBox.SelectedValue.Equals(ViewFrames.Sheets.SheetPositionType.Custom.GetDescription())
					&& !selectedSettingView.PlacementDisplay.Equals(ViewFrames.Sheets.SheetPositionType.Custom.GetDescription()))
				{
					var fullTitleblockName = string.Empty;
					if (_settingsView.LoadCustomTitleblock && _settingsView.TitleblockMap == null)
					{
						TaskDialog.Show("No Titleblock Selected", "A Custom Titleblock must be selected first");
						return;
					}

					if (_settingsView.LoadCustomTitleblock && _settingsView.TitleblockMap != null)
					{
						fullTitleblockName = BIMProFamilyName.GetFullName(_settingsView.TitleblockMap.FamilyName, _settingsView.TitleblockMap.SymbolName);
					}
					else
					{
						var sSettings = _settingsView.GetSettings();
						if (sSettings == null)
						{
							Log.Instance.Error("DIY Spool Sheets - Settings are null but Settings View is not");
							return;
						}
						var titleblockName = BIMProFamilyName.GetTitleblockName(sSettings.UserSizeSelect);
						fullTitleblockName = BIMProFamilyName.GetFullName(titleblockName, titleblockName);
					}
					
					var boundaryVals = getBoundariesFromUser(fullTitleblockName);
					if (boundaryVals != null)
					{
						selectedSettingView.GetSetting().SetBoundaries(boundaryVals);
					}
					updatedPlacementToCustom = true;
					ShowDialog();
				}
			}
			catch (Exception gex)
			{
				Log.Instance.Error(gex);
			}
		}

		/// <summary>
		/// Same flow as isoViews_Placement_SelectionChanged, applied to the selected elevation row.
		/// </summary>
		private void elevViews_Placement_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			Log.Instance.Info($"elevViews_Placement_SelectionChanged start");
			try
			{
				if (elevViews.SelectedIndex == -1 || DialogResult == true)
				{
					return;
				}
				var selectedSettingView = elevViews.SelectedItem as ViewFrames_Revit.Views.ViewCreationElevationSettingView;
				var comboBox = sender as ComboBox;
				if (comboBox == null)
					return;
				if (comboBox.SelectedValue == null || selectedSettingView.PlacementDisplay == null)
					return;
				if (comboBox.SelectedValue.Equals(ViewFrames.Sheets.SheetPositionType.Custom.GetDescription())
					&& !selectedSettingView.PlacementDisplay.Equals(ViewFrames.Sheets.SheetPositionType.Custom.GetDescription()))
				{
					var fullTitleblockName = string.Empty;
					if (_settingsView.LoadCustomTitleblock && _settingsView.TitleblockMap == null)
					{
						TaskDialog.Show("No Titleblock Selected", "A Custom Titleblock must be selected first");
						return;
					}

					if (_settingsView.LoadCustomTitleblock && _settingsView.TitleblockMap != null)
					{
						fullTitleblockName = BIMProFamilyName.GetFullName(_settingsView.TitleblockMap.FamilyName, _settingsView.TitleblockMap.SymbolName);
					}
					else
					{
						var sSettings = _settingsView.GetSettings();
						if (sSettings == null)
						{
							Log.Instance.Error("DIY Spool Sheets - Settings are null but Settings View is not");
							return;
						}
						var titleblockName = BIMProFamilyName.GetTitleblockName(sSettings.UserSizeSelect);
						fullTitleblockName = BIMProFamilyName.GetFullName(titleblockName, titleblockName);
					}
					var boundaryVals = getBoundariesFromUser(fullTitleblockName);
					if (boundaryVals != null)
					{
						selectedSettingView.GetSetting().SetBoundaries(boundaryVals);
					}
					updatedPlacementToCustom = true;
					ShowDialog();
				}
			}
			catch (Exception gex)
			{
				Log.Instance.Error(gex);
			}
		}

		/// <summary>
		/// Same flow as isoViews_Placement_SelectionChanged, applied to the selected plan row.
		/// </summary>
		private void planViews_Placement_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			Log.Instance.Info($"planViews_Placement_SelectionChanged start");
			try
			{
				if (planViews.SelectedIndex == -1 || DialogResult == true)
				{
					return;
				}
				var selectedSettingView = planViews.SelectedItem as ViewFrames_Revit.Views.ViewCreationPlanSettingView;
				var comboBox = sender as ComboBox;
				if (comboBox == null)
					return;
				if (comboBox.SelectedValue == null || selectedSettingView.PlacementDisplay == null)
					return;
				if (comboBox.SelectedValue.Equals(ViewFrames.Sheets.SheetPositionType.Custom.GetDescription())
					&& !selectedSettingView.PlacementDisplay.Equals(ViewFrames.Sheets.SheetPositionType.Custom.GetDescription()))
				{
					var fullTitleblockName = string.Empty;
					if (_settingsView.LoadCustomTitleblock && _settingsView.TitleblockMap == null)
					{
						TaskDialog.Show("No Titleblock Selected", "A Custom Titleblock must be selected first");
						return;
					}

					if (_settingsView.LoadCustomTitleblock && _settingsView.TitleblockMap != null)
					{
						fullTitleblockName = BIMProFamilyName.GetFullName(_settingsView.TitleblockMap.FamilyName, _settingsView.TitleblockMap.SymbolName);
					}
					else
					{
						var sSettings = _settingsView.GetSettings();
						if (sSettings == null)
						{
							Log.Instance.Error("DIY Spool Sheets - Settings are null but Settings View is not");
							return;
						}
						var titleblockName = BIMProFamilyName.GetTitleblockName(sSettings.UserSizeSelect);
						fullTitleblockName = BIMProFamilyName.GetFullName(titleblockName, titleblockName);
					}
					var boundaryVals = getBoundariesFromUser(fullTitleblockName);
					if (boundaryVals != null)
					{
						selectedSettingView.GetSetting().SetBoundaries(boundaryVals);
					}
					updatedPlacementToCustom = true;
					ShowDialog();
				}
			}
			catch (Exception gex)
			{
				Log.Instance.Error(gex);
			}
		}

		/// <summary>
		/// Set when a placement was just switched to Custom, and cleared once the grids' edits are
		/// committed on the next show.
		/// </summary>
		private bool updatedPlacementToCustom { get; set; }

		/// <summary>
		/// Acts only when the flag is set and the window has just become visible. NewValue arrives
		/// as a boxed bool, and anything else reads as false. Committing all three grids pushes the
		/// pending Custom placement into its row.
		/// </summary>
		private void RunCreateDiySpoolSheetDlg_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			Log.Instance.Info($"RunCreateDiySpoolSheetDlg_IsVisibleChanged start");
			try
			{
				if (updatedPlacementToCustom)
				{
					if ((e.NewValue as bool?).GetValueOrDefault())
					{
						isoViews.CommitEdit();
						elevViews.CommitEdit();
						planViews.CommitEdit();
						updatedPlacementToCustom = false;
					}
				}
			}
			catch (Exception gex)
			{
				Log.Instance.Error(gex);
			}
		}

		#region Events
		/// <summary>
		/// CallerMemberName supplies the property name when this is called from a property. The one
		/// caller here passes "_settingsView" explicitly. With no subscribers, nothing is raised.
		/// </summary>
		internal void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		#endregion
	}
}
