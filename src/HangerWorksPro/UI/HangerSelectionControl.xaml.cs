/*
 * Hanger selection user control that, when loaded, refreshes its view model's hanger support
 * options based on whether the chosen hanger type is a family hanger.
 */
using BradeLia.UI.Extensions;
using System.Windows;
using System.Windows.Controls;

// Service / Features
using HangerWorksPro.ViewModels;

namespace HangerWorksPro.UI
{
    /// <summary>
    /// Interaction logic for HangerSelectionControl.xaml
    /// </summary>
    public partial class HangerSelectionControl : UserControl
    {
        public HangerSelectionControl( )
        {
            this.MergeBradeLiaResourceDictionary( );

            InitializeComponent( );
            Loaded += HangerSelectionView_Loaded;
        }

        private void HangerSelectionView_Loaded( object sender , RoutedEventArgs e )
        {
            var viewModel = this.DataContext as HangerSelection_ViewModel;

            // A null Hanger or HangerType passes null rather than false; a DataContext of any
            // other type skips the refresh.
            viewModel?.FormData.UpdateHangerSupports( viewModel?.Hanger?.HangerType?.IsFamilyHanger );
        }
    }
}
