using ObroLix.BRADELIA.WPF.Controls;
using ObroLix.Spools.Views;
using BradeLia;
using BradeLia.Logging;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.UI.Extensions;
using CydeVio;
using CydeVio.UserControls;
using CydeVio.UserControls.ViewModels;
using Spooling;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace ObroLix.Spools.UI
{
	/// <summary>
	/// Interaction logic for RunManageSpoolsDlg.xaml
	/// </summary>
	public partial class RunManageSpoolsDlg : BIMProWindow
	{
		private readonly IDictionary<string, FilterButton> _appliedColumnFilterControls;
		private readonly Dictionary<string, CheckBox> _groupCheckboxes;
		private bool _formLoading = true;
		private bool _dataInitialLoading = true;
		private bool _selectionChanged;
		private bool _packageChange;
		private bool _ignoreSelectionChanged;
		public SpoolManagerDataModel DataModel { get; private set; }

		public Dictionary<SelectionScope, string> ScopeGlyphMap { get; private set; } = new Dictionary<SelectionScope, string>
		{
			{ SelectionScope.Project , "\xF158" },
			{ SelectionScope.View , "\xEB41" },
			{ SelectionScope.Selection , "\xEADF" }
		};

		public List<SelectionScope> SelectionScopes { get; private set; } = EnumExtensions.GetEnumValues<SelectionScope>()
				.Where(x => x != SelectionScope.None).ToList();

		public RunManageSpoolsDlg(SpoolManagerDataModel dataModel)
		{
			this.DataModel = dataModel;
			this.DataContext = DataModel;
			this._appliedColumnFilterControls = new Dictionary<string, FilterButton>();
			this._groupCheckboxes = new Dictionary<string, CheckBox>();
			InitializeComponent();
			this.Loaded += runManageSpoolsDlg_Loaded;
			this.DataModel.SpoolsView.CollectionChanged += spoolsView_CollectionChanged;
		}

		private void groupCheckbox_Initialized(object sender, EventArgs e)
		{
			if (!DataModel.IsGroupingToggled)
				return;
			if (!((sender as CheckBox) is { } checkbox))
				return;
			if (!(checkbox.Content is TextBlock _textBlock))
				return;
			// The checkbox is registered by its header text before any group lookup, so
			// updateGroupCheckbox can find it later even if no group matches yet.
			this._groupCheckboxes[_textBlock.Text] = checkbox;
					if (!(DataModel.SpoolsView.Groups?
						.OfType<CollectionViewGroup>()
						.FirstOrDefault(g => _textBlock.Text == g.Name as string) is { } group))
						return;
			// The same three-state rule as updateGroupCheckbox is used, so a header built after a
			// regroup starts out matching the current selection.
			int count = group.Items
		.Count(s => (s as AssemblyDataModel)?.Selected == true);
			if (count == 0)
			{
				checkbox.IsChecked = false;
			}
			else if (count == group.ItemCount)
			{
				checkbox.IsChecked = true;
			}
			else
			{
				checkbox.IsChecked = null;
			}
		}

		private void runManageSpoolsDlg_Loaded(object sender, RoutedEventArgs e)
		{
			try
			{
				this._formLoading = false;

				this.FindVisualChildren<RibbonButton>()
					.ToList()
					.ForEach(x => x.Click += delegate (object _, RoutedEventArgs __)
					{
						this.tblManageSheets.Focus();
					});
			}
			catch (Exception ex)
			{
				Log.Instance.Error(ex);
			}
		}

		private void btnManageSheetsCancel_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				this.Close();
			}
			catch (Exception ex)
			{
				Log.Instance.Error(ex);
			}
		}

		private void btnSelectAll_Click(object sender, RoutedEventArgs e)
		{
			exitEditMode();
			try
			{
				if (this.tblManageSheets.SelectedItems.Count == this.tblManageSheets.Items.Count)
				{
					this.tblManageSheets.SelectedItems.Clear();
				}
				else
				{
					this.tblManageSheets.SelectAll();
				}
			}
			catch (Exception ex)
			{
				Log.Instance.Error(ex);
			}
		}

		private void myComboBox_MouseLeftButtonUp(object sender, RoutedEventArgs e)
		{
			try
			{
				((ComboBox)sender).IsDropDownOpen = false;
				this.DataModel.CurrentPackagesView.Filter = null;
			}
			catch (Exception ex)
			{
				Log.Instance.Error(ex);
			}
		}

		private void btnBulkRename_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// The dialog is hidden while the model shows its own UI, then reopened modally
				// with ShowDialog. The same hide-and-reshow pattern is used by the other
				// long-running actions.
				this.Hide();
				List<AssemblyDataModel> previouslyModifiedSpools = this.DataModel.SelectedSpools.ToList();
				string mainSpoolName = string.Empty;
				if (previouslyModifiedSpools.Count > 0)
				{
					// The main name is the selected spool whose numeric suffix from
					// GetPrefixSuffix is smallest; ties keep the earlier spool. For example, A-7,
					// give A-3.
					int minRightSideNumber;
					SpoolHelpers.GetPrefixSuffix(previouslyModifiedSpools[0].SpoolName, out var _leftSideOfSpoolName, out var rightSideOfSpoolName);
					minRightSideNumber = rightSideOfSpoolName;
					mainSpoolName = previouslyModifiedSpools[0].SpoolName;
					for (int i = 1; i < previouslyModifiedSpools.Count; i++)
					{
						SpoolHelpers.GetPrefixSuffix(previouslyModifiedSpools[i].SpoolName, out var _, out rightSideOfSpoolName);
						if (rightSideOfSpoolName < minRightSideNumber)
						{
							minRightSideNumber = rightSideOfSpoolName;
							mainSpoolName = previouslyModifiedSpools[i].SpoolName;
						}
					}
					this.DataModel.BulkRename(mainSpoolName);
				}
				this.ShowDialog();
			}
			catch (Exception ex)
			{
				Log.Instance.Error(ex);
			}
		}

		private void btnBulkRenameSelectionOrder_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// Returning before Hide keeps the window visible. The code below indexes the first
				// selected spool, so it needs at least one.
				if(this.DataModel.SelectedSpools.Count() == 0)
				{
					return;
				}
				this.Hide();
				List<AssemblyDataModel> previouslyModifiedSpools = this.DataModel.SelectedSpools.ToList();
				string mainSpoolName = string.Empty;
				int minRightSideNumber;
				SpoolHelpers.GetPrefixSuffix(previouslyModifiedSpools[0].SpoolName, out var _leftSideOfSpoolName, out var rightSideOfSpoolName);
				minRightSideNumber = rightSideOfSpoolName;
				mainSpoolName = previouslyModifiedSpools[0].SpoolName;
				for (int i = 1; i < previouslyModifiedSpools.Count; i++)
				{
					SpoolHelpers.GetPrefixSuffix(previouslyModifiedSpools[i].SpoolName, out var _, out rightSideOfSpoolName);
					if (rightSideOfSpoolName < minRightSideNumber)
					{
						minRightSideNumber = rightSideOfSpoolName;
						mainSpoolName = previouslyModifiedSpools[i].SpoolName;
					}
				}
				this.DataModel.RenameSelectedAssembliesBySelectionOrder(mainSpoolName);
				this.ShowDialog();
			}
			catch (Exception ex)
			{
				Log.Instance.Error(ex);
			}
		}

		private void btnManageSheetsOpen_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				this.DataModel.OpenSelectedSheets();
				this.tblManageSheets.SelectedIndex = -1;
			}
			catch (Exception ex)
			{
				Log.Instance.Error(ex);
			}
		}

		private void btnHasSheet_Click(object sender, MouseButtonEventArgs e)
		{
			try
			{
				// Clicks are ignored while any of F5 to F10 is held. The same guard appears in the
				// other cell-click handlers.
				if (Keyboard.IsKeyDown(Key.F5) || Keyboard.IsKeyDown(Key.F7) || Keyboard.IsKeyDown(Key.F9)
												 || Keyboard.IsKeyDown(Key.F6) || Keyboard.IsKeyDown(Key.F8) || Keyboard.IsKeyDown(Key.F10))
				{
					return;
				}
				if (!(sender is TextBlock textBlock)) return;
				if (!(textBlock.DataContext is AssemblyDataModel cb)) return;
				selectParentRow(textBlock);
				if (!cb.Selected)
				{
					// Clicking an unselected row's cell narrows the selection to that spool alone.
					// Clicking a selected one keeps the multi-selection, so the action runs on all
					// selected spools.
					foreach (var spool in this.DataModel.Spools)
					{
						spool.Selected = false;
					}
					cb.Selected = true;
				}
				this.DataModel.OpenSelectedSheets();
				e.Handled = true;
			}
			catch (Exception ex)
			{
				Log.Instance.Error(ex);
			}
		}

		private void btnHasPdf_Click(object sender, MouseEventArgs e)
		{
			try
			{
				if (Keyboard.IsKeyDown(Key.F5) || Keyboard.IsKeyDown(Key.F7) || Keyboard.IsKeyDown(Key.F9)
												 || Keyboard.IsKeyDown(Key.F6) || Keyboard.IsKeyDown(Key.F8) || Keyboard.IsKeyDown(Key.F10))
				{
					return;
				}
				if (!(sender is TextBlock textBlock)) return;
				if (!(textBlock.DataContext is AssemblyDataModel cb)) return;
				selectParentRow(textBlock);
				if (!cb.Selected)
				{
					foreach (var spool in this.DataModel.Spools)
					{
						spool.Selected = false;
					}
					cb.Selected = true;
				}
				this.DataModel.OpenSelectedPdfs();
				e.Handled = true;
			}
			catch (Exception ex)
			{
				Log.Instance.Error(ex);
			}
		}

		private void btnAddPdf_Click(object sender, MouseButtonEventArgs e)
		{
			try
			{
				if (Keyboard.IsKeyDown(Key.F5) || Keyboard.IsKeyDown(Key.F7) || Keyboard.IsKeyDown(Key.F9)
												 || Keyboard.IsKeyDown(Key.F6) || Keyboard.IsKeyDown(Key.F8) || Keyboard.IsKeyDown(Key.F10))
				{
					return;
				}
				if (!(sender is TextBlock textBlock)) return;
				if (!(textBlock.DataContext is AssemblyDataModel cb)) return;
				selectParentRow(textBlock);
				if (!cb.Selected)
				{
					foreach (var spool in this.DataModel.Spools)
					{
						spool.Selected = false;
					}
					cb.Selected = true;
				}
				this.DataModel.AddPdfForSelectedSpools();
				e.Handled = true;
			}
			catch (Exception ex)
			{
				Log.Instance.Error(ex);
			}
		}

		private void btnAddMAJ_Click(object sender, MouseButtonEventArgs e)
		{
			try
			{
				if (Keyboard.IsKeyDown(Key.F5) || Keyboard.IsKeyDown(Key.F7) || Keyboard.IsKeyDown(Key.F9)
												 || Keyboard.IsKeyDown(Key.F6) || Keyboard.IsKeyDown(Key.F8) || Keyboard.IsKeyDown(Key.F10))
				{
					return;
				}
				if (!(sender is TextBlock textBlock)) return;
				if (!(textBlock.DataContext is AssemblyDataModel cb)) return;
				if (!cb.Selected)
				{
					foreach (var spool in this.DataModel.Spools)
					{
						spool.Selected = false;
					}
					cb.Selected = true;
				}
				this.DataModel.AddMAJForSelectedSpools();
				e.Handled = true;
			}
			catch (Exception ex)
			{
				Log.Instance.Error(ex);
			}
		}

		private void btnRefreshData_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				if (!isConfirmationMessageBoxConfirmed(sender))
				{
					return;
				}
				this.Hide();
				this.DataModel.RefreshData();
				this.ShowDialog();
			}
			catch (Exception ex)
			{
				Log.Instance.Error(ex);
			}
		}


		private void btnManageSheets_Rebuild_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				if (!isConfirmationMessageBoxConfirmed(sender))
					return;
				this.Hide();
				string actionType = (this.DataModel.SelectedSpools?.All(x => !x.HasSheet) ?? false) == false ? (this.DataModel.SelectedSpools?.Any(x => !x.HasSheet) ?? false ? "(Re)Buillt" : "Rebuilt") : "Built";
				int successCount = this.DataModel.UpdateSheets(true, this.DataModel.SelectedSpools);
				if (successCount > 0)
				{
					MessageBox.Show($"{successCount} Spool Sheet(s) Successfully " + actionType, "Spool Sheets Creation Success!");
				}
				this.ShowDialog();
			}
			catch (Exception ex)
			{
				Log.Instance.Error(ex);
			}
		}

		private void btnManageSheets_Update_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// The list is built before the confirmation box is shown, and
				// the number in the box's prompt is the count of all selected spools, not of this
				// filtered list.
				List<AssemblyDataModel> assembliesToOperate = this.DataModel.SelectedSpools.Any() ?
					this.DataModel.SelectedSpools.Where(x => x.HasSheet).ToList() :
					this.DataModel.Spools.Where(x => x.HasSheet && !x.SpoolUpToDate).ToList();
				if (!isConfirmationMessageBoxConfirmed(sender))
					return;
				this.Hide();
				this.DataModel.UpdateSheets(false, assembliesToOperate);
				this.ShowDialog();
			}
			catch (Exception ex)
			{
				Log.Instance.Error(ex);
			}
		}

		private void btnSelectInModel_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				this.DataModel.SelectInModel();
			}
			catch (Exception ex)
			{
				Log.Instance.Error(ex);
			}
		}

		private void editSettings_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				this.Hide();
				var listBoxItem = (sender as Button).FindParent<ComboBoxItem>();
				var _comboBox = listBoxItem.TryFindAncestor<ComboBox>();
				listBoxItem.IsSelected = true;
				var test = _comboBox.SelectedItem as SettingsPath_View;
				DataModel.ModifySettings(test?.FullPath);
				this.ShowDialog();
			}
			catch (Exception ex)
			{
				Log.Instance.Error(ex);
			}
		}

		private void btnManageSheetsExport_Click(object sender, RoutedEventArgs e)
		{
			if (!(sender is RibbonButton))
				return;
			try
			{
				// IsExportActive is off during the export and turned back on afterwards. If the
				// export throws, it stays false.
				this.DataModel.IsExportActive = false;
				this.DataModel.ExportSelectedSheets(this);
				e.Handled = true;
				this.DataModel.IsExportActive = true;
			}
			catch (Exception ex)
			{
				Log.Instance.Error(ex);
			}
		}

		private void btnManageMAJExport_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// The same on/off pairing as the sheet export. An exception leaves
				// IsExportMAJActive false.
				this.DataModel.IsExportMAJActive = false;
				this.DataModel.ExportMAJs(this);
				e.Handled = true;
				this.DataModel.IsExportMAJActive = true;
			}
			catch (Exception ex)
			{
				Log.Instance.Error(ex);
			}
		}

		private void btnFetchData_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				this.DataModel.FetchData();
			}
			catch (Exception ex)
			{
				Log.Instance.Error(ex);
			}
		}

		private void btnManageSheetsUpload_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				this.DataModel.UploadSelectedSheets();
			}
			catch (Exception ex)
			{
				Log.Instance.Error(ex);
			}
		}

		private void btnManageSheetsUploadSettings_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				this.uploadSettingsPopup.IsOpen = !this.uploadSettingsPopup.IsOpen;
			}
			catch (Exception ex)
			{
				Log.Instance.Error(ex);
			}
		}

		private void btnManageMAJSettings_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				this.exportMAJSettingsPopup.IsOpen = !this.exportMAJSettingsPopup.IsOpen;
			}
			catch (Exception ex)
			{
				Log.Instance.Error(ex);
			}
		}

		private void columnFilterSelectionChanged(object sender, FilterSelectionEventArgs2 e)
		{
			if (!(sender is FilterButton filterButton))
				return;
			string filterProperty = filterButton.FilterProperty;
			if (string.IsNullOrEmpty(filterProperty))
				return;
			string filterColumn = filterButton.ColumnName;
			if (string.IsNullOrEmpty(filterColumn))
				return;
			// Only the first button seen for a property is kept, so later filter changes on that
			// property still clear through that first button.
			if (!this._appliedColumnFilterControls.ContainsKey(filterProperty))
			{
				this._appliedColumnFilterControls.Add(filterProperty, filterButton);
			}
			this.DataModel.ApplyFilter(filterProperty, filterColumn, e.SelectedItems.OfType<FilterListItem>());
		}

		private void btnClearAllFilters_Click(object sender, MouseButtonEventArgs e)
		{
			if (this._appliedColumnFilterControls.Any())
			{
				exitEditMode();
				foreach (var filterControl in this._appliedColumnFilterControls)
				{
					filterControl.Value.ClearFilter();
				}
				this._appliedColumnFilterControls.Clear();
			}
		}

		private void btnRemoveTargetFilter_Click(object sender, RoutedEventArgs e)
		{
			if (sender is Button removeButton)
			{
				if (!(removeButton.Tag is string tag) || string.IsNullOrEmpty(tag))
					return;
				if (this._appliedColumnFilterControls.Any() && this._appliedColumnFilterControls.ContainsKey(tag))
				{
					this._appliedColumnFilterControls[tag].ClearFilter();
					this._appliedColumnFilterControls.Remove(tag);
				}
			}
		}

		private void SearchBox_TextChanged(object sender, TextChangedEventArgs e)
		{
			if (!(sender is TextBox textBox))
				return;
			// The filter closes over the TextBox rather than its text, so it always reads the
			// current text. It casts without checking, so it assumes every item is a
			// CheckBoxPackageViewModel.
			this.DataModel.CurrentPackagesView.Filter = x => (x as CheckBoxPackageViewModel).PackageName.Contains(textBox.Text, StringComparison.InvariantCultureIgnoreCase);
		}

		private void changedPackageAssignment(object sender, MouseButtonEventArgs e)
		{
			try
			{
				// Ignored while loading and during grid or package sync, to avoid reassigning
				// packages from programmatic changes.
				if (this._formLoading || this._selectionChanged || this._packageChange)
					return;
				if (sender is Button)
				{
					assignPackage();
				}
				this._packageChange = false;
				this.tblManageSheets.CommitEdit();
			}
			catch (Exception ex)
			{
				Log.Instance.Error(ex);
			}
		}

		private void assignPackage()
		{
			this.tblManageSheets.CancelEdit();
			DataModel.CreatePackage();
			DataModel.UpdateFilters();
		}

		private void dataGridCell_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Enter)
			{
				exitEditMode(false);
			}
			if (!(sender is DataGridCell dataGridCell))
				return;
			dataGridCell.UpdateSelectedRows_KeyDown(e);
		}

		private void spools_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			try
			{
				// Clicks in PDF, sheet, path and spool-name columns are left to those cells' own
				// handlers. Other cells update the row selection here.
				var cell = (e.OriginalSource as DependencyObject).FindParent<DataGridCell>();
				if (cell == null) return;
				var column = cell?.Column;
				if (isSelfManageable(column))
					return;
				if (!(sender is DataGrid dataGrid))
					return;
				dataGrid.UpdateSelectedRows_LeftMousePreviewMouseDown(e);
			}
			catch (Exception ex)
			{
				Log.Instance.Error(ex);;
			}
		}

		private bool isSelfManageable(DataGridColumn column)
		{
			return (column == this.clHasPdf ||
						 column == this.clHasSheet ||
						 column == this.clPdfPath ||
						 column == this.clEditSpoolName);
		}

		private bool isConfirmationMessageBoxConfirmed(object sender)
		{
			// The ribbon button's top caption is used as the verb in the prompt.
			var command = sender is RibbonButton ? (sender as RibbonButton).TextTop : "<command>";

			return MessageBox.Show($"Do you want to {command} " + $"{this.DataModel.SelectedSpools.Count()}" + " Sheet(s)?", "Spool Sheets Message", MessageBoxButton.YesNo)
					 == MessageBoxResult.Yes;
		}

		private void comboBoxColumn_ComboBoxItem_PreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			try
			{
				var listBoxItem = (sender as Button).FindParent<ComboBoxItem>();
				var comboBox = listBoxItem.TryFindAncestor<ComboBox>();
				listBoxItem.IsSelected = true;
				comboBox.IsDropDownOpen = false;
				this.tblManageSheets.CommitEdit();
			}
			catch (Exception ex)
			{
				Log.Instance.Error(ex);
			}
		}

		private void tblManageSheets_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
		{
			try
			{
				if (e.EditAction == DataGridEditAction.Cancel)
					return;
				var assemblyDataModel = this.tblManageSheets.SelectedItem as AssemblyDataModel;
				if (!(e.EditingElement is TextBox text) || e.Column == this.clCmbSettings)
					return;
				if (e.Column == this.clEditSpoolName)
				{
					SetSpoolNameParameter(assemblyDataModel, e, text);
					return;
				}
				var assembliesList = this.tblManageSheets.SelectedItems.OfType<AssemblyDataModel>();
				if (sender is DataGrid dataGrid)
					dataGrid.UpdateSelectedRows_CellEditEnding(e);
				SetParameters(assembliesList, e, text.Text);
			}
			catch (Exception ex)
			{
				Log.Instance.Error(ex);
			}
			finally
			{
				if (e.EditAction == DataGridEditAction.Commit)
				{
					// This runs even when the body returns early or throws, so a committed edit
					// always refilters. The selection is copied first and added back because
					// UpdateFilters can rebuild the view and lose the grid's selected rows.
					var selectedSpools = this.tblManageSheets.SelectedItems.OfType<AssemblyDataModel>().ToList();
					this.DataModel.UpdateFilters();
					this.tblManageSheets.SelectedItems.Clear();
					foreach (var assemblyDataModelItem in selectedSpools)
						this.tblManageSheets.SelectedItems.Add(assemblyDataModelItem);
				}
			}
		}

		private void SetSpoolNameParameter(AssemblyDataModel assemblyDataModel, DataGridCellEditEndingEventArgs e, TextBox controlText)
		{
			if (e.Column == this.clEditSpoolName)
			{
				var newName = assemblyDataModel?.SetSpoolName(controlText.Text);
				if (controlText.Text != newName)
					controlText.Text = newName;
			}
			// Clearing SelectedIndex after a rename deselects the grid rows, which through
			// tblManageSheets_SelectionChanged also clears the models' Selected flags.
			this.tblManageSheets.SelectedIndex = -1;
		}

		private void SetParameters(IEnumerable<AssemblyDataModel> assemblyDataModels, DataGridCellEditEndingEventArgs e, string controlText)
		{
			foreach (var assemblyDataModel in assemblyDataModels)
			{
				if (e.Column == this.clArea)
				{
					assemblyDataModel?.SetSpoolArea(controlText);
				}
			}
		}

		private void package_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			try
			{
				if (this._formLoading || this._selectionChanged || this._packageChange)
					return;
					if (!(e.AddedItems.OfType<CheckBoxPackageViewModel>().FirstOrDefault() is { } checkBoxPackageViewModel))
						return;
				// _packageChange stops changedPackageAssignment and re-entrant SelectionChanged
				// calls from acting while SetPackageData and CommitEdit run. An exception before
				// the reset leaves it set and blocks later package changes.
				this._packageChange = true;
				List<AssemblyDataModel> selectedSpools = this.DataModel.SelectedSpools.ToList();
				DataModel.SetPackageData(selectedSpools, checkBoxPackageViewModel.PackageName, checkBoxPackageViewModel.PackageId);
				this.DataModel.UpdateFilters();
				this.tblManageSheets.CommitEdit();
				this._packageChange = false;
			}
			catch (Exception ex)
			{
				Log.Instance.Error(ex);
			}
		}

		private void Scope_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			try
			{
				foreach (var assemblyDataModelItem in this.DataModel.SelectedSpools)
					this.tblManageSheets.SelectedItems.Add(assemblyDataModelItem);

				this.tblManageSheets.Focus();
			}
			catch (Exception ex)
			{
				Log.Instance.Error(ex);
			}
		}

		private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			try
			{
				// Only real user switches count. Initial binding has no RemovedItems, and a closed
				// dropdown means the change came from code.
				if (this._ignoreSelectionChanged || e.AddedItems.Count < 1 || e.RemovedItems.Count < 1)
					return;
				if (!(sender is ComboBox targetComboBox))
					return;
				var selectedSetting = e.AddedItems.OfType<SettingsPath_View>().FirstOrDefault();
				if (!targetComboBox.IsDropDownOpen)
					return;
				UpdateComboBox(targetComboBox, selectedSetting);
			}
			catch (Exception ex)
			{
				Log.Instance.Error(ex);
			}
		}

		private void changedTemplateSettingsAssignment(object sender, EventArgs e)
		{
			try
			{
				if (!(sender is ComboBox comboBox))
					return;
				var selectedSetting = (SettingsPath_View)comboBox.SelectedItem;
				UpdateComboBox(comboBox, selectedSetting);
			}
			catch (Exception ex)
			{
				Log.Instance.Error(ex);
			}
		}

		private void UpdateComboBox(ComboBox comboBox, SettingsPath_View userSelection)
		{
			if (!(userSelection?.IsActionColumn ?? false))
			{
				// The selection is copied before UpdateFilters, because refiltering can drop rows
				// from the grid's selection. The copy is added back afterwards so the same spools
				// stay selected.
				var previouslyModifiedSpools = this.DataModel.SelectedSpools.ToList();
				this.tblManageSheets.UpdateSelectedRows(nameof(AssemblyDataModel.SettingsPath), userSelection);
				this.tblManageSheets.SelectedItems.Clear();
				DataModel.UpdateFilters();
				previouslyModifiedSpools.ForEach(s => this.tblManageSheets.SelectedItems.Add(s));
				this.tblManageSheets.Focus();
			}
			else
			{
				// Action entries in the settings combo map by name to a callback instead of a
				// path. The callback reports whether a usable setting came back and which setting
				// to apply to the selected rows.
				if (!DataModel.SpecialSelectionActionMap.TryGetValue(userSelection?.Name, out Func<(bool IsSelectionValid, SettingsPath_View NewSelection)> setting))
					return;
				// While set, ComboBox_SelectionChanged returns at once, so assigning
				// comboBox.SelectedItem below does not run UpdateComboBox again. Every path that
				// sets it must clear it, or later combo changes are ignored.
				this._ignoreSelectionChanged = true;
				this.Hide();
				var result = setting();  //command executed by key name.
				if (!result.IsSelectionValid)
				{
					this.tblManageSheets.CancelEdit();
					this._ignoreSelectionChanged = false;
				}
				else
				{
					var previouslyModifiedSpools = this.DataModel.SelectedSpools.ToList();
					this.tblManageSheets.UpdateSelectedRows(nameof(AssemblyDataModel.SettingsPath), result.NewSelection);
					this.tblManageSheets.SelectedItems.Clear();
					comboBox.SelectedItem = result.NewSelection;
					DataModel.UpdateFilters();
					previouslyModifiedSpools.ForEach(s => this.tblManageSheets.SelectedItems.Add(s));
					DataModel.NotifyPropertyChanged("SettingsPaths");
					this._ignoreSelectionChanged = false;
				}
				this.ShowDialog();
				this.tblManageSheets.Focus();
			}
		}

		private void groupCheckbox_Clicked(object sender, RoutedEventArgs e)
		{
			if (!DataModel.IsGroupingToggled)
				return;
			if (!((sender as CheckBox) is { } checkbox))
				return;
			if (!(checkbox.Content is TextBlock _textBlock))
				return;
			if (!(DataModel.SpoolsView.Groups?
					.OfType<CollectionViewGroup>()
					.FirstOrDefault(g => _textBlock.Text == g.Name as string) is { } group))
				return;

			var isChecked = checkbox.IsChecked.GetValueOrDefault();
			foreach (var s in group.Items)
			{
				if (isChecked)
				{
					this.tblManageSheets.SelectedItems.Add(s);
				}
				else
				{
					this.tblManageSheets.SelectedItems.Remove(s);
				}
			}
		}

		private void changedPrintSettingsAssignment(object sender, EventArgs e)
		{
			try
			{
				var comboBox = sender as ComboBox;
				if (!(this.DataContext is SpoolManagerDataModel parentView))
					return;
				foreach (var currentItem in parentView.SelectedSpools.ToList())
				{
					parentView.UpdatePrintSetting(currentItem, comboBox.SelectedItem.ToString());
				}
				this.tblManageSheets.CommitEdit();
			}
			catch (Exception ex)
			{
				Log.Instance.Error(ex);
			}
		}

		private void tblManageSheets_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			try
			{
				// _selectionChanged is set while Selected flags are pushed from the grid into the
				// models, so package handlers fired by those updates return without acting.
				this._selectionChanged = true;
				// Only items whose Selected flag actually changes are touched, so a flag already
				// in sync does not trigger another group checkbox update.
				foreach (var removedSpoolItem in e.RemovedItems.OfType<AssemblyDataModel>())
				{
					if (removedSpoolItem.Selected)
					{
						removedSpoolItem.Selected = false;
						if (DataModel.IsGroupingToggled)
						{
							updateGroupCheckbox(removedSpoolItem);
						}
					}
				}
				foreach (var addedSpoolItem in e.AddedItems.OfType<AssemblyDataModel>())
				{
					if (!addedSpoolItem.Selected)
					{
						addedSpoolItem.Selected = true;
						if (DataModel.IsGroupingToggled)
						{
							updateGroupCheckbox(addedSpoolItem);
						}
					}
				}
				this._selectionChanged = false;
				DataModel.SelectionChanged();
			}
			catch (Exception ex)
			{
				Log.Instance.Error(ex);
			}
		}

		private void tblManageSheetsRow_Selected(object sender, RoutedEventArgs e)
		{
			if (!(sender is DataGridRow dataGridRow))
				return;
			if (!(dataGridRow.FindChild<CheckBox>("checkboxSelected") is { } selectedCheckbox))
				return;
			// When the mouse is directly on the row's checkbox, the checkbox's own click drives
			// the change, so it is not set here a second time.
			if(selectedCheckbox.IsMouseDirectlyOver && selectedCheckbox.IsMouseOver)
				return;
			if (selectedCheckbox.IsChecked.GetValueOrDefault())
				return;
			selectedCheckbox.IsChecked = true;
		}

		private void tblManageSheetsRow_Unselected(object sender, RoutedEventArgs e)
		{
			if (!(sender is DataGridRow dataGridRow))
				return;
			if (!(dataGridRow.FindChild<CheckBox>("checkboxSelected") is { } selectedCheckbox))
				return;
			if (selectedCheckbox.IsMouseDirectlyOver && selectedCheckbox.IsMouseOver)
				return;
			if (selectedCheckbox.IsChecked == false)
				return;
			selectedCheckbox.IsChecked = false;
		}

		private void checkboxSelected_Clicked(object sender, RoutedEventArgs e)
		{
			if (!(sender is CheckBox checkbox))
				return;
			if (checkbox.IsChecked == false)
			{
				if ((checkbox.Tag as DataGridRow) is { } dataRow)
				{
					if (dataRow.IsSelected)
					{
						dataRow.IsSelected = false;
					}
				}
			}
		}

		private void updateGroupCheckbox(AssemblyDataModel spool)
		{
			// The group is found by SpoolName, so spools that share a name resolve to the first
			// group holding that name. The group's checkbox is looked up by group name and is
			// missing until groupCheckbox_Initialized has registered it.
			if (!((DataModel.SpoolsView.Groups?
				.OfType<CollectionViewGroup>()
				.FirstOrDefault(g => g.Items.OfType<AssemblyDataModel>().Any(s => s.SpoolName == spool.SpoolName)) is { } group) &&
				this._groupCheckboxes.TryGetValue(group.Name as string, out CheckBox checkbox)))
				return;
			// Three-state result: none selected gives false, all selected gives true, anything
			// else gives null (indeterminate). For example, 2 of 5 selected gives null.
			int count = group.Items
				.Count(s => (s as AssemblyDataModel)?.Selected == true);
			if (count == 0)
			{
				checkbox.IsChecked = false;
			}
			else if (count == group.ItemCount)
			{
				checkbox.IsChecked = true;
			}
			else
			{
				checkbox.IsChecked = null;
			}
		}

		private void dataGrid_Sorting(object sender, DataGridSortingEventArgs e)
		{
			try
			{
				var col = e.Column;
				var dataGridColumn = e.Column;
				if (dataGridColumn != null)
				{
					// Sorting goes through the model only when SortMemberPath names an
					// AssemblyDataModel property. Otherwise the grid's default sort runs.
					var property = typeof(AssemblyDataModel).GetProperty(dataGridColumn.SortMemberPath);
					if (property != null)
					{
						var sortDirection = DataModel.SortSpoolsView(col.SortDirection, property.Name);
						col.SortDirection = sortDirection;
						e.Handled = true;
					}
				}
			}
			catch (Exception ex)
			{
				Log.Instance.Error(ex);
			}
		}

		private void window_Closing(object sender, CancelEventArgs e)
		{
			try
			{
				DataModel.Window_Closing(this, e);
			}
			catch (Exception ex)
			{
				Log.Instance.Error(ex);
			}
		}

		private void tblManageSheetsColumnHeader_Click(object sender, RoutedEventArgs e)
		{
			exitEditMode();
			this.DataModel.SpoolsView.SortDescriptions.Clear();
		}

		private void searchTextBox_GotFocus(object sender, RoutedEventArgs e)
		{
			exitEditMode();
		}
		 
		private void exitEditMode(bool saveChanges = true)
		{
			// Commit or cancel runs only while the view has an item open for editing.
			if (this.DataModel.SpoolsView is ListCollectionView listCollectionView)
			{
				if (listCollectionView.IsEditingItem)
				{
					if (saveChanges)
					{
						this.tblManageSheets.CommitEdit();
					}
					else
					{
						this.tblManageSheets.CancelEdit();
					}
				}
			}
		}

		private void searchButton_Click(object sender, RoutedEventArgs e)
		{
			this.DataModel.SearchText = string.Empty;
		}

		private void clearPDFContextMenu_Click(object sender, RoutedEventArgs e)
		{
			if (!(sender is MenuItem))
				return;
			var selectedSpools = this.DataModel.SelectedSpools;
			// Returns on an empty selection. A null selection reaches the loop unchanged.
			if (selectedSpools != null && !selectedSpools.Any())
				return;
			foreach (var item in selectedSpools)
			{
				item.PdfPath = "";
				item.SetPDFPathParameter("");
			}
		}

		private void clearMAJContextMenu_Click(object sender, RoutedEventArgs e)
		{
			if (!(sender is MenuItem))
				return;
			var selectedSpools = this.DataModel.SelectedSpools;
			if (selectedSpools != null && !selectedSpools.Any())
				return;
			foreach (var item in selectedSpools)
			{
				item.MAJPath = "";
				item.SetMAJPathParameter("");
			}
		}

		private void spoolsView_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Runs once, on the first change after the data loads, to copy the model's selection
			// into the grid.
			if (this._dataInitialLoading)
			{
				this._dataInitialLoading = false;

				DataModel.UpdateAfterDataLoaded();
				foreach (var spool in this.DataModel.SelectedSpools)
					this.tblManageSheets.SelectedItems.Add(spool);

				this.tblManageSheets.Focus();
			}
		}

		private void selectParentRow(TextBlock textBlock)
		{
			var dataGridRow = DataGridRow.GetRowContainingElement(textBlock);
			// Clicking a cell in an unselected row replaces the grid selection with that row.
			if (!dataGridRow.IsSelected)
			{
				this.tblManageSheets.SelectedItems.Clear();
				dataGridRow.IsSelected = true;
			}
		}
	}
}
