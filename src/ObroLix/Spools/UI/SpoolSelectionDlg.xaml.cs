/*
 * Counts the assembly instances in the active view and in the whole document for display, then
 * lets the user choose between two radio options, view scope or model scope. The choice is left in
 * SELECTION for the caller to read after the window closes. SELECTION starts as CANCEL, so closing
 * the window any other way keeps that value.
 */
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Autodesk.Revit.DB;
using ObroLix.BRADELIA.WPF.Controls;

namespace ObroLix.Spools.UI
{
    public partial class SpoolSelectionDlg : BIMProWindow
    {
        internal enum SPOOL_SELECTION
        {
            VIEW,
            MODEL,
            CANCEL
        };

        internal SPOOL_SELECTION SELECTION;

        internal SpoolSelectionDlg(Document pDoc)
        {
            InitializeComponent();
            SELECTION = SPOOL_SELECTION.CANCEL;

            int nView, nDocument;

            // Scoping the collector to the active view's id returns only instances in that view;
            // the second collector, without a view id, covers the whole document.
            var viewSpools = new FilteredElementCollector(pDoc, pDoc.ActiveView.Id)
                .OfClass(typeof(AssemblyInstance))
                .OfType<AssemblyInstance>()
                .ToList();

            var modelSpools = new FilteredElementCollector(pDoc)
                .OfClass(typeof(AssemblyInstance))
                .OfType<AssemblyInstance>()
                .ToList();

            nView = viewSpools.Count;
            nDocument = modelSpools.Count;

            lblModel.Content = "There are " + nDocument.ToString() + " Spools in the entire Model.";
            lblView.Content = "There are " + nView.ToString() + " Spools in the current View";
        }

        private void getSelection()
        {
            if (pViewOpt.IsChecked.Value)
            {
                SELECTION = SPOOL_SELECTION.VIEW;
            }
            else if (pModelOpt.IsChecked.Value)
            {
                SELECTION = SPOOL_SELECTION.MODEL;
            }
            else
            {
                SELECTION = SPOOL_SELECTION.CANCEL;
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Reads the radio buttons before closing, so this handler records VIEW or MODEL when
            // one is checked, not only CANCEL.
            getSelection();
            this.Close();
        }

        private void Window_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            switch (e.Key)
            {

                // Enter runs the same path as the button and keeps any checked option; Escape
                // below forces CANCEL whatever the radios show.
                case System.Windows.Input.Key.Return:
                    btnCancel_Click(sender, e);
                    break;
                case System.Windows.Input.Key.Escape:
                    SELECTION = SPOOL_SELECTION.CANCEL;
                    this.Close();
                    break;
            }
        }
    }
}
