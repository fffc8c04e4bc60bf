using System.Windows.Media;

namespace ObroLix.BRADELIA.WPF
{
    /// <summary>
    /// An entry of a ComboBoxViewComboBox: the text shown, the value selected, and whether the entry
    /// is enabled, in which colour it is drawn and its tooltip.
    /// </summary>
    public class ComboBoxViewItem
    {
        public string DisplayValue { get; set; }
        public object SelectedValue { get; set; }
        public bool Enabled { get; set; } = true;
        public Brush Foreground { get; set; } = Brushes.Black;
        public object ToolTip { get; set; }
    }
}
