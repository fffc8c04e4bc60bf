/*
 * Hanger rule user control that, each time it is loaded, refreshes the hanger support options on
 * its rule view model's nested selection form, based on whether the selected hanger type is a
 * family hanger.
 */
using BradeLia.UI.Extensions;
using System.Windows;
using System.Windows.Controls;

// Service / Features
using HangerWorksPro.ViewModels;

namespace HangerWorksPro.UI
{
    /// <summary>
    /// Interaction logic for HangerRuleView.xaml
    /// </summary>
    public partial class HangerRuleView : UserControl
    {
        public HangerRuleView( )
        {
            // Merged before InitializeComponent so these resources already exist while the XAML
            // loads.
            this.MergeBradeLiaResourceDictionary( );

            InitializeComponent( );
            Loaded += HangerRuleView_Loaded;
        }

        private void HangerRuleView_Loaded( object sender , RoutedEventArgs e )
        {
            var viewModel = this.DataContext as HangerRule_ViewModel;

            viewModel?.HangerSelection_ViewModel.FormData.UpdateHangerSupports( viewModel?.HangerSelection_ViewModel.Hanger?.HangerType?.IsFamilyHanger );
        }
    }
}
