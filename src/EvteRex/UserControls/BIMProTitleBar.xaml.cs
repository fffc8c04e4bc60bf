/*
 * Provides a custom title bar for a WPF window. On Loaded it finds the hosting Window and stores
 * it in ParentWindow, which the handlers below then use; until then ParentWindow is null and they
 * return early. A left-button drag moves the window and restores it first if it is maximized. The
 * max/restore button toggles the window state and swaps its glyph, and minimize only works when
 * the host is a BIMProWindow. The like and dislike buttons open a feedback dialog, and errors from
 * dragging or from feedback are swallowed.
 */
using BradeLia.Logging.Analytics;
using EvteRex.Extensions;
using BradeLia.Common.Products;
using ObroLix.BRADELIA.WPF.Controls;
using static BradeLia.UI.Extensions.BIMProWindowExtensions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace EvteRex.UserControls
{
    /// <summary>
    /// Interaction logic for BIMProTitleBar.xaml
    /// </summary>
    public partial class BIMProTitleBar : UserControl
    {

        private Window ParentWindow { get; set; }

        /// <summary>
        /// Looks up an embedded resource by the current command product's icon file name and yields
        /// null when no resource is found.
        /// </summary>
        public ImageSource LogoImage =>  EmbeddedResource.GetResourceByName(BradeLiaProducts.CommandProduct.IconFileName)?.BitmapImage;

        public BIMProTitleBar()
        {
            InitializeComponent();

            // The host window is looked up on Loaded rather than here, because the control is only
            // part of its window's visual tree after loading.
            this.Loaded += BIMProTitleBar_Loaded;
        }

        public bool IsMaximized
        {
            // False while no parent window has been found.
            get { return ParentWindow?.WindowState == WindowState.Maximized; }
        }

        private void BIMProTitleBar_Loaded(object sender, RoutedEventArgs e)
        {
            ParentWindow = this.FindParent<Window>();
        }

        private void DragMove(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (e.ChangedButton == MouseButton.Left)
                {
                    if (ParentWindow == null) { return; }

                    // Handle un-maximize while dragging
                    if (ParentWindow.WindowState == WindowState.Maximized)
                    {
                        // The window is restored before dragging, centered on the cursor's X
                        // position and pinned to the top; for example, cursor X 800 and width 600
                        // give Left 500.
                        ParentWindow.WindowState = WindowState.Normal;
                        var position = e.GetPosition(ParentWindow);
                        ParentWindow.Left = position.X - (ParentWindow.ActualWidth / 2);
                        ParentWindow.Top = 0;
                    }

                    // Window.DragMove returns only after the mouse button is released, so the icon
                    // update below reflects any state the drag left behind.
                    ParentWindow.DragMove();
                    this.updateMinMaxIcon();
                    e.Handled = true;
                }
            }
            catch
            {

            }
        }

        private void btn_Like_Click(object sender, RoutedEventArgs e)
        {
            sendFeendBack(true);
        }

        private void btn_Dislike_Click(object sender, RoutedEventArgs e)
        {
            sendFeendBack(false);
        }

        /// <summary>
        /// Shows the feedback dialog modally, centered on screen, inside a ResultTracker built from
        /// the dialog's Command; the tracker is disposed once the dialog closes, and any exception
        /// is ignored.
        /// </summary>
        private void sendFeendBack(bool sendPositiveFeedBack)
        {
            try
            {
                var feedbacktDlg = new FeedBackDlg(sendPositiveFeedBack);
                feedbacktDlg.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
                using (var _resultTracker = new ResultTracker(feedbacktDlg.Command))
                {
                    feedbacktDlg.ShowDialog();
                }
            }
            catch
            {
                // do nothing.
            }
        }

        private void btn_X_Click(object sender, RoutedEventArgs e)
        {
            this.FindParent<Window>();
            // Nothing is closed if the parent window was never found.
            if (ParentWindow == null) { return; }
            ParentWindow.Close();
        }

        private void btn_MinMax_Click(object sender, RoutedEventArgs e)
        {
            this.handleResize();
        }

        private void btn_Minimize_Click(object sender, RoutedEventArgs e)
        {
            // Hosts that are not a BIMProWindow ignore this button.
            if (!(ParentWindow is BIMProWindow proWindow)) { return; }
            proWindow.Minimize();
        }

        private void handleResize()
        {
            if (ParentWindow == null) { return; }
            // Maximized becomes Normal, and any other state, including Minimized, becomes
            // Maximized.
            ParentWindow.WindowState = ParentWindow?.WindowState == WindowState.Maximized ? WindowState.Normal : WindowState.Maximized;
            this.updateMinMaxIcon();
        }

        private void updateMinMaxIcon()
        {
            // Picks one of two glyphs according to whether the window is maximized.
            this.btn_MinMax.Content = ParentWindow?.WindowState == WindowState.Maximized ? "\uE923" : "\uE922";
        }
    }
}
