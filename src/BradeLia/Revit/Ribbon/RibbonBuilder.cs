using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using BradeLia.Logging;
using BradeLia.Revit.Application;
using ObroLix.HELPERS;

namespace BradeLia.Revit.Ribbon
{
    /// <summary>
    /// Builds a product's ribbon tabs from its command classes: every non-abstract class deriving from
    /// a tab's command type that declares a <see cref="BradeLiaButton"/> gets one, in the panel its
    /// GroupName names, in Order, running that class. Stacked buttons next to each other share a
    /// stack of up to three; split buttons with one SplitName share a split button.
    /// </summary>
    public abstract class RibbonBuilder
    {
        /// <summary>
        /// The visibility of buttons that use the default; a product may replace it.
        /// </summary>
        public static Func<bool> VisibilityDefault { get; set; } = () => RevitRunTime.IsAuthenticated;

        public static bool AlwaysVisible() => true;

        public static bool IsBetaEnabled { get; set; }

        protected UIControlledApplication UiApp { get; }

        private readonly HashSet<string> _tabs = new HashSet<string>();
        private readonly Dictionary<string, RibbonItem> _items = new Dictionary<string, RibbonItem>();
        private readonly List<KeyValuePair<RibbonItem, BradeLiaButton>> _buttons = new List<KeyValuePair<RibbonItem, BradeLiaButton>>();
        private readonly Dictionary<string, SplitButton> _splits = new Dictionary<string, SplitButton>();
        private readonly Dictionary<SplitButton, List<BradeLiaButton>> _splitButtons = new Dictionary<SplitButton, List<BradeLiaButton>>();

        protected RibbonBuilder(UIControlledApplication uiApp)
        {
            UiApp = uiApp;
        }

        public virtual List<TabInfo> TabContainers => new List<TabInfo>();

        /// <summary>
        /// Adds the tabs, panels and buttons that are not there yet, so it may run again.
        /// </summary>
        public virtual void CreateButtons()
        {
            foreach (TabInfo tab in TabContainers)
            {
                if (_tabs.Add(tab.Name))
                    UiApp.CreateRibbonTab(tab.Name);

                List<KeyValuePair<IBradeliaCommand_Revit, BradeLiaButton>> commands = GetCommands(tab.CommandType);
                foreach (string panelName in tab.Panels)
                {
                    var inPanel = commands.Where(x => x.Value.GroupName == panelName)
                        .Where(x => !_items.ContainsKey(key(tab.Name, panelName, x.Value.ButtonID)))
                        .ToList();
                    if (inPanel.Count == 0)
                        continue;
                    Autodesk.Revit.UI.RibbonPanel panel = UiApp.GetRibbonPanels(tab.Name).FirstOrDefault(p => p.Name == panelName)
                        ?? UiApp.CreateRibbonPanel(tab.Name, panelName);
                    addButtons(tab.Name, panel, inPanel);
                }
                foreach (var unplaced in commands.Where(x => !tab.Panels.Contains(x.Value.GroupName)))
                    Log.Instance.Error($"{unplaced.Key.GetType().FullName}: no panel \"{unplaced.Value.GroupName}\" on tab {tab.Name}");
            }
        }

        /// <summary>
        /// Every command class of the command type's assembly that derives from it, created, with the
        /// button it declares (ButtonID defaulting to the command's Name), in button Order. Classes
        /// whose Button is null get none.
        /// </summary>
        internal static List<KeyValuePair<IBradeliaCommand_Revit, BradeLiaButton>> GetCommands(Type commandType)
        {
            Type[] types;
            try
            {
                types = commandType.Assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                // The types that can't be loaded here (their base lies in an assembly that is
                // missing) can't be commands of this tab either.
                types = ex.Types.Where(t => t != null).ToArray();
            }

            var commands = new List<KeyValuePair<IBradeliaCommand_Revit, BradeLiaButton>>();
            foreach (Type type in types.Where(t => isCommand(commandType, t)).OrderBy(t => t.FullName))
            {
                try
                {
                    var command = (IBradeliaCommand_Revit)Activator.CreateInstance(type, true);
                    BradeLiaButton button = command.Button;
                    if (button == null)
                        continue;
                    button.ButtonID = button.ButtonID ?? command.Name;
                    commands.Add(new KeyValuePair<IBradeliaCommand_Revit, BradeLiaButton>(command, button));
                }
                catch (Exception ex)
                {
                    Log.Instance.Error(ex, $"No button for {type.FullName}");
                }
            }
            return commands.OrderBy(x => x.Value.Order).ToList();
        }

        /// <summary>
        /// A type whose fields or base can't be loaded here (its assembly is missing) is no command.
        /// </summary>
        private static bool isCommand(Type commandType, Type type)
        {
            try
            {
                return type.IsClass && !type.IsAbstract && commandType.IsAssignableFrom(type);
            }
            catch (TypeLoadException)
            {
                return false;
            }
        }

        private void addButtons(string tabName, Autodesk.Revit.UI.RibbonPanel panel, List<KeyValuePair<IBradeliaCommand_Revit, BradeLiaButton>> commands)
        {
            for (int i = 0; i < commands.Count; i++)
            {
                BradeLiaButton button = commands[i].Value;
                if (button is BradeLiaSplitButton split)
                {
                    string splitKey = key(tabName, panel.Name, split.SplitName);
                    if (!_splits.TryGetValue(splitKey, out SplitButton splitButton))
                    {
                        splitButton = (SplitButton)panel.AddItem(new SplitButtonData(splitKey, split.SplitName));
                        _splits[splitKey] = splitButton;
                        _splitButtons[splitButton] = new List<BradeLiaButton>();
                    }
                    add(tabName, panel.Name, splitButton.AddPushButton(getButtonData(commands[i])), button);
                    _splitButtons[splitButton].Add(button);
                }
                else if (button is BradeLiaStackedButton)
                {
                    var stack = commands.Skip(i).Take(3).TakeWhile(x => x.Value is BradeLiaStackedButton && !(x.Value is BradeLiaSplitButton)).ToList();
                    IList<RibbonItem> items = stack.Count == 3 ? panel.AddStackedItems(getButtonData(stack[0]), getButtonData(stack[1]), getButtonData(stack[2]))
                        : stack.Count == 2 ? panel.AddStackedItems(getButtonData(stack[0]), getButtonData(stack[1]))
                        : new List<RibbonItem> { panel.AddItem(getButtonData(stack[0])) };
                    for (int j = 0; j < stack.Count; j++)
                        add(tabName, panel.Name, items[j], stack[j].Value);
                    i += stack.Count - 1;
                }
                else
                {
                    add(tabName, panel.Name, panel.AddItem(getButtonData(commands[i])), button);
                }
            }
        }

        private void add(string tabName, string panelName, RibbonItem item, BradeLiaButton button)
        {
            _items[key(tabName, panelName, button.ButtonID)] = item;
            _buttons.Add(new KeyValuePair<RibbonItem, BradeLiaButton>(item, button));
            try
            {
                // Sets the button's images through the host's ribbon; where the images can't be
                // made, the button stays without them.
                button.UpdateTheme(false);
            }
            catch (Exception ex)
            {
                Log.Instance.Debug($"No images for {button.ButtonID}: {ex.Message}");
            }
        }

        private static PushButtonData getButtonData(KeyValuePair<IBradeliaCommand_Revit, BradeLiaButton> command)
        {
            Type type = command.Key.GetType();
            return new PushButtonData(command.Value.ButtonID, command.Value.ButtonName, type.Assembly.Location, type.FullName)
            {
                ToolTip = command.Value.ToolTip
            };
        }

        private static string key(string tabName, string panelName, string id) => $"{tabName}%{panelName}%{id}";

        /// <summary>
        /// Shows each button whose VisibilityPredicate (or, without one, VisibilityDefault) holds, and
        /// each split button that shows one of its buttons.
        /// </summary>
        public virtual void SetButtonVisibility(Document doc = null)
        {
            foreach (var pair in _buttons)
                pair.Key.Visible = (pair.Value.VisibilityPredicate ?? VisibilityDefault)();
            foreach (var split in _splitButtons)
                split.Key.Visible = split.Value.Any(b => (b.VisibilityPredicate ?? VisibilityDefault)());
        }
    }
}
