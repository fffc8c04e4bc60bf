/*
 * Shows the renumber settings, bound to the data model's XML settings, and lets the user preview
 * the order. It closes with DialogResult true on Run or false on Cancel.
 */
using ObroLix.DrawingAndProductivity.DataModel;
using BradeLia.Logging;
using System;
using System.Windows;


namespace ObroLix.DrawingAndProductivity.UI;

public partial class RunReNumberDlg : BRADELIA.WPF.Controls.BIMProWindow
{
    public ReNumberDataModel DataModel { get; set; }
    /// <summary>
    /// Read through DataModel on each access, so it follows whatever model is currently assigned.
    /// </summary>
    private ReNumberSettings settings => DataModel.Settings.XMLSettings;

    public RunReNumberDlg(ReNumberDataModel dataModel)
    {
        DataModel = dataModel;
        InitializeComponent();
        DataContext = settings;
    }
    private void Button_Click(object sender, RoutedEventArgs e)
    {
        try
        {
            DataModel.Preview();
        }
        catch (Exception ex)
        {
            // A failed preview is logged and the dialog stays open.
            Log.Instance.Error(ex, "Failed to preview order in ReNumber.");
        }
    }

    private void Run_Click(object sender, RoutedEventArgs e)
    {
        DialogResult = true;
        Close();
    }
    private void Run_Cancel(object sender, RoutedEventArgs e)
    {
        DialogResult = false;
        Close();
    }

    private void RadioButton_Checked(object sender, RoutedEventArgs e)
    {

    }
}
