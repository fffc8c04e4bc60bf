/*
 * Code-behind for the rack hanger settings control: it loads its XAML and exposes an embedded
 * bitmap as a read-only ImageSource property.
 */
using HangerWorksPro.Settings;
using System.Windows.Controls;

namespace HangerWorksPro.UI
{
    /// <summary>
    /// Interaction logic for RackHangerSettings.xaml
    /// </summary>
    public partial class RackHangerSettings : UserControl
    {
        public System.Windows.Media.ImageSource HangerPlacement_RackSettingsImage => EvteRex.Extensions.EmbeddedResource.HangerPlacement_RackSettings.BitmapImage;

        public RackHangerSettings()
        {
            InitializeComponent();
        }
    }
}
