/*
 * User control that sets its own DataContext to itself, so its XAML binds directly to the plain
 * Glyph and ItemContent strings.
 */
using System.Windows.Controls;

namespace ObroLix.BRADELIA.WPF.Controls
{
    /// <summary>
    /// Interaction logic for CheckboxItem.xaml
    /// </summary>
    public partial class CheckboxItem : UserControl
    {
        public CheckboxItem()
        {
            InitializeComponent();
            DataContext = this;
        }

        public string Glyph { get; set; }

        public string ItemContent { get; set; }
    }
}
