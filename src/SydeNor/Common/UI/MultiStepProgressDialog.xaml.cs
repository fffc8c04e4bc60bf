using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;

namespace SydeNor.Common.UI
{
    /// <summary>
    /// Represents a progress dialog with multiple steps
    /// </summary>
    public partial class MultiStepProgressDialog : Window
    {
        bool isAbort;
        int maximumProcesses;
        int maximumSteps;
        /// <summary>
        /// Both counters start at 1, so the first step shows as "Step 1 of N" before any increment.
        /// </summary>
        int currentProcess = 1;
        int currentStep = 1;

        /// <summary>
        /// Constructs a new instance of a progress dialog
        /// </summary>
        /// <param name="title">Title of the progress dialog</param>
        /// <param name="maximumSteps">Number of steps to perform</param>
        /// <param name="abortSupported">Indicates if an abort is supported or not</param>
        public MultiStepProgressDialog(string title, int maximumSteps, bool abortSupported = false)
        {
            InitializeComponent();

            // Set steps data
            this.maximumSteps = maximumSteps;

            Title = title;
            isAbort = false;
            // Without abort support the button is hidden and isAbort stays false, so increments
            // never throw.
            if (!abortSupported) { AbortButton.Visibility = Visibility.Collapsed; }

            // Fill in text
            TextCommandName.Text = title;
            StepCurrent.Text = currentStep.ToString();
            StepTotal.Text = maximumSteps.ToString();
            StepProgressBar.Value = currentStep;
            StepProgressBar.Maximum = maximumSteps;
        }

        /// <summary>
        /// Increments the progress bar, runs the update, and throws if the abort button was pressed
        /// </summary>
        public void IncrementStep()
        {
            try
            {
                // No upper bound is enforced; incrementing past maximumSteps shows a count above
                // the total.
                currentStep = currentStep + 1;
                StepCurrent.Text = currentStep.ToString();
                StepProgressBar.Value = currentStep;

                // Run update
                ForceUIToUpdate();

                // The abort flag is checked only after the UI pump, because Button_Click can only
                // run during that pump.
                if (isAbort)
                {
                    throw new AbortCommandException("Command cancelled by user.");
                }
            }
            catch (AbortCommandException ex)
            {
                // Abort exceptions are rethrown to the caller; all other exceptions are logged and
                // swallowed.
                throw ex;
            }
            catch (Exception ex)
            {
                BradeLia.Logging.Log.Instance.Error(ex);
            }
        }

        /// <summary>
        /// Same pattern as IncrementStep, applied to the process counter and bar.
        /// </summary>
        public void IncrementProcess()
        {
            try
            {
                currentProcess++;
                ProcessCurrent.Text = currentProcess.ToString();
                ProcessProgressBar.Value = currentProcess;

                // Run update
                ForceUIToUpdate();

                if (isAbort)
                {
                    throw new AbortCommandException("Command cancelled by user.");
                }
            }
            catch (AbortCommandException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                BradeLia.Logging.Log.Instance.Error(ex);
            }
        }

        /// <summary>
        /// Write-only, and it does not refresh the text or bar; the new value shows after the next
        /// IncrementProcess, which adds one to it first.
        /// </summary>
        public int CurrentProcess
        {
            set
            {
                currentProcess = value;
            }
        }

        /// <summary>
        /// Must be set before processes advance, otherwise the process bar keeps its default
        /// maximum.
        /// </summary>
        public int MaximumProcesses
        {
            set
            {
                maximumProcesses = value;
                ProcessProgressBar.Maximum = maximumProcesses;
                ProcessTotal.Text = maximumProcesses.ToString();
            }
        }

        public string Step
        {
            set
            {
                StepName.Text = value;
            }
        }

        /// <summary>
        /// Runs a UI operation to ensure UI is responsive even during a blocking operation
        /// </summary>
        private void ForceUIToUpdate()
        {
            try
            {
                // Invoking an empty delegate at Background priority runs queued higher-priority
                // work first, such as rendering and input.
                Dispatcher.CurrentDispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new Action(delegate { }));
            }
            catch (Exception ex)
            {
                BradeLia.Logging.Log.Instance.Error(ex);
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            isAbort = true;
        }
    }
}
