/*
 * Dialog window for column mappings. Its data context is the mapping view model passed in. The
 * button saves that model through the model's own controller and then closes the window.
 */
using System.Windows;
using System.Windows.Controls;
using EvteRex.DataModels.ColumnMapper;
using EvteRex.Extensions;
using ObroLix.BRADELIA.WPF.Controls;

namespace EvteRex.UI.ColumnMapper
{
    /// <summary>
    /// Interaction logic for ColumnMapperDlg.xaml
    /// </summary>
    public partial class ColumnMapperDlg : BIMProWindow
    {
        public ColumnMapperViewModel DataModel {get;set;}

        internal ColumnMapperDlg(ColumnMapperViewModel dataModel)
        {
            this.MergeBradeLiaResourceDictionary();
            // DataModel and DataContext refer to the same object, so bindings and the save call
            // both see the user's edits.
            DataContext = DataModel = dataModel;
            InitializeComponent();
        }

        private void btn_Click(object sender, RoutedEventArgs e)
        {
            // The save runs before Close, so the window only closes after the controller returns.
            DataModel.Controller.SaveToExtensibleStorage(DataModel);
            this.Close();
        }
    }
}
