// Stand-in for the host's API (Revit's ribbon control, AdWindows): the tabs, panels and items the host's ribbon shows.
// WPF-typed properties (images, orientation) keep their types in the signatures but are stored as object.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace Autodesk.Private.Windows
{
    public enum RibbonItemGroupLocation { None, First, Middle, Last }
}

namespace Autodesk.Windows
{
    public enum RibbonItemSize { Standard, Large }

    [Flags]
    public enum RibbonItemResizeStyles { NoResize = 0, ShowImage = 1, ShowText = 2, HideText = 4 }

    public enum RibbonSeparatorStyle { Line, Spacer, BreakingLine }

    /// <summary>The host's ribbon and the event it raises when an item is clicked.</summary>
    public static class ComponentManager
    {
        /// <summary>Starts with the host's own tabs that add-ins reach: Modify and Add-Ins.</summary>
        public static RibbonControl Ribbon { get; } = new RibbonControl
        {
            Tabs = { new RibbonTab { Id = "Modify", Name = "Modify", Title = "Modify" }, new RibbonTab { Id = "Add-Ins", Name = "Add-Ins", Title = "Add-Ins" } }
        };

        /// <summary>The host's main window: there is none here.</summary>
        public static IntPtr ApplicationWindow => IntPtr.Zero;

        public static Autodesk.Internal.InfoCenter.InfoCenterPaletteManager InfoCenterPaletteManager { get; } = new Autodesk.Internal.InfoCenter.InfoCenterPaletteManager();

        public static event EventHandler<UIElementActivatedEventArgs> UIElementActivated;

        /// <summary>Host-facing: a click on an item raises UIElementActivated before its command runs.</summary>
        public static void RaiseUIElementActivated(RibbonItem item) => UIElementActivated?.Invoke(null, new UIElementActivatedEventArgs(item));
    }

    public class UIElementActivatedEventArgs : EventArgs
    {
        public UIElementActivatedEventArgs(RibbonItem item) { Item = item; }
        public RibbonItem Item { get; }
    }

    public class RibbonControl
    {
        public ObservableCollection<RibbonTab> Tabs { get; } = new ObservableCollection<RibbonTab>();

        /// <summary>The item with this Id on any tab, inside rows and button lists too; null if there is none.</summary>
        public RibbonItem FindItem(string id) => Tabs.SelectMany(t => t.Panels).SelectMany(p => RibbonPanelSource.All(p.Source.Items)).FirstOrDefault(i => i.Id == id);
    }

    public class RibbonTab : INotifyPropertyChanged
    {
        private string title;
        public string Id { get; set; }
        public string Name { get; set; }
        public bool IsVisible { get; set; } = true;
        public ObservableCollection<RibbonPanel> Panels { get; } = new ObservableCollection<RibbonPanel>();

        /// <summary>The host sets the Modify tab's title as the selection changes.</summary>
        public string Title
        {
            get => title;
            set
            {
                title = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Title)));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }

    public class RibbonPanel
    {
        public RibbonPanelSource Source { get; set; }
        public bool IsVisible { get; set; } = true;
        public bool IsEnabled { get; set; } = true;
    }

    public class RibbonPanelSource
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string UID { get; set; }
        public object Tag { get; set; }
        public bool IsSlideOutPanelVisible { get; set; }
        public RibbonItem DialogLauncher { get; set; }
        public ObservableCollection<RibbonItem> Items { get; } = new ObservableCollection<RibbonItem>();

        internal static IEnumerable<RibbonItem> All(IEnumerable<RibbonItem> items) => items.SelectMany(i =>
            new[] { i }.Concat(i is RibbonRowPanel row ? All(row.Source?.Items ?? Enumerable.Empty<RibbonItem>())
                : i is RibbonListButton list ? All(list.Items) : Enumerable.Empty<RibbonItem>()));
    }

    public class RibbonSubPanelSource : RibbonPanelSource { }

    public class RibbonItem
    {
        internal object image, largeImage;
        public string Id { get; set; }
        public string Name { get; set; }
        public string Text { get; set; }
        public string Description { get; set; }
        public string UID { get; set; }
        public object Tag { get; set; }
        public object ToolTip { get; set; }
        public string Cookie { get; set; }
        public bool IsVisible { get; set; } = true;
        public bool IsEnabled { get; set; } = true;
        public bool ShowText { get; set; } = true;
        public bool ShowImage { get; set; } = true;
        public bool AllowInStatusBar { get; set; }
        public bool AllowInToolBar { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public double MinWidth { get; set; }
        public double MinHeight { get; set; }
        public RibbonItemSize Size { get; set; }
        public RibbonItemResizeStyles ResizeStyle { get; set; }
        public Autodesk.Private.Windows.RibbonItemGroupLocation GroupLocation { get; set; }
        public System.Windows.Media.ImageSource Image { get => (System.Windows.Media.ImageSource)image; set => image = value; }
        public System.Windows.Media.ImageSource LargeImage { get => (System.Windows.Media.ImageSource)largeImage; set => largeImage = value; }
    }

    public class RibbonButton : RibbonItem
    {
        private object orientation;
        public bool IsCheckable { get; set; }
        public System.Windows.Controls.Orientation Orientation { get => orientation == null ? default : (System.Windows.Controls.Orientation)orientation; set => orientation = value; }
    }

    /// <summary>A button that opens a list of buttons.</summary>
    public class RibbonListButton : RibbonButton
    {
        public ObservableCollection<RibbonItem> Items { get; } = new ObservableCollection<RibbonItem>();
    }

    public class RibbonSplitButton : RibbonListButton { }

    public class RibbonRowPanel : RibbonItem
    {
        public RibbonSubPanelSource Source { get; set; }
    }

    public class RibbonRowBreak : RibbonItem { }

    public class RibbonSeparator : RibbonItem
    {
        public RibbonSeparatorStyle SeparatorStyle { get; set; }
    }

    public class RibbonLabel : RibbonItem { }
}

namespace Autodesk.Internal.InfoCenter
{
    public class ResultItem
    {
        public bool IsNew { get; set; }
        public string Category { get; set; }
        public string Title { get; set; }
        public Uri Uri { get; set; }
    }

    /// <summary>No InfoCenter here: a balloon is written to the console.</summary>
    public class InfoCenterPaletteManager
    {
        public void ShowBalloon(ResultItem item) => Console.WriteLine("[Balloon] " + item.Category + ": " + item.Title + (item.Uri == null ? "" : " (" + item.Uri + ")"));
    }
}
