/*
 * A user control that merges the shared resource dictionary before loading its XAML, so resource
 * lookups in the XAML resolve.
 */
using Autodesk.Revit.UI;
using EvteRex.Extensions;
using System.Windows.Controls;

namespace Tags.UI
{
    /// <summary>
    /// Interaction logic for SpoolSheet_ContinuationRule.xaml
    /// </summary>
    public partial class SpoolSheet_ContinuationRule : UserControl
    {
        public SpoolSheet_ContinuationRule()
        {
            this.MergeBradeLiaResourceDictionary();

            InitializeComponent();
        }

    }
}
