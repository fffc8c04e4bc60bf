/*
 * Collects auto-joint rules from the user. The constructor fills the service list from the names
 * passed in, and the OK handler parses and range-checks the two lengths and the chosen services.
 * Only when every check passes does it build a new AutoJointRules into Settings and close with
 * DialogResult true. Otherwise it shows all messages together in one Revit task dialog and keeps
 * the window open. Callers should read Settings only after a true result.
 */
using ObroLix.BRADELIA.WPF.Controls;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace ObroLix.DrawingAndProductivity.UI;

public partial class RunAutoJointDlg : BIMProWindow
{
    private List<string> m_lServices;
    internal AutoJointRules Settings { get; set; }

    internal RunAutoJointDlg(List<string> lServiceNames)
    {
        m_lServices = lServiceNames;
        InitializeComponent();
        this.lstServices.ItemsSource = m_lServices;
        // A single service is preselected so the user can press OK without picking it.
        if (m_lServices.Count == 1)
        {
            this.lstServices.SelectedIndex = 0;
        }
    }

    private void btnOK_Click(object sender, RoutedEventArgs e)
    {
        List<String> errorList = new List<string>();

        double maxLength;
        // If parsing fails, maxLength stays at 0, so the range checks below still run on that
        // value and can add more messages.
        if (!double.TryParse(tbMaxLength.Text, out maxLength))
        {
            errorList.Add("Invalid Max Length, must be in decimal feet.");
        }

        double minLength;
        if (!double.TryParse(tbMinLength.Text, out minLength))
        {
            errorList.Add("Invalid Min Length, must be in decimal feet.");
        }

        if (lstServices.SelectedItems == null || lstServices.SelectedItems.Count == 0)
        {
            errorList.Add("No Services selected.");
        }

        if (maxLength > 50.0)
        {
            errorList.Add("Max Length cannot be greater than 50 ft.");
        }

        if (minLength < 1.0)
        {
            errorList.Add("Min Length cannot be less than 1 ft.");
        }

        // Example: min 3 and max 5 fails here because 5 is less than 6, while min 3 and max 6
        // passes.
        if (maxLength < (minLength * 2))
        {
            errorList.Add("Max Length cannot be less than 2x Min Length.");
        }

        if (minLength > maxLength)
        {
            errorList.Add("Min Length cannot be greater than Max Length.");
        }

        if (errorList.Count > 0)
        {
            Autodesk.Revit.UI.TaskDialog.Show("Error(s) Encountered", string.Join(Environment.NewLine, errorList));
            return;
        }
        else
        {
            List<string> lSelectedServices = new List<string>();

            foreach (string strService in (lstServices.SelectedItems))
            {
                lSelectedServices.Add(strService);
            }

            Settings = new AutoJointRules()
            {
                MaxLengthInFeet = maxLength,
                MinLengthInFeet = minLength,
                InsertCouplings = radJointAndCouple.IsChecked ?? false,
                AllowedServiceNames = lSelectedServices
            };
            // Setting DialogResult ends ShowDialog with true, which is how the caller tells a
            // confirmed run from a cancel.
            DialogResult = true;
            this.Close();
        }
    }

    /// <summary>
    /// Enter and Escape both close the window without validating or setting DialogResult, so
    /// neither key confirms the run.
    /// </summary>
    private void Window_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
    {
        switch (e.Key)
        {
            case Key.Enter:
                this.Close();
                break;
            case Key.Escape:
                this.Close();
                break;
        }
    }
}
