/*
 * Dialog that shows the given rules, with itself as binding context, and records the user's choice
 * on the shared data model. Cancel sets PlaceHangers to false. Place sets it to true, takes the
 * first selected rule as SelectedRule, and has the data model serialize its rules to settings
 * before closing.
 */
using ObroLix.BRADELIA.WPF.Controls;
using ObroLix.Hangers.DataModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace ObroLix.Hangers.UI
{
    /// <summary>
    /// Interaction logic for HangerRulesSelectionDlg.xaml
    /// </summary>
    public partial class HangerRulesSelectionDlg : BIMProWindow
    {
        public HangerRulesSelectionDlg(IHangerPlacementDataModel hangerDataModel, List<HangerPlacementRule> hangerRules)
        {
            InitializeComponent();
            HangerDataModel = hangerDataModel;
            ValidRules = hangerRules;

            this.HangerRulesSelectionWindow.DataContext = this;
        }

        public List<HangerPlacementRule> ValidRules { get; set; }

        internal HangerPlacementRule SelectedRule { get; set; }

        internal IHangerPlacementDataModel HangerDataModel { get; set; }

        private void btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            HangerDataModel.PlaceHangers = false;
            Close();
        }

        private void btn_PlaceHanger_Click(object sender, RoutedEventArgs e)
        {
            HangerDataModel.PlaceHangers = true;

            // SelectedRule stays null when no list item is selected, yet PlaceHangers is still set
            // to true.
            this.SelectedRule = this.listBox_Settings.SelectedItems.OfType<HangerPlacementRule>().FirstOrDefault();

            HangerDataModel.SerializeRulesToSettings();

            Close();
        }

    }


}
