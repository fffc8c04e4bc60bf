/*
 * A modal picker that copies the given searches into an observable collection and binds itself as
 * its own DataContext, so the XAML can list Searches and write the user's choice into
 * SelectedSearch. The caller reads SelectedSearch after ShowDialog returns true from the Ok
 * button.
 */
using ObroLix.BRADELIA.WPF.Controls;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using SelectAllLike.Model;

namespace Tags.UI
{
    /// <summary>
    /// Interaction logic for ImportSearchDlg.xaml
    /// </summary>
    public partial class ImportSearchDlg : BIMProWindow
    {
        public ObservableCollection<SelectAllLike.Model.Search> Searches { get; set; }
        public SelectAllLike.Model.Search SelectedSearch { get; set; }
        public ImportSearchDlg(List<SelectAllLike.Model.Search> searches)
        {
            // Searches is a plain property with no change notification, so it is filled before the
            // DataContext is set and the bindings first read it.
            Searches = new ObservableCollection<SelectAllLike.Model.Search>(searches);

            InitializeComponent();
            DataContext = this;
        }

        #region Events

        #region Ok and Cancel
        private void btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            // A false DialogResult makes the caller's ShowDialog return false, so the caller
            // ignores SelectedSearch.
            DialogResult = false;
            Close();
        }

        private void btn_Ok_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }
        #endregion

        #endregion
    }
}
