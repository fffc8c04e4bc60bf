/*
 * Start and end of run offset user control with a bindable LabelColumnWidth dependency property,
 * defaulting to Auto.
 */
using System.Windows;
using System.Windows.Controls;

namespace HangerWorksPro.UI
{
    /// <summary>
    /// Interaction logic for Offset_StartEndOfRun_View.xaml
    /// </summary>
    public partial class Offset_StartEndOfRun_View : UserControl
    {
        /// <summary>
        /// It is registered on this type, so it is separate from the same-named properties on the
        /// other offset views.
        /// </summary>
        public static readonly DependencyProperty LabelColumnWidthProperty = DependencyProperty.Register("LabelColumnWidth", typeof(GridLength), typeof(Offset_StartEndOfRun_View), new PropertyMetadata(GridLength.Auto));

        public GridLength LabelColumnWidth
        {
            get { return (GridLength)GetValue(LabelColumnWidthProperty); }
            set { SetValue(LabelColumnWidthProperty, value); }
        }

        public Offset_StartEndOfRun_View( )
        {
            InitializeComponent( );
        }
    }
}
