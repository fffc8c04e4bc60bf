/*
 * Binds a dialog to a seismic placement data model and records which button closed it. Both
 * buttons serialize the settings to XML and set Save; only saveAndPlaceBracing also sets Run, so
 * the caller reads both flags after the dialog closes.
 */
#region Namespaces

using ObroLix.Hangers.DataModel;

#endregion

namespace ObroLix.Hangers.UI
{
    public partial class RunSeismicBracingPlacementDlg
    {
        internal RunSeismicBracingPlacementDlg(SeismicPlacementDataModel dataModel) : base()
        {
            InitializeComponent();
            DataModel = dataModel;
            DataContext = DataModel;
        }

        public SeismicPlacementDataModel DataModel { get; set; }
        /// <summary>
        /// Both flags stay false when the window is closed any other way.
        /// </summary>
        public bool Save { get; private set; }
        public bool Run { get; private set; }

        private void saveAndClose_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Save = true;
            DataModel.Settings.SerializeToXML();
            Close();
        }

        private void saveAndPlaceBracing_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Save = true;
            Run = true;
            DataModel.Settings.SerializeToXML();
            Close();
        }
    }
}
