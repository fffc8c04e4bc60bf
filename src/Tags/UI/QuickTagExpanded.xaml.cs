/*
 * An editor view for a single quick tag rule that reads its rule view model and controller from
 * the DataContext on each access. Place Tags runs only this rule, hiding the hosting window while
 * the controller places the tags, then reopening it modally. Import Search asks the controller for
 * a search and, if one is returned, replaces the rule's search view model.
 */
using EvteRex.Extensions;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Tags.Model;
using Tags.UI.ViewModel;

namespace Tags.UI
{
    /// <summary>
    /// A view for editing and executing a Quick Tag Rule
    /// </summary>
    public partial class QuickTagExpanded : UserControl
    {
        /// <summary>
        /// Evaluated on each access, so it is null until the DataContext is a
        /// QuickTagRule_ViewModel.
        /// </summary>
        public QuickTagRule_ViewModel ViewModel => DataContext as QuickTagRule_ViewModel;
        public IQuickTagInteractionController QuickTagInteractionModel => ViewModel?.InteractionModel;

        public QuickTagExpanded()
        {
            this.MergeBradeLiaResourceDictionary();
            InitializeComponent();
        }

        #region Events


        private void btn_PlaceTags(object sender, RoutedEventArgs e)
        {
            // The rule must be ticked even though only this rule is run.
            if (ViewModel.IsSelected == false)
            {
                System.Windows.MessageBox.Show("Please select rule(s) to run.", "Select Rules", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // The hosting window is hidden during placement and reopened with ShowDialog, which
            // blocks until the user closes it again.
            var container = Window.GetWindow(this);
            container.Hide();

            QuickTagInteractionModel.PlaceTags(new List<QuickTagRule> { ViewModel.Model });

            container.ShowDialog();
        }

        private void btn_ImportSearch(object sender, RoutedEventArgs e)
        {
            var search = QuickTagInteractionModel.ImportSearch();
            // A null result means no search was chosen, and the rule's current search is kept.
            if(search != null)
            {
                ViewModel.SALRule = new SelectAllLike.ViewModel.Search_ViewModel(QuickTagInteractionModel.SALFormData, search);
            }

        }

        #endregion
    }
}
