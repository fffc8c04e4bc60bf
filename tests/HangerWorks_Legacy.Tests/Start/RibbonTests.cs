/*
 * Builds the command tab twice from a test RibbonBuilder subclass on a fresh
 * UIControlledApplication. It then compares the buttons placed with every concrete
 * IHangerWorksCommand type whose Button is not null. The helpers flatten pulldowns into push
 * buttons and recreate each button's command from its class name. This lets panel membership and
 * order be checked against the command's own Button settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using BradeLia.Revit.Ribbon;
using ObroLix.HELPERS;
using Xunit;

namespace HangerWorks_Legacy.Tests.Start
{
    /// <summary>
    /// The HangerWorks tab built from the command classes, on the Revit stand-in, with the panels of
    /// HWLegacyRibbonBuilder (whose constructor also adds the Modify tab's panel, which needs WPF).
    /// </summary>
    public class RibbonTests
    {
        /// <summary>
        /// Declares one tab whose panels come from IHangerWorksCommand types. The tab name is
        /// passed in by each test.
        /// </summary>
        private class Builder : RibbonBuilder
        {
            private readonly string _tab;
            public Builder(UIControlledApplication app, string tab) : base(app) { _tab = tab; }
            public override List<TabInfo> TabContainers => new List<TabInfo>
            {
                new TabInfo(_tab, typeof(IHangerWorksCommand), new List<string> { "Setup", "Create", "Seismic Braces", "Modify", "Export", "BIMPro Points", "Reference" })
            };
        }

        private static UIControlledApplication host() =>
            new UIControlledApplication(new UIApplication(new Autodesk.Revit.ApplicationServices.Application()), new AddInId(Guid.NewGuid()));

        /// <summary>
        /// Pulldown buttons are replaced by their items, so commands inside a pulldown count like
        /// top-level ones. Any item that is not a PushButton makes the cast throw.
        /// </summary>
        private static IEnumerable<PushButton> buttons(Autodesk.Revit.UI.RibbonPanel panel) =>
            panel.GetItems().SelectMany(i => i is PulldownButton split ? split.GetItems().Cast<RibbonItem>() : new[] { i }).Cast<PushButton>();

        /// <summary>
        /// Passing true lets Activator call a non-public parameterless constructor.
        /// </summary>
        private static IHangerWorksCommand command(PushButton button) =>
            (IHangerWorksCommand)Activator.CreateInstance(typeof(IHangerWorksCommand).Assembly.GetType(button.ClassName), true);

        /// <summary>
        /// A type that cannot be loaded throws TypeLoadException during this check, and it is then
        /// counted as not a command.
        /// </summary>
        private static bool isCommand(Type t)
        {
            try { return !t.IsAbstract && typeof(IHangerWorksCommand).IsAssignableFrom(t); }
            catch (TypeLoadException) { return false; }
        }

        [Fact]
        public void EveryCommandWithAButtonGetsOneInItsPanelAndOrder()
        {
            UIControlledApplication app = host();
            var builder = new Builder(app, "HW_Ribbon");
            builder.CreateButtons();
            // A second CreateButtons must not add buttons again. The distinct-class-name check
            // below fails on any duplicate.
            builder.CreateButtons();

            var placed = app.GetRibbonPanels("HW_Ribbon").SelectMany(p => buttons(p).Select(b => new { Panel = p.Name, Button = b })).ToList();
            // The login check only runs when the login command has a button at all.
            if (placed.Any(x => x.Button.ClassName == "HW.Commands.Setup.RunLogin"))
                Assert.Contains(placed, x => x.Panel == "Setup" && x.Button.ClassName == "HW.Commands.Setup.RunLogin" && x.Button.ItemText == "Login");
            Assert.Equal(placed.Count, placed.Select(x => x.Button.ClassName).Distinct().Count());
            // Each button must sit in the panel named by its command's Button.GroupName.
            foreach (var x in placed)
                Assert.Equal(x.Panel, command(x.Button).Button.GroupName);
            foreach (var panel in placed.GroupBy(x => x.Panel))
            {
                // Within each panel, buttons must appear in ascending Button.Order.
                var orders = panel.Select(x => command(x.Button).Button.Order).ToList();
                Assert.Equal(orders.OrderBy(o => o), orders);
            }

            Type[] types;
            // GetTypes throws as a whole if any type fails to load. The exception's Types array
            // still holds the loaded types, with nulls in place of the others.
            try { types = typeof(IHangerWorksCommand).Assembly.GetTypes(); }
            catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
            var withButtons = types.Where(isCommand)
                .Where(t => ((IHangerWorksCommand)Activator.CreateInstance(t, true)).Button != null)
                .Select(t => t.FullName).OrderBy(n => n);
            // Both sides are sorted by full name, so order doesn't matter. The check fails on any
            // button-bearing command left off the ribbon and on any extra button.
            Assert.Equal(withButtons, placed.Select(x => x.Button.ClassName).OrderBy(n => n));
        }

        [Fact]
        public void VisibilityFollowsEachButtonsPredicate()
        {
            UIControlledApplication app = host();
            var builder = new Builder(app, "HW_Visibility");
            builder.CreateButtons();
            // VisibilityDefault is static, so the old value is kept and restored in finally,
            // letting other tests see it unchanged.
            Func<bool> previous = RibbonBuilder.VisibilityDefault;
            try
            {
                RibbonBuilder.VisibilityDefault = () => false;
                builder.SetButtonVisibility();
                var all = app.GetRibbonPanels("HW_Visibility").SelectMany(buttons).ToList();
                // With the default false, login buttons must stay visible, and every button whose
                // own predicate returns false must be hidden.
                Assert.All(all.Where(b => b.ClassName.EndsWith(".RunLogin")), b => Assert.True(b.Visible));
                Assert.All(all.Where(b => command(b).Button.VisibilityPredicate() == false), b => Assert.False(b.Visible));

                // With the default true, every button must be visible again after
                // SetButtonVisibility runs.
                RibbonBuilder.VisibilityDefault = () => true;
                builder.SetButtonVisibility();
                Assert.All(all, b => Assert.True(b.Visible));
            }
            finally
            {
                RibbonBuilder.VisibilityDefault = previous;
            }
        }
    }
}
