using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using BradeLia.UI.Extensions;

namespace CydeVio.UserControls
{
    /// <summary>
    /// A row of view actions for the view controller in its DataContext: select and clear the
    /// selection, isolate, ghost, scope box and zoom to the selection (each a toggle whose state
    /// is bound to the controller and which calls its Selection or Reset method), retain graphics
    /// and reset all. A button whose controller interface the DataContext lacks does nothing.
    /// </summary>
    public class ViewControlRibbon : UserControl
    {
        private readonly StackPanel _panel = new StackPanel { Orientation = Orientation.Horizontal };

        public ViewControlRibbon()
        {
            var select = addButton("Select", () => controller<IViewController>()?.SelectInView());
            select.SetBinding(VisibilityProperty, new Binding(nameof(IViewController.SelectButtonVisibility)));
            addButton("Clear Selection", () => controller<IViewController>()?.ClearSelection());
            addToggle("Isolate", nameof(ITemporaryIsolateController.IsIsolated), () => controller<ITemporaryIsolateController>(), c => { if (c.IsIsolated) c.IsolateSelection(); else c.IsolateReset(); });
            addToggle("Ghost", nameof(IGhostVisibilityController.IsGhosted), () => controller<IGhostVisibilityController>(), c => { if (c.IsGhosted) c.GhostSelection(); else c.GhostReset(); });
            var scopeBox = addToggle("Scope Box", nameof(IScopeBoxController.IsScopeBoxed), () => controller<IScopeBoxController>(), c => { if (c.IsScopeBoxed) c.ScopeBoxSelection(); else c.ScopeBoxReset(); });
            scopeBox.SetBinding(IsEnabledProperty, new Binding(nameof(IScopeBoxController.IsScopeBoxable)));
            addToggle("Zoom To", nameof(IZoomController.IsZoomTo), () => controller<IZoomController>(), c => { if (c.IsZoomTo) c.ZoomSelection(); else c.ZoomExtents(); });
            addToggle("Retain Graphics", nameof(IRetainVisibilityGraphicsController.RetainVisibilityGraphics), () => controller<IRetainVisibilityGraphicsController>(), c => { });
            addButton("Reset", () => controller<IViewController>()?.Reset());
            Content = _panel;
        }

        private T controller<T>() where T : class => DataContext as T;

        private Button addButton(string text, Action click)
        {
            var button = new RibbonButton { Content = text };
            button.Click += (s, e) => click();
            _panel.Children.Add(button);
            return button;
        }

        private ToggleButton addToggle<T>(string text, string stateProperty, Func<T> getController, Action<T> apply) where T : class
        {
            var toggle = new ToggleButton { Content = text, Margin = new Thickness(2), Padding = new Thickness(6, 2, 6, 2) };
            toggle.SetBinding(ToggleButton.IsCheckedProperty, new Binding(stateProperty) { Mode = BindingMode.TwoWay });
            toggle.Click += (s, e) => { var c = getController(); if (c != null) apply(c); };
            _panel.Children.Add(toggle);
            return toggle;
        }
    }
}
