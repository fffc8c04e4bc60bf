using System.Windows.Controls;

namespace CydeVio.UserControls
{
    /// <summary>
    /// A flat button of a control's button row, as on a ribbon.
    /// </summary>
    public class RibbonButton : Button
    {
        public static readonly System.Windows.DependencyProperty TextTopProperty =
            System.Windows.DependencyProperty.Register(nameof(TextTop), typeof(string), typeof(RibbonButton));

        /// <summary> The button's top caption (its verb). </summary>
        public string TextTop { get => (string)GetValue(TextTopProperty); set => SetValue(TextTopProperty, value); }

        public RibbonButton()
        {
            Margin = new System.Windows.Thickness(2);
            Padding = new System.Windows.Thickness(6, 2, 6, 2);
            Background = System.Windows.Media.Brushes.Transparent;
        }
    }
}
