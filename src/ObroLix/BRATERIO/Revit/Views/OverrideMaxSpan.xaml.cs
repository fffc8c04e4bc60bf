/*
 * A dialog window for entering a new maximum spacing. OK accepts the entry only when the text box
 * has no validation error.
 */
using System.Windows;
using System.Windows.Controls;
using Autodesk.Revit;
using Autodesk.Revit.UI;
using ObroLix.BRADELIA.WPF.Controls;
using Autodesk.Revit.Exceptions;
using System.Windows.Interop;
using Microsoft.Win32;
namespace ObroLix.BRATERIO.Revit.Views
{
    /// <summary>
    /// Interaction logic for OverrideMaxSpan.xaml
    /// </summary>
    public partial class OverrideMaxSpan :BIMProWindow
    {
        public OverrideMaxSpan()
        {
            InitializeComponent();

        }



        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // When there is an error, nothing happens and the window stays open. Setting
            // DialogResult closes a window that was shown with ShowDialog.
            if(Validation.GetHasError(NewMaxSpacingTextBox) == false)
            {
                DialogResult = true;
            }
             
        }
    }
}
