/*
 * Shows a progress window with one bar per validation task while the caller does the work. The
 * caller sets each bar's total with InitializeProgressBar, then calls StepProgressBar once per
 * finished item. A per-task counter in a dictionary supplies the bar value. After each change the
 * dispatcher is pumped until render-priority work has run, so the bars repaint before control
 * returns to the caller. Rows for checks turned off in the options are collapsed, and closing the
 * window stalls for three seconds.
 */
using Autodesk.Revit.DB;
using Calrerel.BRATERIO.Revit.UserControls;
using Microsoft.Win32;
using BradeLia.Logging;
using MelleVik.HELPERS.Validation;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Threading;
using Window = ObroLix.BRADELIA.WPF.Controls.BIMProWindow;
using Visibility = System.Windows.Visibility;

namespace Calrerel.BRATERIO.Revit.Validation
{
    /// <summary>
    /// Interaction logic for ValidationProgressDialog.xaml
    /// </summary>
    public partial class ValidationProgressDialog : Window
    {

        /// <summary>
        /// Step counters keyed by task, seeded to zero in the constructor and never reset, so
        /// calling InitializeProgressBar again does not restart a bar's count.
        /// </summary>
        Dictionary<ProgressBarTypes, int> progressBarCurrentStepMap = new Dictionary<ProgressBarTypes, int>();

        /// <summary>
        /// Each value picks one bar; ReassigningFamilyInstances drives the bar and row named
        /// ReassigningFamilySymbols.
        /// </summary>
        public enum ProgressBarTypes
        {
            CreatingFamilySymbols,
            ReassigningFamilyInstances,
            ReassigningMarks,
            ReassigningPrefabIds,
            RemovingFamilies,
            RemovingFamilySymbols,
            RenamingFamilySymbols,
            UpdatingHangers
        }

        public ValidationProgressDialog(ValidationOptions validationOptions)
        {

            InitializeComponent();

            WindowInteropHelper wih = new WindowInteropHelper(this);

            wih.Owner = Autodesk.Windows.ComponentManager.ApplicationWindow;

            // Initialize the progress bar step counter
            progressBarCurrentStepMap[ProgressBarTypes.CreatingFamilySymbols] = 0;

            progressBarCurrentStepMap[ProgressBarTypes.ReassigningFamilyInstances] = 0;

            progressBarCurrentStepMap[ProgressBarTypes.ReassigningMarks] = 0;

            progressBarCurrentStepMap[ProgressBarTypes.ReassigningPrefabIds] = 0;

            progressBarCurrentStepMap[ProgressBarTypes.RemovingFamilies] = 0;

            progressBarCurrentStepMap[ProgressBarTypes.RemovingFamilySymbols] = 0;

            progressBarCurrentStepMap[ProgressBarTypes.RenamingFamilySymbols] = 0;

            progressBarCurrentStepMap[ProgressBarTypes.UpdatingHangers] = 0;

            // The family-symbol option hides five rows; the rows are only collapsed, so their bars
            // still accept Maximum and Value updates if the caller steps them.
            if (!validationOptions.ValidateFamilySymbols)
            {

                RenamingFamilySymbols.Visibility = Visibility.Collapsed;
                CreatingFamilySymbols.Visibility = Visibility.Collapsed;
                ReassigningFamilySymbols.Visibility = Visibility.Collapsed;
                RemovingFamilySymbols.Visibility = Visibility.Collapsed;
                RemovingFamilies.Visibility = Visibility.Collapsed;

            }

            if (!validationOptions.ValidateHangers)
            {
                UpdatingHangers.Visibility = Visibility.Collapsed;
            }

            if (!validationOptions.ValidateMarks)
            {
                ReassigningMarks.Visibility = Visibility.Collapsed;
            }

            if (!validationOptions.ValidatePrefabIds)
            {
                ReassigningPrefabIds.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Sets only Maximum; Value and the counter are left alone, so call it before stepping.
        /// With Maximum 40, ten steps fill the bar to a quarter. A value outside the enum matches
        /// no case, yet the UI is still refreshed.
        /// </summary>
        public void InitializeProgressBar(int maximumSteps, ProgressBarTypes progressBarType)
        {

            switch (progressBarType)
            {

                case ProgressBarTypes.CreatingFamilySymbols:

                    CreatingFamilySymbolsProgressBar.Maximum = maximumSteps;
                    break;

                case ProgressBarTypes.ReassigningFamilyInstances:

                    ReassigningFamilySymbolsProgressBar.Maximum = maximumSteps;
                    break;

                case ProgressBarTypes.ReassigningMarks:

                    ReassigningMarksProgressBar.Maximum = maximumSteps;
                    break;

                case ProgressBarTypes.ReassigningPrefabIds:

                    ReassigningPrefabIdsProgressBar.Maximum = maximumSteps;
                    break;

                case ProgressBarTypes.RemovingFamilies:

                    RemovingFamiliesProgressBar.Maximum = maximumSteps;
                    break;

                case ProgressBarTypes.RemovingFamilySymbols:

                    RemovingFamilySymbolsProgressBar.Maximum = maximumSteps;
                    break;

                case ProgressBarTypes.RenamingFamilySymbols:

                    RenamingFamilySymbolsProgressBar.Maximum = maximumSteps;
                    break;

                case ProgressBarTypes.UpdatingHangers:

                    UpdatingHangersProgressBar.Maximum = maximumSteps;
                    break;
            }

            ForceUIToUpdate();
        }

        public void StepProgressBar(ProgressBarTypes progressBarType)
        {

            // The check passes for all eight enum members because the constructor seeds them; a
            // cast value outside the enum is ignored without a refresh.
            if (progressBarCurrentStepMap.ContainsKey(progressBarType))
            {
                // Incrementing before assigning makes the first step show 1; stepping past Maximum
                // leaves the bar full because WPF coerces Value into the Minimum to Maximum range.
                progressBarCurrentStepMap[progressBarType]++;

                switch (progressBarType)
                {

                    case ProgressBarTypes.CreatingFamilySymbols:

                        CreatingFamilySymbolsProgressBar.Value = progressBarCurrentStepMap[progressBarType];
                        break;

                    case ProgressBarTypes.ReassigningFamilyInstances:

                        ReassigningFamilySymbolsProgressBar.Value = progressBarCurrentStepMap[progressBarType];
                        break;

                    case ProgressBarTypes.ReassigningMarks:

                        ReassigningMarksProgressBar.Value = progressBarCurrentStepMap[progressBarType];
                        break;

                    case ProgressBarTypes.ReassigningPrefabIds:

                        ReassigningPrefabIdsProgressBar.Value = progressBarCurrentStepMap[progressBarType];
                        break;

                    case ProgressBarTypes.RemovingFamilies:

                        RemovingFamiliesProgressBar.Value = progressBarCurrentStepMap[progressBarType];
                        break;

                    case ProgressBarTypes.RemovingFamilySymbols:

                        RemovingFamilySymbolsProgressBar.Value = progressBarCurrentStepMap[progressBarType];
                        break;

                    case ProgressBarTypes.RenamingFamilySymbols:

                        RenamingFamilySymbolsProgressBar.Value = progressBarCurrentStepMap[progressBarType];
                        break;

                    case ProgressBarTypes.UpdatingHangers:

                        UpdatingHangersProgressBar.Value = progressBarCurrentStepMap[progressBarType];
                        break;

                }

                ForceUIToUpdate();

            }
        }

        /// <summary>
		/// Forces the UI to redraw/update.
		/// </summary>
		private void ForceUIToUpdate()
        {

            try
            {

                // A nested dispatcher frame runs the message loop until the queued callback clears
                // Continue.
                DispatcherFrame frame = new DispatcherFrame();

                // The callback is queued at Render priority, so pending work at that priority or
                // higher, such as layout and drawing of the new bar values, is processed before it
                // ends the frame. CurrentDispatcher is the calling thread's dispatcher, so this
                // must run on the window's thread to have effect.
                Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Render, new DispatcherOperationCallback(delegate (object parameter)
                {
                    frame.Continue = false;
                    return null;

                }), null);

                Dispatcher.PushFrame(frame);

            }
            catch (Exception ex)
            {
                // Failures are logged and not rethrown, so a refresh problem does not reach the
                // caller.
                Log.Instance.Error(ex);
            }
        }


        /// <summary>
        /// Sleeps the UI thread for three seconds before the close goes ahead; the event is not
        /// cancelled, and the window cannot repaint or respond during the pause.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {

            Thread.Sleep(3000);


        }
    }


}
