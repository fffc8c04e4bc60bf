using System.Windows.Controls;

namespace CydeVio.UserControls
{
    /// <summary>
    /// A flat button of a control's button row, as on a ribbon.
    /// </summary>
    public class RibbonButton : Button
    {
        public RibbonButton()
        {
            Margin = new System.Windows.Thickness(2);
            Padding = new System.Windows.Thickness(6, 2, 6, 2);
            Background = System.Windows.Media.Brushes.Transparent;
        }
    }
}
