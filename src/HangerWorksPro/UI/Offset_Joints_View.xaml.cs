/*
 * Joint offset user control with a bindable LabelColumnWidth dependency property, defaulting to
 * Auto.
 */
using System.Windows;
using System.Windows.Controls;

namespace HangerWorksPro.UI
{
    /// <summary>
    /// Interaction logic for Offset_Joints_View.xaml
    /// </summary>
    public partial class Offset_Joints_View : UserControl
    {
        public static readonly DependencyProperty LabelColumnWidthProperty = DependencyProperty.Register("LabelColumnWidth", typeof(GridLength), typeof(Offset_Joints_View), new PropertyMetadata(GridLength.Auto));

        /// <summary>
        /// Bindings and styles call SetValue directly and skip this wrapper, so logic added here
        /// would not always run.
        /// </summary>
        public GridLength LabelColumnWidth
        {
            get { return (GridLength)GetValue(LabelColumnWidthProperty); }
            set { SetValue(LabelColumnWidthProperty, value); }
        }

        public Offset_Joints_View( )
        {
            InitializeComponent( );
        }
    }
}
