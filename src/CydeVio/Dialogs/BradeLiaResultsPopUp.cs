using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace CydeVio.Dialogs
{
    /// <summary>
    /// A small message shown after a command succeeds, at a fixed offset from the top left of the
    /// work area, that closes itself after <see cref="DisplayDuration"/> seconds or on a click.
    /// </summary>
    public class BradeLiaResultsPopUp : Window
    {
        public BradeLiaResultsPopUp(string message)
        {
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            SizeToContent = SizeToContent.WidthAndHeight;
            ShowInTaskbar = false;
            Topmost = true;
            Background = Brushes.White;
            BorderBrush = Brushes.Gray;
            BorderThickness = new Thickness(1);
            Content = new TextBlock { Text = message, Margin = new Thickness(16, 10, 16, 10), FontSize = 14 };
            MouseDown += (s, e) => Close();
            Loaded += onLoaded;
        }

        /// <summary>
        /// Seconds the message stays.
        /// </summary>
        public double DisplayDuration { get; set; } = 1;

        public double LeftOffsetFromEdge { get; set; }

        public double TopOffsetFromEdge { get; set; }

        private void onLoaded(object sender, RoutedEventArgs e)
        {
            Left = SystemParameters.WorkArea.Left + LeftOffsetFromEdge;
            Top = SystemParameters.WorkArea.Top + TopOffsetFromEdge;
            var timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(DisplayDuration) };
            timer.Tick += (s, a) =>
            {
                timer.Stop();
                Close();
            };
            timer.Start();
        }
    }
}
