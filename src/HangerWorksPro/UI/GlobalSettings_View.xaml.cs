/*
 * Global settings user control whose code-behind only loads its XAML and adds no logic.
 */
using System.Windows;
using System.Windows.Controls;

namespace HangerWorksPro.UI
{
    /// <summary>
    /// Interaction logic for GlobalSettings_View.xaml
    /// </summary>
    public partial class GlobalSettings_View : UserControl
    {
        public GlobalSettings_View( )
        {
            InitializeComponent( );
        }
    }
}
