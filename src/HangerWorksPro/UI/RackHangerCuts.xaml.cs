using System.Windows;
using System.Windows.Controls;

namespace HangerWorksPro.UI
{
    /// <summary>
    /// Interaction logic for RackHangerCuts.xaml
    /// </summary>
    public partial class RackHangerCuts : UserControl
    {
        public RackHangerCuts( )
        {
            // A XAML-only control with no code-behind state.
            InitializeComponent( );
        }
    }
}
