/*
 * Offset user control with a LabelColumnWidth dependency property, so a host can set or bind the
 * width of its label column; it defaults to Auto.
 */
using System.Windows;
using System.Windows.Controls;

namespace HangerWorksPro.UI
{
    public partial class OffsetView : UserControl
    {
        public static readonly DependencyProperty LabelColumnWidthProperty = DependencyProperty.Register("LabelColumnWidth", typeof(GridLength), typeof(OffsetView), new PropertyMetadata(GridLength.Auto));

        public GridLength LabelColumnWidth
        {
            get { return (GridLength)GetValue(LabelColumnWidthProperty); }
            set { SetValue(LabelColumnWidthProperty, value); }
        }

        public OffsetView( )
        {
            InitializeComponent( );
        }
    }
}
