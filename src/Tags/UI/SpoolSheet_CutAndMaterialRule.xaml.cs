/*
 * A user control that merges the shared resource dictionary before loading its XAML, so its
 * resource lookups resolve.
 */
using EvteRex.Extensions;
using System.Windows.Controls;

namespace Tags.UI
{
    /// <summary>
    /// Interaction logic for SpoolSheet_CutAndMaterialRule.xaml
    /// </summary>
    public partial class SpoolSheet_CutAndMaterialRule : UserControl
    {
        public SpoolSheet_CutAndMaterialRule()
        {
            this.MergeBradeLiaResourceDictionary();

            InitializeComponent();
        }
    }
}
