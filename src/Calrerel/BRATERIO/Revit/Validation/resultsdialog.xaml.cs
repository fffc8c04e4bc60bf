/*
 * Builds the summary window shown after a validation run. The constructor does all of the work. It
 * parents the window to the host application window and collapses the rows for checks switched off
 * in the options. It writes a count message into each row, with singular wording for a count of
 * one, and lists the messages for elements that could not be edited. It shows the
 * sync-with-central hint only for a workshared model with at least one change. The single button
 * handler closes the window.
 */
using Autodesk.Revit.DB;
using Calrerel.BRATERIO.Revit.UserControls;
using Microsoft.Win32;
using MelleVik.HELPERS.Validation;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Interop;
using Window = ObroLix.BRADELIA.WPF.Controls.BIMProWindow;
using Visibility = System.Windows.Visibility;

namespace Calrerel.BRATERIO.Revit.Validation
{
    /// <summary>
    /// Interaction logic for ResultsDialog.xaml
    /// </summary>
    public partial class ResultsDialog : Window
    {

        /// <summary>
        /// Counts are shown as given, with no range check; rows for disabled checks still get their
        /// text and are only hidden.
        /// </summary>
        public ResultsDialog(int createdFamilySymbolsCount, bool isWorkshared, int reassignedFamilyInstancesCount, int reassignedMarksCount, int reassignedPrefabIdsCount, int removedFamiliesCount, int removedFamilySymbolsCount, int renamedFamilySymbolsCount, List<string> uneditableMessages, int updatedHangersCount, ValidationOptions validatonOptions){

            InitializeComponent();


            // Setting the Win32 owner to the host application's window keeps this dialog above it
            // and ties it to that window's minimize and close.
            WindowInteropHelper wih = new WindowInteropHelper(this);

            wih.Owner = Autodesk.Windows.ComponentManager.ApplicationWindow;


            // One option governs five rows, since renaming, creating, reassigning and removing
            // family symbols and removing families all belong to the family-symbol check.
            if (!validatonOptions.ValidateFamilySymbols)
            {

                RenamedFamilySymbolsTextBlock.Visibility = Visibility.Collapsed;
                CreatedFamilySymbolsTextBlock.Visibility = Visibility.Collapsed;
                ReassignedFamilyInstancesTextBlock.Visibility = Visibility.Collapsed;
                RemovedFamilySymbolsTextBlock.Visibility = Visibility.Collapsed;
                RemovedFamiliesTextBlock.Visibility = Visibility.Collapsed;

            }

            if (!validatonOptions.ValidateHangers)
            {
                UpdatedHangersTextBlock.Visibility = Visibility.Collapsed;
            }

            if (!validatonOptions.ValidateMarks)
            {
                ReassignedMarksTextBlock.Visibility = Visibility.Collapsed;
            }

            if (!validatonOptions.ValidatePrefabIds)
            {
                ReassignedPrefabIdsTextBlock.Visibility = Visibility.Collapsed;
            }


            // The plural template is built first and swapped only when the count is exactly one: 0
            // gives Finished renaming 0 family symbols., while 1 gives Finished renaming 1 family
            // symbol.
            string renamedFamilySymbolsText = string.Format("Finished renaming {0} family symbols.", renamedFamilySymbolsCount);

            if (renamedFamilySymbolsCount.Equals(1))
            {

                renamedFamilySymbolsText = "Finished renaming 1 family symbol.";

            }

            this.RenamedFamilySymbolsTextBlock.Text = renamedFamilySymbolsText;


            string createdFamilySymbolsText = string.Format("Finished creating {0} family symbols.", createdFamilySymbolsCount);

            if (createdFamilySymbolsCount.Equals(1))
            {

                createdFamilySymbolsText = "Finished creating 1 family symbol.";

            }

            this.CreatedFamilySymbolsTextBlock.Text = createdFamilySymbolsText;


            string reassignedFamilyInstancesText = string.Format("Finished reassigning {0} family instances.", reassignedFamilyInstancesCount);

            if (reassignedFamilyInstancesCount.Equals(1))
            {
                reassignedFamilyInstancesText = "Finished reassigning 1 family instance.";
            }


            this.ReassignedFamilyInstancesTextBlock.Text = reassignedFamilyInstancesText;


            string removedFamilySymbolsText = string.Format("Finished removing {0} family symbols.", removedFamilySymbolsCount);

            if (removedFamilySymbolsCount.Equals(1))
            {
                removedFamilySymbolsText = "Finished removing 1 family symbol.";
            }


            this.RemovedFamilySymbolsTextBlock.Text = removedFamilySymbolsText;



            string removedFamiliesText = string.Format("Finished removing {0} families.", removedFamiliesCount);

            if (removedFamiliesCount.Equals(1))
            {
                removedFamiliesText = "Finished removing 1 family.";
            }


            this.RemovedFamiliesTextBlock.Text = removedFamiliesText;


            string reassignPrefabsIdText = string.Format("Finished reassigning {0} prefab IDs.", reassignedPrefabIdsCount);

            if (reassignedPrefabIdsCount.Equals(1))
            {
                reassignPrefabsIdText = "Finished reassigning 1 prefab ID.";

            }


            this.ReassignedPrefabIdsTextBlock.Text = reassignPrefabsIdText;


            string reassignMarkText = string.Format("Finished reassigning {0} marks.", reassignedMarksCount);

            if (reassignedMarksCount.Equals(1))
            {
                reassignMarkText = "Finished reassigning 1 mark.";

            }


            this.ReassignedMarksTextBlock.Text = reassignMarkText;


            string updatedHangersText = string.Format("Finished updating {0} hangers.", updatedHangersCount);

            if (updatedHangersCount.Equals(1))
            {
                updatedHangersText = "Finished updating 1 hanger.";
            }

            UpdatedHangersTextBlock.Text = updatedHangersText;


            // One list entry per message, in the given order; an empty list leaves the box empty.
            foreach (string s in uneditableMessages)
            {
                UneditableResultsListBox.Items.Add(s);
            }


            // Uneditable messages are not part of this total; only the eight counts are.
            int totalResults = createdFamilySymbolsCount + reassignedFamilyInstancesCount + reassignedMarksCount + reassignedPrefabIdsCount + removedFamiliesCount + removedFamilySymbolsCount + renamedFamilySymbolsCount + updatedHangersCount;

            // The hint stays visible only when the model is workshared and something changed:
            // workshared with 2 removed families shows it, while workshared with all counts zero
            // hides it.
            if ((!isWorkshared) || (totalResults.Equals(0)))
            {
                SyncWithCentralModelTextBlock.Visibility = Visibility.Collapsed;
            }

        }

        /// <summary>
        /// Closes the window without any further processing of the results.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
