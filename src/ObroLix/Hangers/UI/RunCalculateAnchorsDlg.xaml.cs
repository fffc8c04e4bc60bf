using System.Windows;
using ObroLix.BRADELIA.WPF.Controls;
using ObroLix.Hangers.DataModel;

namespace ObroLix.Hangers
{
    /// <summary>
    /// The anchors of the hangers in the 3D view: calculate them, show them in the model, delete
    /// them; the list is the data model's.
    /// </summary>
    public partial class RunCalculateAnchorsDlg : BIMProWindow
    {
        internal ICalculateAnchorsDataModel DataModel { get; }

        public RunCalculateAnchorsDlg(ICalculateAnchorsDataModel dataModel)
        {
            DataModel = dataModel;
            DataContext = dataModel;
            InitializeComponent();
        }

        private void btn_Calculate_Click(object sender, RoutedEventArgs e) => DataModel.CalculateAnchors();

        private void btn_ShowInModel_Click(object sender, RoutedEventArgs e) => DataModel.ShowInModel();

        private void btn_Delete_Click(object sender, RoutedEventArgs e) => DataModel.DeleteAnchors();

        private void btn_Close_Click(object sender, RoutedEventArgs e) => Close();
    }
}
