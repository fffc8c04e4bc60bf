using System.Windows;
using System.Windows.Controls;

namespace CydeVio.Dialogs
{
    /// <summary>
    /// The About dialog's credits: the outside libraries the add-in is built with.
    /// </summary>
    public class Credits : Window
    {
        public Credits()
        {
            Title = "Credits";
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Content = new TextBlock
            {
                Margin = new Thickness(16),
                Text = "Newtonsoft.Json\nNLog\nRestSharp\nDocumentFormat.OpenXml",
            };
        }
    }
}
