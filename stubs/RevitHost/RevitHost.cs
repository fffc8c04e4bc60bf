// The host's part, on the Revit stand-in: what Revit does for an add-in, and no more. It reads the
// manifest and registers its command entries, loads the assembly, creates the application class and
// starts it, prints the ribbon the add-in built, opens a model, raises the idle and document events
// (running posted commands), clicks one button, and shuts the add-in down.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using AW = Autodesk.Windows;

namespace RevitHost
{
    public static class Program
    {
        /// <summary>
        /// RevitHost.exe ADDIN_FOLDER_OR_MANIFEST MODEL_FILE [COMMAND_CLASS]
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine("usage: RevitHost.exe <add-in folder or .addin manifest> <model file> [command class]");
                return 2;
            }
            // Only the first .addin file in a folder is read, and below only that manifest's first
            // Application entry is used; Revit loads every manifest in its add-in folders and
            // every Application entry in each one.
            string manifest = Directory.Exists(args[0]) ? Directory.GetFiles(args[0], "*.addin").First() : args[0];
            XElement[] entries = XDocument.Load(manifest).Descendants("AddIn").ToArray();
            XElement addIn = entries.First(x => (string)x.Attribute("Type") == "Application");
            string assemblyPath = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(manifest)), (string)addIn.Element("Assembly"));
            string className = (string)addIn.Element("FullClassName");
            Console.WriteLine($"Manifest {manifest}: {className} in {assemblyPath}");
            // The Command entries, which an add-in posts by their ClientId (RevitCommandId.LookupCommandId).
            foreach (XElement command in entries.Where(x => (string)x.Attribute("Type") == "Command"))
            {
                var id = RevitCommandId.RegisterAddInCommand(new Guid((string)command.Element("ClientId")),
                    Path.Combine(Path.GetDirectoryName(Path.GetFullPath(manifest)), (string)command.Element("Assembly")), (string)command.Element("FullClassName"));
                Console.WriteLine($"Command {id.Name}: {(string)command.Element("FullClassName")}");
            }

            var application = new Application();
            var uiApp = new UIApplication(application);
            var uiControlledApp = new UIControlledApplication(uiApp, new AddInId(new Guid((string)addIn.Element("AddInId"))));

            IExternalApplication addInApp = null;
            step("Load the assembly", () => Assembly.LoadFrom(assemblyPath));
            step("Create the application class", () =>
                addInApp = (IExternalApplication)Activator.CreateInstance(Assembly.LoadFrom(assemblyPath).GetType(className, true)));
            if (addInApp != null)
                step("OnStartup", () => Console.WriteLine("OnStartup: " + addInApp.OnStartup(uiControlledApp)));
            printRibbon(uiControlledApp);

            Document doc = null;
            step("Open the model " + args[1], () =>
            {
                doc = uiApp.OpenAndActivateDocument(Path.GetFullPath(args[1])).Document;
                Console.WriteLine($"Opened {doc.Title}");
            });
            // Idling is raised just once here, whereas Revit raises it over and over while it sits
            // idle.
            step("Idling", uiApp.RaiseIdling);

            if (args.Length > 2)
                step("Click " + args[2], () => click(uiControlledApp, uiApp, args[2]));

            if (doc != null)
            {
                // The model is saved without anyone asking for it; Revit saves only when the user
                // or an add-in calls for it.
                step("Save the model", () => doc.Save());
                step("Close the model", () => doc.Close(false));
            }
            if (addInApp != null)
                step("OnShutdown", () => Console.WriteLine("OnShutdown: " + addInApp.OnShutdown(uiControlledApp)));
            return addInApp == null ? 1 : 0;
        }

        /// <summary>
        /// Runs one step; an exception out of the add-in is printed and the host goes on.
        /// </summary>
        private static void step(string name, Action action)
        {
            Console.WriteLine("== " + name);
            try
            {
                action();
            }
            catch (Exception ex)
            {
                Exception inner = ex is TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex;
                Console.WriteLine($"{name} failed: {inner.GetType().Name}: {inner.Message}");
            }
        }

        private static void printRibbon(UIControlledApplication uiControlledApp)
        {
            Console.WriteLine("== Ribbon");
            foreach (AW.RibbonTab tab in AW.ComponentManager.Ribbon.Tabs)
            {
                var panels = uiControlledApp.GetRibbonPanels(tab.Name);
                var hostPanels = tab.Panels.Where(p => p.Source?.Id == null || !p.Source.Id.StartsWith("CustomCtrl_%")).ToList();
                if (panels.Count == 0 && hostPanels.Count == 0)
                    continue;
                Console.WriteLine($"Tab {tab.Title}{(tab.IsVisible ? "" : " (hidden)")}");
                foreach (Autodesk.Revit.UI.RibbonPanel panel in panels)
                {
                    Console.WriteLine($"  Panel {panel.Name}");
                    foreach (RibbonItem item in panel.GetItems())
                    {
                        Console.WriteLine($"    {describe(item)}");
                        if (item is PulldownButton pulldown)
                            foreach (PushButton inner in pulldown.GetItems())
                                Console.WriteLine($"      {describe(inner)}");
                    }
                }
                foreach (AW.RibbonPanel panel in hostPanels)
                    Console.WriteLine($"  Panel {panel.Source?.Title}{(panel.IsVisible ? "" : " (hidden)")}: "
                        + string.Join(", ", flatten(panel.Source.Items).Where(i => i.Id != null).Select(i => i.Id)));
            }
        }

        /// <summary>
        /// The items with those in rows and in split buttons.
        /// </summary>
        private static System.Collections.Generic.IEnumerable<AW.RibbonItem> flatten(System.Collections.Generic.IEnumerable<AW.RibbonItem> items)
        {
            foreach (AW.RibbonItem item in items)
            {
                yield return item;
                var inner = item is AW.RibbonRowPanel row ? row.Source.Items : item is AW.RibbonListButton list ? list.Items : null;
                if (inner != null)
                    foreach (AW.RibbonItem child in flatten(inner))
                        yield return child;
            }
        }

        private static string describe(RibbonItem item)
        {
            string text = $"{item.ItemType} \"{item.ItemText?.Replace("\n", " ")}\"";
            if (item is PushButton push)
                text += " -> " + push.ClassName;
            return text + (item.Visible ? "" : " (hidden)");
        }

        /// <summary>
        /// Clicks the button that runs the class (full or short name): raises UIElementActivated with
        /// its ribbon item, creates the class and calls Execute, as Revit does. A class with no
        /// button is created from the add-in's assembly.
        /// </summary>
        private static void click(UIControlledApplication uiControlledApp, UIApplication uiApp, string commandClass)
        {
            PushButton button = AW.ComponentManager.Ribbon.Tabs
                .SelectMany(t => uiControlledApp.GetRibbonPanels(t.Name))
                .SelectMany(p => p.GetItems())
                .SelectMany(i => i is PulldownButton pulldown ? pulldown.GetItems().Cast<RibbonItem>() : new[] { i })
                .OfType<PushButton>()
                .FirstOrDefault(b => b.ClassName == commandClass || b.ClassName.EndsWith("." + commandClass));
            Type type;
            if (button != null)
            {
                AW.RibbonItem item = flatten(AW.ComponentManager.Ribbon.Tabs.SelectMany(t => t.Panels).SelectMany(p => p.Source.Items))
                    .FirstOrDefault(i => i.Id != null && i.Id.EndsWith("%" + button.Name));
                if (item != null)
                    AW.ComponentManager.RaiseUIElementActivated(item);
                type = Assembly.LoadFrom(button.AssemblyName).GetType(button.ClassName, true);
            }
            else
            {
                Console.WriteLine($"No button runs {commandClass}; creating the class from the add-in's assembly.");
                var assemblies = AppDomain.CurrentDomain.GetAssemblies();
                type = assemblies.Select(a => a.GetType(commandClass)).FirstOrDefault(t => t != null)
                    ?? assemblies.SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException ex) { return ex.Types.Where(t => t != null).ToArray(); } })
                        .FirstOrDefault(t => t.Name == commandClass)
                    ?? throw new TypeLoadException("The add-in has no class " + commandClass + ".");
            }
            var command = (IExternalCommand)Activator.CreateInstance(type, true);
            string message = string.Empty;
            Result result = command.Execute(new ExternalCommandData(uiApp), ref message, new ElementSet());
            Console.WriteLine($"{type.FullName}: {result}{(string.IsNullOrEmpty(message) ? "" : " - " + message)}");
        }
    }
}
