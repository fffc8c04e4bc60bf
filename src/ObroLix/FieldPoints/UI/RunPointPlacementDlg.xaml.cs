/*
 * Shows a dialog where the user picks a field point type and status, then edits the saved
 * placement setting that matches that type through data binding. The constructor fills both combo
 * boxes with enum descriptions, removes double quotes from the stored settings, and wraps them in
 * a view before the controls exist. Choosing a point type swaps the DataContext to the matching
 * setting. The closing handler writes the settings back to XML whether the user chose OK or
 * Cancel.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using Visibility = System.Windows.Visibility;
using System.Windows.Controls;
using System.Windows.Input;
using Autodesk.Revit.DB;
using BradeLia.Net.Extensions.Primitives;
using ObroLix.BRADELIA.WPF.Controls;
using BradeLia.XMLSettings;
using FieldPoints;
using ObroLix.FieldPoints.Views;

namespace ObroLix.FieldPoints.UI
{
	/// <summary>
	/// Interaction logic for RunPointPlacementDlg.xaml
	/// </summary>
	public partial class RunPointPlacementDlg : BIMProWindow
	{
		private PointPlacementSettings _settings => _xmlSettings.XMLSettings;
		internal PointPlacementSettingView SelectedSetting;
		private PointPlacementSettingsView _settingsView;
		private SettingsXML<PointPlacementSettings> _xmlSettings;
		private FabricationConfiguration _config;
		private string _modelTitle;

		internal RunPointPlacementDlg(FabricationConfiguration config,
			SettingsXML<PointPlacementSettings> settings, string title)
		{
			var pointTypes = new List<string>
			{
				FieldPointType.Control.GetDescription(),
				FieldPointType.Layout.GetDescription(),
				FieldPointType.Hanger.GetDescription(),
				FieldPointType.Slab.GetDescription(),
				FieldPointType.Sleeve.GetDescription(),
				FieldPointType.Penetration.GetDescription()
			};

			var status = new List<string>
			{
				FieldPointStatus.StakeOut.GetDescription(),
				FieldPointStatus.Staked.GetDescription(),
				FieldPointStatus.Verify.GetDescription(),
				FieldPointStatus.Verified.GetDescription(),
				FieldPointStatus.AsBuilt.GetDescription(),
				FieldPointStatus.Existing.GetDescription(),
				FieldPointStatus.ControlPoint.GetDescription(),
				FieldPointStatus.Monument.GetDescription(),
				FieldPointStatus.Target.GetDescription()
			};

			_config = config;
			_modelTitle = title;
			_xmlSettings = settings;

			// Strip out quotes
			foreach (var set in _settings.Settings)
			{
				set.Description = set.Description.Replace("\"", string.Empty);
				set.Prefix = set.Prefix.Replace("\"", string.Empty);
				set.Suffix = set.Suffix.Replace("\"", string.Empty);
			}

			// The view is built after cleanup so it only ever sees quote-free values.
			_settingsView = new PointPlacementSettingsView(_settings);

			InitializeComponent();

			cmbPointType.ItemsSource = pointTypes;
			// Index 0 makes Control, and below StakeOut, the starting choices.
			cmbPointType.SelectedIndex = 0;

			cmbStatus.ItemsSource = status;
			cmbStatus.SelectedIndex = 0;
		}

		private void Window_KeyDown(object sender, KeyEventArgs e)
		{
			switch (e.Key)
			{
				case Key.Enter:
					// The key arguments can be passed on because KeyEventArgs derives from
					// RoutedEventArgs.
					btnOK_Click(sender, e);
					break;
				case Key.Escape:
					btnCancel_Click(sender, e);
					break;
			}
		}

		private void Win_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			_xmlSettings.SerializeToXML();
		}

		private void btnOK_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = true;
			Close();
		}

		private void btnCancel_Click(object sender, RoutedEventArgs e)
		{
			// Cancel leaves DialogResult unset, unlike OK, but Win_Closing still saves any edits
			// already made.
			Close();
		}

		private void PointType_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			var combo = sender as ComboBox;
			if (combo == null || combo.SelectedIndex == -1) { return; }

			var _pointType = combo.SelectedItem as string;

			// Find matching instance
			var pointTypeSetting = _settingsView.Settings.FirstOrDefault(p => p.PointTypeDisplay == _pointType);

			// Detach data context completely to flush bindings
			DataContext = null;

			// && binds tighter than ||, so Layout always shows the checkbox while Hanger shows it
			// only with a valid configuration.
			if (_pointType == FieldPointType.Hanger.GetDescription() && _config.HasValidConfiguration() 
				|| _pointType == FieldPointType.Layout.GetDescription())
            {
				cbSupplementPointDescription.Visibility = Visibility.Visible;
            }
			else { cbSupplementPointDescription.Visibility = Visibility.Hidden; }

			// Assign new source
			SelectedSetting = pointTypeSetting;

			// REATTACH data context immediately to refresh UI
			DataContext = SelectedSetting;
		}

		// Won't allow box to have quotes
		private void stripOutQuotes(object sender, KeyEventArgs e)
		{
			var box = sender as TextBox;
			if (box != null && box.Text.Contains("\""))
			{
				box.Text = box.Text.Replace("\"", string.Empty);

				// Setting Text moves the caret, so it is put back at the end to let typing
				// continue.
				box.SelectionStart = box.Text.Length;
				box.SelectionLength = 0;
			}
		}
 
	}
}
