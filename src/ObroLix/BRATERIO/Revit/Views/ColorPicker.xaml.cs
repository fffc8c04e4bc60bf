/*
 * Code-behind for a colour-picker dialog window that closes with a true result only when its
 * colour text box has no binding validation error.
 */
using System.Windows;
using System.Windows.Controls;
using ObroLix.BRADELIA.WPF.Controls;

namespace ObroLix.BRATERIO.Revit.Views
{
    /// <summary>
    /// Interaction logic for ColorPicker.xaml
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "<Pending>")]
    public partial class ColorPicker : BIMProWindow
    {
        public ColorPicker()
        {
            this.InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // While the text box reports a validation error, the click does nothing and the dialog
            // stays open, so a bad colour value cannot be accepted.
            if (!Validation.GetHasError(ColorValueTextBox))
            {
                this.DialogResult = true;
            }
        }
    }
}
