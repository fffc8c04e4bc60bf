/*
 * Shows the saved searches as Search_ViewModel wrappers that stay in step with the settings' own
 * Search list. Adding or deleting a search changes both lists, so the settings written on closing
 * match what the list shows. Each criterion's value list works both ways: when it loads it selects
 * the criterion's stored values, and after that its selection changes are written back through
 * SetValues. Undo and Redo are passed on to InteractionModel.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using BradeLia.Net.Utilities;
using BradeLia.XMLSettings;
using SelectAllLike.Model;
using SelectAllLike.ViewModel;

namespace SelectAllLike.View
{
    /// <summary>
    /// The Select All Like window: the saved searches (picked as selectionMode allows) and the
    /// editor of the one picked. Its search buttons act on the model through InteractionModel; with
    /// none set (as when a search is only being chosen or edited) they do nothing. The searches are
    /// saved when the window closes.
    /// </summary>
    public partial class SelectAllLikeDlg : Window
    {
        private readonly SettingsXML<SelectAllLikeSettings> _settings;
        private readonly ISelectAllLike_FormData _formData;
        private ISelectAllLikeInteractionModel _interactionModel;

        public SelectAllLikeDlg(ISelectAllLike_FormData formData, SettingsXML<SelectAllLikeSettings> settings, SelectionMode selectionMode = SelectionMode.Extended)
        {
            _formData = formData;
            _settings = settings;
            // Each view model wraps the settings' own Search object, so edits made in the editor
            // change what is saved on closing.
            Searches = new ObservableCollection<Search_ViewModel>(settings.XMLSettings.Searches.Select(s => new Search_ViewModel(formData, s)));
            InitializeComponent();
            listBox_Searches.SelectionMode = selectionMode;
            DataContext = this;
            // Picking the first search gives the editor something to show at once; an empty
            // settings list leaves nothing picked.
            if (Searches.Count > 0)
                listBox_Searches.SelectedIndex = 0;
        }

        public ObservableCollection<Search_ViewModel> Searches { get; }

        /// <summary> The searches picked in the list. </summary>
        public System.Collections.Generic.List<Search> SelectedSearches => listBox_Searches.SelectedItems.OfType<Search_ViewModel>().Select(s => s.Settings).ToList();

        public ISelectAllLikeInteractionModel InteractionModel
        {
            get => _interactionModel;
            set
            {
                _interactionModel = value;
                // The ribbon binds to the interaction model, so setting a new one also rebinds the
                // ribbon.
                viewControlRibbon.DataContext = value;
            }
        }

        private void btn_NewSearch_Click(object sender, RoutedEventArgs e)
        {
            // The name is "New Search", or the next free name that GetNextAvailableName builds
            // with a space separator when that name is taken.
            var search = new Search { Name = Searches.Select(s => s.Name).GetNextAvailableName("New Search", " ") };
            _settings.XMLSettings.Searches.Add(search);
            var viewModel = new Search_ViewModel(_formData, search);
            Searches.Add(viewModel);
            listBox_Searches.SelectedItem = viewModel;
        }

        private void btn_DeleteSearch_Click(object sender, RoutedEventArgs e)
        {
            // The selection is copied first, because removing items from Searches changes
            // SelectedItems while the loop walks it.
            foreach (var search in listBox_Searches.SelectedItems.OfType<Search_ViewModel>().ToList())
            {
                _settings.XMLSettings.Searches.Remove(search.Settings);
                Searches.Remove(search);
            }
        }

        private void btn_Undo_Click(object sender, RoutedEventArgs e) => InteractionModel?.UndoSelection();

        private void btn_Redo_Click(object sender, RoutedEventArgs e) => InteractionModel?.RedoSelection();

        private void btn_Close_Click(object sender, RoutedEventArgs e) => Close();

        /// <summary>
        /// Every search is written out, edits included, whichever way the window is closed.
        /// </summary>
        private void window_Closing(object sender, System.ComponentModel.CancelEventArgs e) => _settings.SerializeToXML();

        private void values_Loaded(object sender, RoutedEventArgs e)
        {
            var listBox = (ListBox)sender;
            // ToList takes a copy because criteria.Values is the criterion's own list, and
            // SetValues clears and refills that same list.
            if (listBox.DataContext is SearchCriteria_ViewModel criteria)
                foreach (var value in criteria.Values.ToList())
                    listBox.SelectedItems.Add(value);
        }

        private void values_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var listBox = (ListBox)sender;
            // The IsLoaded check stops selection changes made before the list has loaded from
            // overwriting the stored values with an empty or partial selection.
            if (listBox.IsLoaded && listBox.DataContext is SearchCriteria_ViewModel criteria)
                criteria.SetValues(listBox.SelectedItems.OfType<SearchCriteriaValue>());
        }
    }
}
