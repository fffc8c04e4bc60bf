// Stand-in for the host's API (Revit): the add-in ribbon (tabs, panels, buttons), recorded so the host can print it.
// Each panel and button is mirrored in Autodesk.Windows.ComponentManager.Ribbon, as the host's ribbon control shows it.
// Images keep their host types in the signatures but are stored as object, so the ribbon is built where WPF is missing.
using System;
using System.Collections.Generic;
using System.Linq;
using AW = Autodesk.Windows;

namespace Autodesk.Revit.UI
{
    /// <summary>
    /// Only the three button kinds are defined here; Revit's RibbonItemType also has kinds such as
    /// ToggleButton, RadioButtonGroup, ComboBox and TextBox.
    /// </summary>
    public enum RibbonItemType { PushButton, PulldownButton, SplitButton }

    public abstract class RibbonItemData
    {
        protected RibbonItemData(string name, string text) { Name = name; Text = text; }
        public string Name { get; set; }
        public string Text { get; set; }
        public string ToolTip { get; set; }
        public string LongDescription { get; set; }
    }

    public abstract class ButtonData : RibbonItemData
    {
        internal object image, largeImage;
        protected ButtonData(string name, string text) : base(name, text) { }
        public System.Windows.Media.ImageSource Image { get => (System.Windows.Media.ImageSource)image; set => image = value; }
        public System.Windows.Media.ImageSource LargeImage { get => (System.Windows.Media.ImageSource)largeImage; set => largeImage = value; }
    }

    public class PushButtonData : ButtonData
    {
        public PushButtonData(string name, string text, string assemblyName, string className) : base(name, text)
        {
            AssemblyName = assemblyName;
            ClassName = className;
        }
        public string AssemblyName { get; set; }
        public string ClassName { get; set; }
        public string AvailabilityClassName { get; set; }
    }

    public class PulldownButtonData : ButtonData
    {
        public PulldownButtonData(string name, string text) : base(name, text) { }
    }

    public class SplitButtonData : PulldownButtonData
    {
        public SplitButtonData(string name, string text) : base(name, text) { }
    }

    public abstract class RibbonItem
    {
        internal readonly AW.RibbonItem Item;

        internal RibbonItem(RibbonItemData data, AW.RibbonItem item, string id)
        {
            Name = data.Name;
            Item = item;
            Item.Id = id;
            Item.Name = data.Name;
            Item.Text = data.Text;
            Item.ToolTip = data.ToolTip;
            Item.Description = data.LongDescription;
        }

        public string Name { get; }
        public abstract RibbonItemType ItemType { get; }
        public string ItemText { get => Item.Text; set => Item.Text = value; }
        public string ToolTip { get => Item.ToolTip as string; set => Item.ToolTip = value; }
        public string LongDescription { get => Item.Description; set => Item.Description = value; }
        public bool Visible { get => Item.IsVisible; set => Item.IsVisible = value; }
        public bool Enabled { get => Item.IsEnabled; set => Item.IsEnabled = value; }
    }

    public abstract class RibbonButton : RibbonItem
    {
        internal RibbonButton(ButtonData data, AW.RibbonItem item, string id) : base(data, item, id)
        {
            item.image = data.image;
            item.largeImage = data.largeImage;
        }
        public System.Windows.Media.ImageSource Image { get => (System.Windows.Media.ImageSource)Item.image; set => Item.image = value; }
        public System.Windows.Media.ImageSource LargeImage { get => (System.Windows.Media.ImageSource)Item.largeImage; set => Item.largeImage = value; }
    }

    /// <summary>A click creates ClassName from AssemblyName and calls its Execute.</summary>
    public class PushButton : RibbonButton
    {
        internal PushButton(PushButtonData data, string id) : base(data, new AW.RibbonButton(), id)
        {
            AssemblyName = data.AssemblyName;
            ClassName = data.ClassName;
            AvailabilityClassName = data.AvailabilityClassName;
        }
        public override RibbonItemType ItemType => RibbonItemType.PushButton;
        public string AssemblyName { get; set; }
        public string ClassName { get; set; }
        public string AvailabilityClassName { get; set; }
    }

    public class PulldownButton : RibbonButton
    {
        private readonly List<PushButton> items = new List<PushButton>();
        private readonly string id;

        internal PulldownButton(PulldownButtonData data, AW.RibbonListButton item, string id) : base(data, item, id) { this.id = id; }
        internal PulldownButton(PulldownButtonData data, string id) : this(data, new AW.RibbonListButton(), id) { }

        public override RibbonItemType ItemType => RibbonItemType.PulldownButton;

        public PushButton AddPushButton(PushButtonData buttonData)
        {
            if (items.Any(b => b.Name == buttonData.Name))
                throw new Autodesk.Revit.Exceptions.ArgumentException("A button named " + buttonData.Name + " is already in " + Name + ".");
            var button = new PushButton(buttonData, id + "%" + buttonData.Name);
            items.Add(button);
            ((AW.RibbonListButton)Item).Items.Add(button.Item);
            return button;
        }

        public void AddSeparator() => ((AW.RibbonListButton)Item).Items.Add(new AW.RibbonSeparator());

        public IList<PushButton> GetItems() => items.ToList();
    }

    public class SplitButton : PulldownButton
    {
        internal SplitButton(SplitButtonData data, string id) : base(data, new AW.RibbonSplitButton(), id) { }
        public override RibbonItemType ItemType => RibbonItemType.SplitButton;
        public PushButton CurrentButton { get; set; }
        public bool IsSynchronizedWithCurrentItem { get; set; } = true;
    }

    /// <summary>A panel on a tab. All panels are kept here; their items also stand in Autodesk.Windows.ComponentManager.Ribbon.</summary>
    public class RibbonPanel
    {
        internal const string AddInsTab = "Add-Ins";
        internal static readonly List<RibbonPanel> All = new List<RibbonPanel>();
        private readonly List<RibbonItem> items = new List<RibbonItem>();
        private readonly AW.RibbonPanel panel;

        private RibbonPanel(string tabName, string name, AW.RibbonPanel panel)
        {
            TabName = tabName;
            Name = name;
            this.panel = panel;
        }

        internal string TabName { get; }
        public string Name { get; }
        public string Title { get => panel.Source.Title; set => panel.Source.Title = value; }
        public bool Visible { get => panel.IsVisible; set => panel.IsVisible = value; }
        public bool Enabled { get => panel.IsEnabled; set => panel.IsEnabled = value; }

        internal static void CreateTab(string tabName)
        {
            if (AW.ComponentManager.Ribbon.Tabs.Any(t => t.Name == tabName))
                throw new Autodesk.Revit.Exceptions.ArgumentException("A tab named " + tabName + " already exists.");
            AW.ComponentManager.Ribbon.Tabs.Add(new AW.RibbonTab { Id = tabName, Name = tabName, Title = tabName });
        }

        internal static RibbonPanel Create(string tabName, string panelName)
        {
            var tab = AW.ComponentManager.Ribbon.Tabs.FirstOrDefault(t => t.Name == tabName)
                ?? throw new Autodesk.Revit.Exceptions.ArgumentException("There is no tab named " + tabName + ".");
            if (All.Any(p => p.TabName == tabName && p.Name == panelName))
                throw new Autodesk.Revit.Exceptions.ArgumentException("A panel named " + panelName + " is already on " + tabName + ".");
            var source = new AW.RibbonPanelSource { Id = "CustomCtrl_%" + tabName + "%" + panelName, Name = panelName, Title = panelName };
            var panel = new RibbonPanel(tabName, panelName, new AW.RibbonPanel { Source = source });
            tab.Panels.Add(panel.panel);
            All.Add(panel);
            return panel;
        }

        private RibbonItem Make(RibbonItemData data)
        {
            if (items.Any(i => i.Name == data.Name))
                throw new Autodesk.Revit.Exceptions.ArgumentException("An item named " + data.Name + " is already on " + Name + ".");
            var id = "CustomCtrl_%CustomCtrl_%" + TabName + "%" + Name + "%" + data.Name;
            RibbonItem item;
            switch (data)
            {
                case PushButtonData push: item = new PushButton(push, id); break;
                case SplitButtonData split: item = new SplitButton(split, id); break;
                case PulldownButtonData pulldown: item = new PulldownButton(pulldown, id); break;
                // This stub builds only push, pulldown and split buttons from item data, so
                // anything else ends here; Revit's AddItem also accepts other item data, such as
                // toggle buttons, combo boxes and text boxes, none of which this stub defines.
                default: throw new Autodesk.Revit.Exceptions.ArgumentException("This item can't be added to a panel.");
            }
            items.Add(item);
            return item;
        }

        public RibbonItem AddItem(RibbonItemData itemData)
        {
            var item = Make(itemData);
            panel.Source.Items.Add(item.Item);
            return item;
        }

        public IList<RibbonItem> AddStackedItems(RibbonItemData item1, RibbonItemData item2) => AddStacked(item1, item2);

        public IList<RibbonItem> AddStackedItems(RibbonItemData item1, RibbonItemData item2, RibbonItemData item3) => AddStacked(item1, item2, item3);

        /// <summary>Stacked items stand in one row panel, one under the other.</summary>
        private IList<RibbonItem> AddStacked(params RibbonItemData[] data)
        {
            var stacked = data.Select(Make).ToList();
            var row = new AW.RibbonRowPanel { Source = new AW.RibbonSubPanelSource() };
            foreach (var item in stacked)
            {
                if (row.Source.Items.Count > 0) row.Source.Items.Add(new AW.RibbonRowBreak());
                row.Source.Items.Add(item.Item);
            }
            panel.Source.Items.Add(row);
            return stacked;
        }

        public void AddSeparator() => panel.Source.Items.Add(new AW.RibbonSeparator());

        public IList<RibbonItem> GetItems() => items.ToList();
    }
}
