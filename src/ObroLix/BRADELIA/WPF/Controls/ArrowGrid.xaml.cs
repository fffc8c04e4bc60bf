/*
 * Holds a selected arrow direction and turns it into a 3D vector built from two configurable axes.
 * SelectedDirection binds two-way by default, and each change runs a static callback. The callback
 * recomputes VectorDirection from RightDirection and UpDirection through the private
 * _vectorDirection switch, then raises a bubbling routed event with the old and new directions.
 * Changing RightDirection or UpDirection does not recompute VectorDirection here; the new axes
 * take effect at the next SelectedDirection change. The remaining dependency properties expose
 * border, background and button styling for the XAML to bind.
 */
using BradeLia.UI.Extensions;
using System.ComponentModel;
using System.Numerics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Collections.Generic;
using BradeLia.Maths.Vectors;

namespace ObroLix.BRADELIA.WPF.Controls
{
    /// <summary>
    /// Interaction logic for ArrowGrid.xaml
    /// </summary>
    public partial class ArrowGrid : UserControl
    {
        public bool PointsInwards
        {
            get { return (bool)GetValue(PointsInwardsProperty); }
            set { SetValue(PointsInwardsProperty, value); }
        }

        /// <summary>
        /// Registered with a default of false and no change callback.
        /// </summary>
        public static readonly DependencyProperty PointsInwardsProperty =
            DependencyProperty.Register("PointsInwards", typeof(bool), typeof(ArrowGrid), new PropertyMetadata(false));

        public Direction SelectedDirection
        {
            get { return (Direction)GetValue(SelectedDirectionProperty); }
            set { SetValue(SelectedDirectionProperty, value); }
        }

        /// <summary>
        /// WPF calls this after every effective change of SelectedDirection, on whichever ArrowGrid
        /// instance changed.
        /// </summary>
        static void SelectedDirectionPropertyChangedCallback(
            DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            // If the changed object is not an ArrowGrid, the cast yields null and both calls below
            // are skipped.
            ArrowGrid senderElement = dependencyObject as ArrowGrid;

            senderElement?.OnSelectedDirectionChanged();
            // Raised after VectorDirection is refreshed, so handlers reading VectorDirection
            // already see the vector for NewValue.
            senderElement?.raiseSelectedDirectionChangedEvent((Direction)dependencyPropertyChangedEventArgs.OldValue, (Direction)dependencyPropertyChangedEventArgs.NewValue);
        }

        /// <summary>
        /// Overriding this replaces the recompute, so VectorDirection stays stale unless the
        /// override sets it.
        /// </summary>
        protected virtual void OnSelectedDirectionChanged()
        {
            // Assigning through the dependency property lets bindings on VectorDirection observe
            // the new vector.
            VectorDirection = _vectorDirection;
        }

        /// <summary>
        /// BindsTwoWayByDefault pushes a changed selection back to a bound source without an
        /// explicit Mode; the default None maps to a zero vector.
        /// </summary>
        public static readonly DependencyProperty SelectedDirectionProperty =
            DependencyProperty.Register
                ("SelectedDirection",
                typeof(Direction),
                typeof(ArrowGrid),
                new FrameworkPropertyMetadata(Direction.None, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, SelectedDirectionPropertyChangedCallback));

        public Vector3 RightDirection
        {
            get { return (Vector3)GetValue(RightDirectionProperty); }
            set { SetValue(RightDirectionProperty, value); }
        }

        /// <summary>
        /// Defaults to the X axis; together with UpDirection it defines the plane the arrows are
        /// mapped into.
        /// </summary>
        public static readonly DependencyProperty RightDirectionProperty =
            DependencyProperty.Register
                ("RightDirection",
                    typeof(Vector3),
                typeof(ArrowGrid), new PropertyMetadata(Vector3.UnitX));


        public Vector3 UpDirection
        {
            get { return (Vector3)GetValue(UpDirectionProperty); }
            set { SetValue(UpDirectionProperty, value); }
        }
        /// <summary>
        /// Defaults to the Z axis, so with both defaults the arrows lie in the X-Z plane.
        /// </summary>
        public static readonly DependencyProperty UpDirectionProperty =
            DependencyProperty.Register
                ("UpDirection",
                    typeof(Vector3),
                typeof(ArrowGrid),
                new PropertyMetadata(Vector3.UnitZ));

        /// <summary>
        /// Maps each direction to one axis or to the sum of two, using the current axis values.
        /// With the defaults, LeftToRight gives (1,0,0) and BottomLeftToTopRight gives UnitZ +
        /// UnitX = (1,0,1). Diagonals are not normalized, so with unit axes their length is about
        /// 1.414. None and any value outside the listed cases give Vector3.Zero.
        /// </summary>
        private Vector3 _vectorDirection
        {
            get
            {
                switch (SelectedDirection)
                {
                    case Direction.LeftToRight:
                        return RightDirection;
                    case Direction.TopLeftToBottomRight:
                        return RightDirection + UpDirection.Negate();
                    case Direction.TopToBottom:
                        return UpDirection.Negate();
                    case Direction.TopRightToBottomLeft:
                        return RightDirection.Negate() + UpDirection.Negate();
                    case Direction.RightToLeft:
                        return RightDirection.Negate();
                    case Direction.BottomRightToTopLeft:
                        return RightDirection.Negate() + UpDirection;
                    case Direction.BottomToTop:
                        return UpDirection;
                    case Direction.BottomLeftToTopRight:
                        return UpDirection + RightDirection;                        
                    default:
                        return Vector3.Zero;
                }
            }
        }

        /// <summary>
        /// Publicly settable, but a value set directly is overwritten the next time
        /// SelectedDirection changes.
        /// </summary>
        public Vector3 VectorDirection
        {
            get { return (Vector3)GetValue(VectorDirectionProperty); }
            set { SetValue(VectorDirectionProperty, value); }
        }

        public static readonly DependencyProperty VectorDirectionProperty =
            DependencyProperty.Register("VectorDirection", typeof(Vector3), typeof(ArrowGrid), new PropertyMetadata(Vector3.Zero));

        public ArrowGrid()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Defaults differ from the Button* set below: zero thickness, gray border and transparent
        /// background for the grid, against thickness 1, gray and white for the buttons.
        /// </summary>
        public Thickness BorderThickness
        {
            get { return (Thickness)GetValue(BorderThicknessProperty); }
            set { SetValue(BorderThicknessProperty, value); }
        }

        public static readonly DependencyProperty BorderThicknessProperty =
            DependencyProperty.Register("BorderThickness", typeof(Thickness), typeof(ArrowGrid), new PropertyMetadata(new Thickness(0)));

        public Brush BorderBrush
        {
            get { return (Brush)GetValue(BorderBrushProperty); }
            set { SetValue(BorderBrushProperty, value); }
        }

        public static readonly DependencyProperty BorderBrushProperty =
            DependencyProperty.Register("BorderBrush", typeof(Brush), typeof(ArrowGrid), new PropertyMetadata(Brushes.Gray));

        public Brush Background
        {
            get { return (Brush)GetValue(BackgroundProperty); }
            set { SetValue(BackgroundProperty, value); }
        }

        public static readonly DependencyProperty BackgroundProperty =
            DependencyProperty.Register("Background", typeof(Brush), typeof(ArrowGrid), new PropertyMetadata(Brushes.Transparent));

        public Thickness ButtonBorderThickness
        {
            get { return (Thickness)GetValue(ButtonBorderThicknessProperty); }
            set { SetValue(ButtonBorderThicknessProperty, value); }
        }

        public static readonly DependencyProperty ButtonBorderThicknessProperty =
            DependencyProperty.Register("ButtonBorderThickness", typeof(Thickness), typeof(ArrowGrid), new PropertyMetadata(new Thickness(1)));

        public Brush ButtonBorderBrush
        {
            get { return (Brush)GetValue(ButtonBorderBrushProperty); }
            set { SetValue(ButtonBorderBrushProperty, value); }
        }

        public static readonly DependencyProperty ButtonBorderBrushProperty =
            DependencyProperty.Register("ButtonBorderBrush", typeof(Brush), typeof(ArrowGrid), new PropertyMetadata(Brushes.Gray));

        public Brush ButtonBackground
        {
            get { return (Brush)GetValue(ButtonBackgroundProperty); }
            set { SetValue(ButtonBackgroundProperty, value); }
        }

        public static readonly DependencyProperty ButtonBackgroundProperty =
            DependencyProperty.Register("ButtonBackground", typeof(Brush), typeof(ArrowGrid), new PropertyMetadata(Brushes.White));

        /// <summary>
        /// None comes first, then eight arrow directions named by the path the arrow travels. The
        /// Description attributes carry the display text, while _vectorDirection switches on the
        /// member names.
        /// </summary>
        public enum Direction
        {
            [Description("<None>")]
            None,

            [Description("Top Left")]
            LeftToRight,

            [Description("Top")]
            TopLeftToBottomRight,

            [Description("Top Right")]
            TopToBottom,

            [Description("Left")]
            TopRightToBottomLeft,

            [Description("Right")]
            RightToLeft,

            [Description("Bottom Left")]
            BottomRightToTopLeft,

            [Description("Bottom")]
            BottomToTop,

            [Description("Bottom Right")]
            BottomLeftToTopRight
        }

        /// <summary>
        /// Handlers are stored in the routed-event system, so handlers attached here and handlers
        /// attached via AddHandler or XAML on ancestors all receive the event.
        /// </summary>
        public event System.EventHandler<SelectedDirectionChangedEventArgs> SelectedDirectionChanged
        {
            add { AddHandler(SelectedDirectionChangedEvent, value); }
            remove { RemoveHandler(SelectedDirectionChangedEvent, value); }
        }

        private void raiseSelectedDirectionChangedEvent(Direction oldDirection, Direction newDirection)
        {
            // Uses the static SelectedDirectionChangedEvent as the event identity, so listeners
            // must register against that same field.
            SelectedDirectionChangedEventArgs newEventArgs = new SelectedDirectionChangedEventArgs(ArrowGrid.SelectedDirectionChangedEvent, oldDirection, newDirection);
            base.RaiseEvent(newEventArgs);
        }


        public class SelectedDirectionChangedEventArgs : RoutedEventArgs
        {
            public Direction OldDirection { get; }
            public Direction NewDirection { get; }

            public SelectedDirectionChangedEventArgs(RoutedEvent routedEvent, Direction oldDirection, Direction newDirection) : base(routedEvent)
            {
                OldDirection = oldDirection;
                NewDirection = newDirection;
            }
        }

        /// <summary>
        /// Bubble routing lets ancestor elements handle the event after the ArrowGrid itself.
        /// </summary>
        public static readonly RoutedEvent SelectedDirectionChangedEvent =
            EventManager.RegisterRoutedEvent("SelectedDirectionChanged", RoutingStrategy.Bubble, typeof(System.EventHandler<SelectedDirectionChangedEventArgs>), typeof(ArrowGrid));

        /// <summary>
        /// Routed event arguments holding the sequence given at construction; the routed event
        /// identity is supplied by the caller.
        /// </summary>
        public class PreviewRulesDeletedEventArgs : RoutedEventArgs
        {
            public IEnumerable<object> RulesToBeDeleted { get; }

            public PreviewRulesDeletedEventArgs(RoutedEvent routedEvent, IEnumerable<object> rulesToBeDeleted) : base(routedEvent)
            {
                RulesToBeDeleted = rulesToBeDeleted;
            }
        }
    }
}
