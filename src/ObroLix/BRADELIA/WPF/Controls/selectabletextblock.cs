/*
 * A Button subclass that flips IsSelected on each click and, once initialized, replaces its look
 * with a style built in code. The template is a single centered TextBlock that shows the button's
 * Content and takes its Background, and the hand cursor appears on hover.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows;
using System.Xaml;
using System.Windows.Markup;

namespace ObroLix.BRADELIA.WPF.Controls
{
    class SelectableTextBlock : Button
    {
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register(
                   "IsSelected", typeof(bool), typeof(SelectableTextBlock), new PropertyMetadata(false));

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // Set as local values, which take precedence over style setters; the template holds no
            // border, so BorderThickness has no visible effect in it.
            base.Background = Brushes.Transparent;
            base.BorderThickness = new Thickness(0);
            // OnInitialized runs after markup attributes are applied, so any Style given in XAML
            // is overwritten here.
            base.Style = buildSelectableTextBlockStyle();
        }

        protected override void OnClick()
        {
            base.OnClick();
            // Toggled after base.OnClick raises Click, so Click handlers still see the previous
            // IsSelected value.
            IsSelected = !IsSelected;
        }

        private Style buildSelectableTextBlockStyle()
        {
            FrameworkElementFactory factory = new FrameworkElementFactory(typeof(TextBlock));
            factory.SetValue(TextBlock.TextAlignmentProperty, TextAlignment.Center);
            // TemplatedParent bindings pull Background and Content from the button itself, so
            // changing either on the button updates the TextBlock.
            factory.SetBinding(TextBlock.BackgroundProperty, new System.Windows.Data.Binding("Background")
            {
                RelativeSource = new System.Windows.Data.RelativeSource()
                {
                    Mode = System.Windows.Data.RelativeSourceMode.TemplatedParent
                }
            });
            factory.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("Content")
            {
                RelativeSource = new System.Windows.Data.RelativeSource()
                {
                    Mode = System.Windows.Data.RelativeSourceMode.TemplatedParent
                }
            });

            Style buttonStyle = new Style(typeof(Button))
            {
                Setters = {
                    new Setter()
                    {
                        // Stops the theme's default style from being merged, so the template below
                        // is the entire visual with no default button chrome.
                        Property = Button.OverridesDefaultStyleProperty,
                        Value = true
                    },
                    new Setter()
                    {
                        Property = Button.TemplateProperty,
                        Value = new ControlTemplate(typeof(Button))
                        {
                            VisualTree = factory
                        }
                    }
                },
                Triggers = {
                    new Trigger()
                    {
                        Property = Button.IsMouseOverProperty, Value = true,
                        Setters = {
                            new Setter(){
                                Property = Button.CursorProperty,
                                Value = Cursors.Hand
                            }
                        }
                    }
                }
            };

            return buttonStyle;
        }
    }
}
