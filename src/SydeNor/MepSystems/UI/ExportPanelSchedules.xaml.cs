/*
 * Shows one row per panel so the user can choose whether and how each panel's schedule is
 * exported. The constructor builds a PanelExportData row for every key of panelData, with default
 * insert options. Changing a row's export type re-filters that row's configuration options from
 * one of the three collections it was given. panelData values are read as "circuits:phases"
 * strings, and circuit and phase counts decide which configurations fit. The Edit button opens
 * ExportSchedule with the same collections, and the Export button only closes the window, leaving
 * the rows in exportData.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using ObroLix.BRADELIA.WPF.Controls;
using SydeNor.MepSystems.PanelSchedule;

namespace SydeNor.MepSystems.UI
{
    /// <summary>
    /// Interaction logic for ExportPanelSchedules.xaml
    /// </summary>
    public partial class ExportPanelSchedules : BIMProWindow
    {
        /// <summary>
        /// Keyed by panel name; Key holds the equipment type and Value holds a "circuits:phases"
        /// string that the filters below split on ':'.
        /// </summary>
        private Dictionary<string, KeyValuePair<string, string>> panelData { get; set; }
        /// <summary>
        /// The order matters, because the constructor uses index 0 ("Panel Insert") as each row's
        /// default type, and the strings must match the case labels in the selection handler.
        /// </summary>
        private List<string> ExportTypeOptions { get; set; }
        private IEnumerable<string> panelNames { get; set; }
        private IEnumerable<string> panelConfigurationNames { get; set; }
        private ObservableCollection<Insert> panelInserts { get; set; }
        private ObservableCollection<Schedule> panelSchedules { get; set; }
        private ObservableCollection<Insert> switchboardSchedules { get; set; }
        /// <summary>
        /// Public, so the row choices stay readable after the window closes.
        /// </summary>
        public List<PanelExportData> exportData { get; set; }
        private string folder { get; set; }

        public string Folder
        {
            get => folder;
            set
            {
                // The grid label is only rewritten when the path actually changes.
                if (!folder.Equals(value))
                {
                    folder = value;
                    this.folderLocation.Content = folder;
                }
            }
        }

        public ExportPanelSchedules(Dictionary<string, KeyValuePair<string, string>> panelData,
            IEnumerable<string> panelConfigurationNames, ObservableCollection<Insert> panelInserts,
            ObservableCollection<Schedule> panelSchedules, ObservableCollection<Insert> switchboardSchedules, string folder)
        {
            this.InitializeComponent();
            this.panelData = panelData;
            // This is a snapshot of the keys, so the row order follows the dictionary's
            // enumeration order at construction.
            this.panelNames = this.panelData.Keys.ToList();
            this.panelConfigurationNames = panelConfigurationNames;
            this.panelInserts = panelInserts;
            this.panelSchedules = panelSchedules;
            this.switchboardSchedules = switchboardSchedules;
            this.folder = folder;
            this.folderLocation.Content = this.folder;
            ExportTypeOptions = new List<string> {"Panel Insert", "Panel Schedule", "Switchboard Schedule"};
            
            exportData = new List<PanelExportData>();
            foreach (var panelName in this.panelNames)
            {
                var circuitCount = 0; 
                // If parsing fails, circuitCount stays 0 and every insert passes the filter; for
                // "42:3" only inserts with NumberOfCircuits of 42 or more are kept.
                int.TryParse(this.panelData[panelName].Value.Split(':')[0], out circuitCount);
                // The default configuration is the first fitting insert in collection order, or
                // null when none fits. The options are the distinct ExportConfiguration keys;
                // ToDictionary throws if two fitting inserts share one. NumberOfCircuits must
                // parse as an int, or int.Parse throws.
                PanelExportData d = new PanelExportData()
                {
                    Export = true,
                    PanelName = panelName,
                    PanelConfigurationName = panelInserts.Where(x=> int.Parse(x.NumberOfCircuits) >= circuitCount).FirstOrDefault()?.ExportConfiguration,
                    ConfigurationOptions = new ObservableCollection<string>(panelInserts.Where(x=> int.Parse(x.NumberOfCircuits) >= circuitCount).ToDictionary(x=> x.ExportConfiguration, x=> x.NumberOfCircuits).Keys),
                    PanelConfigurationType = ExportTypeOptions[0],
                    PanelInserts = panelInserts,
                    PanelSchedules = panelSchedules,
                    SwitchboardSchedules = switchboardSchedules,
                    ExportTypeOptions = ExportTypeOptions
                };
                exportData.Add(d);
            }

            // With no panels, the grid is left unbound.
            if (exportData.Count > 0)
            {
                this.selectedPanelDataGrid.DataContext = exportData[0];
                this.selectedPanelDataGrid.ItemsSource = exportData;
            }
        }


        private void EditButton_Click(object sender, RoutedEventArgs e)
        {
            // The same collection references and the folder held here are passed in, and the
            // dialog's result is not checked. Rows already built keep the options computed earlier
            // until their type is changed again.
            var exportSchedule = new ExportSchedule(panelConfigurationNames, panelInserts, panelSchedules,
                switchboardSchedules, folder);
            exportSchedule.ShowDialog();
        }

        private void exportButton_Click(object sender, RoutedEventArgs e)
        {
            // No export happens here; the selections stay in exportData.
            this.Close();
            
        }

        private void folderButton_Click(object sender, RoutedEventArgs e)
        {
            FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();
            // Cancelling the browser leaves Folder unchanged.
            if (folderBrowserDialog.ShowDialog().Equals(System.Windows.Forms.DialogResult.OK))
            {
                this.Folder = folderBrowserDialog.SelectedPath;
            }
        }

        private void exportConfigurationTypeComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The handler acts on the grid's selected row, not on the row that owns the combo box,
            // so it relies on the edited row also being selected.
            int index = this.selectedPanelDataGrid.SelectedIndex;
            var selectedComboBox = sender as System.Windows.Controls.ComboBox;
            if (index != -1)
            {
                var currentPanelData = this.selectedPanelDataGrid.Items[index] as PanelExportData;
                var circuitCount = 0;
                var phaseCount = 0;
                // panelData Value must contain a ':', or reading panelNumbers[1] throws; an
                // unparsable part leaves its count at 0.
                var equipmentType = this.panelData[currentPanelData.PanelName].Key;
                var panelNumbers = this.panelData[currentPanelData.PanelName].Value.Split(':');
                int.TryParse(panelNumbers[0], out circuitCount);
                int.TryParse(panelNumbers[1], out phaseCount);
                
                switch (selectedComboBox.SelectedValue as string)
                {
                    case "Panel Insert":
                    {
                        // This is the same rule as the constructor, with fitting inserts being
                        // those with at least as many circuits as the panel.
                        var filteredInserts = panelInserts.Where(x => int.Parse(x.NumberOfCircuits) >= circuitCount);
                        if (filteredInserts.Count() > 0)
                        {
                            // This replaces the option list and resets the chosen configuration to
                            // the first fit, so an earlier choice for this row is dropped.
                            currentPanelData.ConfigurationOptions = new ObservableCollection<string>(filteredInserts.ToDictionary(x => x.ExportConfiguration, x =>x.NumberOfCircuits).Keys);
                            currentPanelData.PanelConfigurationName = filteredInserts.FirstOrDefault().ExportConfiguration;
                            
                        }
                        else
                        {
                            System.Windows.MessageBox.Show(
                                "There were no compatible panel schedules found." +
                                "\nPlease visit your export settings to define a compatible schedule", "VALRELIO WireWorks");
                            // This rolls the combo box back to the item it just left. Setting
                            // SelectedIndex raises SelectionChanged again, so this handler reruns
                            // for the restored type.
                            selectedComboBox.SelectedIndex = selectedComboBox.Items.IndexOf(e.RemovedItems[0]);
                        }

                        break;
                    }
                    case "Panel Schedule":
                    {
                        // Only panels whose equipment type string is exactly "PanelBoard" may use
                        // panel schedules.
                        if (equipmentType == "PanelBoard")
                        {
                            // Unlike inserts, schedules must also match the phase count exactly;
                            // for "42:3", a 42-circuit, 1-phase schedule is rejected.
                            var filteredSchedules = panelSchedules.Where(x => int.Parse(x.NumberOfCircuits) >= circuitCount && int.Parse(x.NumberOfPhases) == phaseCount);
                            if (filteredSchedules.Count() > 0)
                            {
                                currentPanelData.ConfigurationOptions = new ObservableCollection<string>(filteredSchedules.ToDictionary(x => x.ExportConfiguration, x =>x.NumberOfCircuits).Keys);
                                currentPanelData.PanelConfigurationName = panelSchedules.Where(x=> int.Parse(x.NumberOfCircuits) >= circuitCount && int.Parse(x.NumberOfPhases) == phaseCount).FirstOrDefault().ExportConfiguration;
                            }
                            else
                            {
                                System.Windows.MessageBox.Show(
                                    "There were no compatible panel schedules found." +
                                    "\nPlease visit your export settings to define a compatible schedule", "VALRELIO WireWorks");
                                selectedComboBox.SelectedIndex = selectedComboBox.Items.IndexOf(e.RemovedItems[0]);
                            }
                        }
                        else
                        {
                            System.Windows.MessageBox.Show(
                                "Panel schedules are only compatible with Panel Boards.\n The selected equipment type is: " + equipmentType,
                                "VALRELIO WireWorks");
                            selectedComboBox.SelectedIndex = selectedComboBox.Items.IndexOf(e.RemovedItems[0]);
                        }
                        break;
                    }
                    case "Switchboard Schedule":
                    {
                        // Switchboard schedules are limited to the equipment type "Switchboard"
                        // and filtered by circuit count only.
                        if (equipmentType == "Switchboard")
                        {
                            var filteredInserts = switchboardSchedules.Where(x => int.Parse(x.NumberOfCircuits) >= circuitCount);
                            if (filteredInserts.Count() > 0)
                            {
                                currentPanelData.ConfigurationOptions = new ObservableCollection<string>(filteredInserts.ToDictionary(x => x.ExportConfiguration, x =>x.NumberOfCircuits).Keys);
                                currentPanelData.PanelConfigurationName = switchboardSchedules.Where(x=> int.Parse(x.NumberOfCircuits) >= circuitCount).FirstOrDefault().ExportConfiguration;
                            }
                            else
                            {
                                System.Windows.MessageBox.Show(
                                    "There were no compatible panel schedules found." +
                                    "\nPlease visit your export settings to define a compatible schedule", "VALRELIO WireWorks");
                                selectedComboBox.SelectedIndex = selectedComboBox.Items.IndexOf(e.RemovedItems[0]);
                            }
                        }
                        else
                        {
                            System.Windows.MessageBox.Show(
                                "Switchboard schedules are only compatible with Switchboard Boards.\n The selected equipment type is: " + equipmentType,
                                "VALRELIO WireWorks");
                            selectedComboBox.SelectedIndex = selectedComboBox.Items.IndexOf(e.RemovedItems[0]);
                        }

                        break;
                    }
                    default:
                    {
                        
                        break;
                    }

                }
            }
            // Forces the grid to re-measure so it picks up the replaced option lists.
            this.selectedPanelDataGrid.UpdateLayout();
        }
    }
}
