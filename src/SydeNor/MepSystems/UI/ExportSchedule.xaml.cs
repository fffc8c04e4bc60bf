/*
 * A modal dialog for editing the lists of insert, panel-schedule and switchboard-schedule
 * configurations and the export folder. The constructor wraps the given collections in an
 * ExportScheduleVM, which becomes the window's DataContext, and binds each of three grids to one
 * option list from it. OK and Cancel set DialogResult, which closes the dialog and returns that
 * value from ShowDialog.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using ObroLix.BRADELIA.WPF.Controls;
using SydeNor.MepSystems.PanelSchedule;
using System.Collections.ObjectModel;

namespace SydeNor.MepSystems.UI
{
    public partial class ExportSchedule : BIMProWindow
    {
        private ExportScheduleVM model;
        public ExportScheduleVM Model
        {
            get
            {
                // The field is set in the constructor, so the DataContext fallback is only used if
                // the field is still null.
                if (this.model == null)
                {
                    this.model = DataContext as ExportScheduleVM;
                }

                return this.model;
            }
        }

        public ExportSchedule(IEnumerable<string> panelConfigurationNames, ObservableCollection<Insert> panelInserts,
            ObservableCollection<Schedule> panelSchedules, ObservableCollection<Insert> switchboardSchedules, string folder)
        {
            this.InitializeComponent();
            this.model = new ExportScheduleVM(panelInserts, panelSchedules, switchboardSchedules, folder);
            // Each grid also gets the view model as its DataContext, with its rows coming from a
            // single option list.
            this.DataContext = this.model;

            this.DataGridPanelInserts.DataContext = this.model;
            this.DataGridPanelInserts.ItemsSource = this.model.PanelInsertOptions;

            this.DataGridPanelSchedules.DataContext = this.model;
            this.DataGridPanelSchedules.ItemsSource = this.model.PanelScheduleOptions;

            this.DataGridSwitchboardSchedules.DataContext = this.model;
            this.DataGridSwitchboardSchedules.ItemsSource = this.model.SwitchboardScheduleOptions;
        }

        private void ButtonOKClick(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a window shown with ShowDialog closes it.
            this.DialogResult = true;
        }

        private void ButtonCancelClick(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void ChooseFoder_Click(object sender, RoutedEventArgs e)
        {
            FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();
            if (folderBrowserDialog.ShowDialog().Equals(System.Windows.Forms.DialogResult.OK))
            {
                // The chosen path goes to the view model; cancelling leaves the folder unchanged.
                this.Model.Folder = folderBrowserDialog.SelectedPath;
            }
        }
    }
}
