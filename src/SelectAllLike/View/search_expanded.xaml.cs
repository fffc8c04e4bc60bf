using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Animation;

using BradeLia.UI.Extensions;
using SelectAllLike.Model;
using SelectAllLike.ViewModel;

namespace SelectAllLike.View
{
    /// <summary>
    /// Interaction logic for search_expanded.xaml
    /// </summary>
    public partial class Search_Expanded : UserControl, INotifyPropertyChanged
    {
        public SAL_Query Query { get; private set; }

        private SelectAllLikeDlg _mainWindow;
        public ISelectAllLikeInteractionModel Searcher
        {
            get
            {
                if(_mainWindow == null)
                {
                  // FindParent only succeeds once this control is in the visual tree, so the
                  // lookup is deferred to first use and cached once it finds the dialog; until
                  // then it is retried on each access.
                  _mainWindow = this.FindParent<SelectAllLikeDlg>();
                }
                return _mainWindow?.InteractionModel;
            }
        }
        /// <summary>
        /// Accessors for the ViewModel/Model
        /// </summary>
        internal Search_ViewModel Search => DataContext as Search_ViewModel;

        public ISelectAllLike_FormData SearchData => Search?.FormViewModel;


        public Search_Expanded()
        {
            InitializeComponent();
            this.DataContextChanged += search_Collapsed_DataContextChanged;
        }

        private void search_Collapsed_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (DataContext is Search_ViewModel viewModel)
            {
                // Query is built only when DataContext changes, from the settings present at that
                // moment, and stays null until a Search_ViewModel is assigned.
                Query = new SAL_Query(viewModel.Settings);
            }
        }


        /// <summary>
        /// Binding for ApplyButton to bind to ParentContainer width in order to compress it so all three
        /// buttons maintain vertical spacing.
        /// </summary>
        public double GridWidth => this.ActualWidth - 100;


        /// <summary>
        /// Property change notification
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        internal void NotifyPropertyChanged([CallerMemberName] string propertyName = "", Action action = null)
        {
            // The action runs before listeners are told, so they read the updated value.
            action?.Invoke();
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }


        #region EventHandlers

        /// <summary>
        /// Layout Updated is used for the Inner Grid, grid inside of a grid, which
        /// it will cause the ParentContainer width to resize on changing windoe width 
        /// to keep the vertical button spacing for the three primary function buttons
        /// and prevent them from overlapping.
        /// </summary>
        private void LayoutUpdated(object sender, EventArgs e)
        {
            // This runs on every layout pass of every criteria row, so GridWidth is re-raised
            // often; a 400-wide control gives 300.
            NotifyPropertyChanged(nameof(GridWidth));
        }


        /// <summary>
        /// Event Handler to add a new criteria instance into the listbox
        /// to allow the user to specify the actual search criteria.
        /// </summary>
        private void btn_AddCriteria_Click(object sender, RoutedEventArgs e)
        {
            // A new criterion opens in edit mode and shares the form data with the existing rows.
            var container = new SearchCriteria_ViewModel(SearchData, new SearchCriteria())
            {
                IsBeingEdited = true
            };

            Search.SearchCriteria.Add(container);
        }


        /// <summary>
        /// Delete button functionality to remove a specific search criteria instance
        /// from the listbox.
        /// </summary>
        private void btn_DeleteCriteria_Cick(object sender, RoutedEventArgs e)
        {
            // With nothing selected this is null, Contains is false, and nothing is removed.
            var criteria = listBox_SearchCriteria.SelectedItem as SearchCriteria_ViewModel;
            if (Search.SearchCriteria.Contains(criteria))
            {
                Search.SearchCriteria.Remove(criteria);
            }
        }


        /// <summary>
        /// Toggles And/Or Setting to look for only elements which match all criteria, or
        /// those which match any specific criteria at a highest level query.
        /// </summary>
        private void btn_MatchesAny_click(object sender, RoutedEventArgs e)
        {
            // This only sets the flag; no search is run until Filter, Add or Remove is clicked.
            Search.MatchesAllCriteria = false;
        }
        private void btn_MatchesAll_click(object sender, RoutedEventArgs e)
        {
            Search.MatchesAllCriteria = true;
        }



        /// <summary>
        /// Searcher acts as an interface between View and ViewModel; actions only
        /// run when an interaction model is available, to avoid exceptions when
        /// running in standalone mode. 
        /// </summary>
        private void btn_Filter_Click(object sender, RoutedEventArgs e)
        {
            // If no parent dialog was found, Searcher is null and the click does nothing.
            Searcher?.FilterSelectionTo(this.Query);
        }
        private void btn_Add_Click(object sender, RoutedEventArgs e)
        {
            Searcher?.AddToSelection(this.Query);
        }
        private void btn_Subtract_Click(object sender, RoutedEventArgs e)
        {
            Searcher?.RemoveFromSelection(this.Query);
        }

        #endregion
 
    }
}
