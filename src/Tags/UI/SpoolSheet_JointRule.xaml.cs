/*
 * A user control that merges the shared resource dictionary before loading its XAML, so its
 * resources resolve.
 */
using EvteRex.Extensions;
using System.Windows.Controls;

namespace Tags.UI
{
    /// <summary>
    /// Interaction logic for SpoolSheet_JointRule.xaml
    /// </summary>
    public partial class SpoolSheet_JointRule : UserControl
    {
        public SpoolSheet_JointRule()
        {
            this.MergeBradeLiaResourceDictionary();

            InitializeComponent();
        }
    }
}
