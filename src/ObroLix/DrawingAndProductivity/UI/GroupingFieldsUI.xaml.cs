/*
 * A dialog that shows the grouping fields bound from its GroupingFieldsDataModel, clears every
 * selection on request, and on OK saves the fields before closing with a true DialogResult.
 */
using ObroLix.DrawingAndProductivity.DataModel;
using ObroLix.BRADELIA.WPF.Controls;
using BradeLia.UI.Extensions;
using System.Windows;
using System.Windows.Controls;


namespace ObroLix.DrawingAndProductivity.UI
{
    /// <summary>
    /// Interaction logic for GroupingFieldsUI.xaml
    /// </summary>
    public partial class GroupingFieldsDlg : BIMProWindow
    {
        public GroupingFieldsDataModel GroupingFieldsDataModel;

        internal GroupingFieldsDlg(GroupingFieldsDataModel groupingFieldsDataModel)
        {
            GroupingFieldsDataModel = groupingFieldsDataModel;
            DataContext = GroupingFieldsDataModel;
            // The shared resource dictionary is merged before InitializeComponent so its resources
            // are in place when the XAML loads.
            this.MergeBradeLiaResourceDictionary();
            InitializeComponent();
        }

        private void btn_DeselectAll_Click(object sender, RoutedEventArgs e)
        {
            GroupingFieldsDataModel.DeselectAll();
        }

        private void btn_OK_Click(object sender, RoutedEventArgs e)
        {
            // The fields are saved before DialogResult is set, so a caller that sees true finds
            // them already stored.
            GroupingFieldsDataModel.SaveFields();
            DialogResult = true;
            Close();
        }
    }
}
