/*
 * Custom offset user control exposing LabelColumnWidth as a dependency property, defaulting to
 * Auto, which a host can set or bind to size its label column.
 */
using System.Windows;
using System.Windows.Controls;

namespace HangerWorksPro.UI
{
    public partial class Offset_Custom_View : UserControl
    {
        public static readonly DependencyProperty LabelColumnWidthProperty = DependencyProperty.Register("LabelColumnWidth", typeof(GridLength), typeof(Offset_Custom_View), new PropertyMetadata(GridLength.Auto));

        public GridLength LabelColumnWidth
        {
            get { return (GridLength)GetValue(LabelColumnWidthProperty); }
            set { SetValue(LabelColumnWidthProperty, value); }
        }

        public Offset_Custom_View( )
        {
            InitializeComponent( );
        }
    }
}
