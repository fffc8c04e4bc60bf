/*
 * A user control that merges the shared resource dictionary before loading its XAML, so that
 * XAML's resource lookups resolve.
 */
using EvteRex.Extensions;
using System.Windows.Controls;

namespace Tags.UI
{
    /// <summary>
    /// Interaction logic for QuickTagCollapsed.xaml
    /// </summary>
    public partial class QuickTagCollapsed : UserControl
    {
        public QuickTagCollapsed()
        {
            this.MergeBradeLiaResourceDictionary();

            InitializeComponent();
        }
    }
}
