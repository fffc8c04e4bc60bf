/*
 * A window for editing quick tag rules that uses the passed view model as its DataContext and
 * holds the settings object for saving. Save writes the settings to XML and closes the window, and
 * Cancel closes it without writing them. Place Tags collects the selected rules, hides the window,
 * has the interaction controller place the tags, then shows the window modally again.
 */
using Autodesk.Revit.DB;
using ObroLix.BRADELIA.WPF.Controls;
using BradeLia.Net.Utilities;
using BradeLia.XMLSettings;
using System.Linq;
using System.Windows;
using SelectAllLike.Model;
using Tags.Model;
using Tags.UI.ViewModel;
using EvteRex.Extensions;
using System.Windows.Controls;
using Autodesk.Revit.UI;

namespace Tags.UI
{
    public partial class QuickTagDlg : BIMProWindow
    {
        public QuickTag_ViewModel ViewModel { get; set; }
        #region SettingsWindow Properties
        private SettingsXML<QuickTagSettings> Settings { get; set; }
        public IQuickTagInteractionController InteractionModel { get; }

        /// <summary>
        /// Always Collapsed, so anything bound to it stays hidden in this window.
        /// </summary>
        public System.Windows.Visibility InteractionVisibility => System.Windows.Visibility.Collapsed;

        #endregion

        #region CTOR - QuicktagDlg

        /// <summary>
        /// Constructor for when accessed from the Ribbon settings or the ribbon button.
        /// </summary>
        /// <param name="settings"></param>

        public QuickTagDlg(SettingsXML<QuickTagSettings> settings, QuickTag_ViewModel viewModel)
        {
            Settings = settings;
            ViewModel = viewModel;
            // The controller is copied once here, so a later change to ViewModel does not change
            // InteractionModel.
            InteractionModel = ViewModel.InteractionModel;
            DataContext = viewModel;
            InitializeComponent();
        }
        #endregion

        #region Events


        private void btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void btn_SaveAndClose_Click(object sender, RoutedEventArgs e)
        {
            // Only this path writes the settings to disk; Cancel leaves the XML file unchanged.
            Settings.SerializeToXML();
            Close();
        }

        private void btn_PlaceTags_Click(object sender, RoutedEventArgs e)
        {


            // Rules are chosen by the row's IsSelected flag, and the underlying models, not the
            // view models, are handed to the controller.
            var selectedRules = ViewModel.QuickTagRules.Where(rule => rule.IsSelected).Select(rule => rule.Model).ToList();
            // if none are selected, give a popup. 
            if (!selectedRules.Any())
            {
                System.Windows.MessageBox.Show("Please select rule(s) to run.", "Select Rules", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // The window is hidden while tags are placed and reopened afterwards with ShowDialog,
            // so this handler blocks until that reopened dialog closes.
            Hide();

            InteractionModel.PlaceTags(selectedRules);

            ShowDialog();
        }


        #endregion

    }
}
