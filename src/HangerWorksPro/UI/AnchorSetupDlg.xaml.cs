/*
 * Dialog for anchor placement settings that records how it was closed. One view model serves both
 * as the ViewModel property and as the binding source. Each button funnels into closeWindow, which
 * stores an ExitState before closing, and AddSettingsItem appends a default AnchorRule to Rules.
 */
using HangerWorksPro.AnchorPlacement;
using ObroLix.BRADELIA.WPF.Controls;
using BradeLia.UI.Extensions;
using System.Windows;

namespace HangerWorksPro.UI
{
    public sealed partial class AnchorSetupDlg : BIMProWindow, IBIMProSettingsListBoxOperator
    {
        public AnchorPlacement.AnchorPlacementViewModel ViewModel { get; }
        public ExitState ExitState { get; private set; }

        public AnchorSetupDlg( AnchorPlacement.AnchorPlacementViewModel viewModel )
        {
            InitializeComponent( );

            ViewModel   = viewModel;
            DataContext = viewModel;
        }

        private void btn_Cancel_Clicked( object sender , RoutedEventArgs e )
            => closeWindow( ExitState.None );
        private void btn_SaveAndClose_Clicked( object sender , RoutedEventArgs e )
            => closeWindow( ExitState.SaveAndClose );
        private void btn_SaveAndRun_Clicked( object sender , RoutedEventArgs e )
            => closeWindow( ExitState.SaveAndRun );

        private void closeWindow( ExitState exitState )
        {
            // The state is set before Close, so it is in place once the window shuts; a close that
            // bypasses these buttons never reaches this assignment.
            ExitState = exitState;
            Close( );
        }

        #region InterfaceImplementations
        public void AddSettingsItem( )
            => ViewModel.Rules.Add( new AnchorPlacement.AnchorRule( ) );
        #endregion
    }
}
