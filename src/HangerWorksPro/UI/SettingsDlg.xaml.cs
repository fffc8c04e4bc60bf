/*
 * Code-behind for the settings dialog. It sets the given view model as DataContext, lets the user
 * add and delete service definitions, and records in Save whether the dialog closed through the
 * save or the cancel button.
 */
using HangerWorksPro.ViewModels;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace HangerWorksPro.UI
{
    /// <summary>
    /// Interaction logic for SettingsDlg.xaml
    /// </summary>
    public partial class SettingsDlg
    {
        /// <summary>
        /// Stays false unless Save and Close is clicked, including when the window is closed some
        /// other way.
        /// </summary>
        public bool Save { get; private set; }

        private Settings_ViewModel Settings_ViewModel { get; }

        /// <summary>
        /// Interaction logic for SettingsDlg.xaml
        /// </summary>
        public SettingsDlg(Settings_ViewModel settings_ViewModel)
        {
            InitializeComponent();
            Settings_ViewModel = settings_ViewModel;
            this.DataContext = settings_ViewModel;
        }

        private void btn_AddCustomService_Click(object sender, RoutedEventArgs e)
        {
            // The handler takes the view model from the button's DataContext rather than the
            // stored field, and does nothing if that context is not a Settings_ViewModel.
            Settings_ViewModel settings_VM = (sender as Button)?.DataContext as Settings_ViewModel;
            if (settings_VM is null)
            {
                return;
            }

            // The new service definition starts from default settings.
            var newServiceDefinition_VM = new ServiceDefinition_ViewModel(new Settings.ServiceDefinition_Settings());
            settings_VM.ServiceDefinitions.Add(newServiceDefinition_VM);
        }

        private void btn_DeleteCustomService_Click(object sender, RoutedEventArgs e)
        {
            Settings_ViewModel settings_VM = (sender as Button)?.DataContext as Settings_ViewModel;
            if (settings_VM is null)
            {
                return;
            }
            // The selection is copied first because removing items from the bound collection
            // changes SelectedItems while the loop runs.
            var selectedServices = this.serviceDefinitions_dataGrid.SelectedItems.Cast<ServiceDefinition_ViewModel>().ToList();
            foreach (var selectedService in selectedServices)
            {
                settings_VM.ServiceDefinitions.Remove(selectedService);
            }
        }

        public void btn_SaveAndClose_Click(object sender, RoutedEventArgs e)
        {
            // Save is set before Close so that the value is already in place when the caller reads
            // it after the dialog closes.
            this.Save = true;
            this.Close();
        }

        public void btn_CancelAndClose_Click(object sender, RoutedEventArgs e)
        {
            this.Save = false;
            this.Close();
        }
    }
}
