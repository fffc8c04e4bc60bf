using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;

namespace SydeNor.Common.UI
{
    /// <summary>
    /// Represents a progress dialog with a single step per process
    /// </summary>
    public partial class ProgressDialog : Window
    {
        /// <summary>
        /// Starts at 0, so the dialog shows "0 of N" until the first Increment.
        /// </summary>
        int current;
        int maximum;

        /// <summary>
        /// Constructs a new instance of a progress dialog
        /// </summary>
        /// <param name="title">Title of the progress dialog</param>
        /// <param name="maximum">Number of steps to perform</param>
        public ProgressDialog(string title, int maximum)
        {
            InitializeComponent();

            // Set data
            this.maximum = maximum;

            TextCommandName.Text = title;
            TextCurrent.Text = current.ToString();
            TextTotal.Text = maximum.ToString();
            CommandProgressBar.Value = current;
            CommandProgressBar.Maximum = maximum;
        }

        /// <summary>
        /// Advances the progress dialog
        /// </summary>
        public void Increment()
        {
            // Update the progress bar and text
            current = current + 1;
            TextCurrent.Text = current.ToString();
            CommandProgressBar.Value = current;

            // Run update to show progress
            ForceUIToUpdate();
        }

        /// <summary>
        /// Returns the stored maximum value
        /// </summary>
        /// <returns>The maximum value</returns>
        public int Maximum()
        {
            return maximum;
        }

        /// <summary>
        /// Updates the maximum on the progress bar
        /// </summary>
        /// <param name="value">The value of the new maximum</param>
        public void SetMaximum(int value)
        {
            maximum = value;
            TextTotal.Text = value.ToString();
            CommandProgressBar.Maximum = value;
            // Pumps at once so the new total appears even while the caller blocks the UI thread.
            ForceUIToUpdate();
        }

        /// <summary>
        /// Runs a UI operation to ensure UI is responsive even during a blocking operation
        /// </summary>
        private void ForceUIToUpdate()
        {
            try
            {
                // A nested frame runs the dispatcher loop until the Render-priority callback
                // clears Continue, so all pending higher-priority work runs first.
                var frame = new DispatcherFrame();
                Dispatcher.CurrentDispatcher.BeginInvoke(
                    System.Windows.Threading.DispatcherPriority.Render, new DispatcherOperationCallback(delegate (object parameter)
                    {
                        frame.Continue = false;
                        return null;
                    }
                    ), null);
                // Blocks here until the callback above ends the frame.
                Dispatcher.PushFrame(frame);
            }
            catch (Exception ex)
            {
                BradeLia.Logging.Log.Instance.Error(ex);
            }
        }
    }
}
