/*
 * Drives OnStartup and OnShutdown of a test IMSuiteRevitApp subclass whose overrides record each
 * call in Calls. The test checks the static RevitRunTime and product state, the ribbon panels and
 * buttons built, and which events reach the app. Between start and shutdown a document is opened,
 * Idling is raised and a sign-out is sent. The same open and sign-out are repeated after shutdown.
 * The final Calls list shows what the app reacts to while running, and that nothing more is
 * recorded once it has shut down.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using BradeLia.Common.Products;
using BradeLia.Fab.Authentication;
using BradeLia.Revit.Application;
using BradeLia.Revit.Ribbon;
using ObroLix.HELPERS;
using Xunit;

namespace HangerWorks_Legacy.Tests.Start
{
    /// <summary>
    /// The start as Revit drives it: IMSuiteRevitApp.OnStartup with the stand-in's
    /// UIControlledApplication. HangerWorks_Legacy's own OnRevitStart creates FabPro1, whose field of
    /// a WPF type Mono can't load, so this app stands in for it and builds the HangerWorks_Legacy tab
    /// with the panels of HWLegacyRibbonBuilder (whose constructor needs WPF too).
    /// </summary>
    [Collection(MelleVik.EngineeringCalculationsTests.StartedApp)]
    public class StartTests
    {
        private class App : IMSuiteRevitApp
        {
            public RibbonBuilder Ribbon;
            /// <summary>
            /// Records the hook calls in the order they happen; the end of the test compares it
            /// with the full expected sequence.
            /// </summary>
            public readonly List<string> Calls = new List<string>();
            public override BradeLiaProduct Product => BradeLiaProducts.HangerWorks_Legacy;

            /// <summary>
            /// Buttons are created before visibility is set, as in the ribbon tests, so
            /// SetButtonVisibility has buttons to act on.
            /// </summary>
            private protected override Result OnRevitStart(UIControlledApplication application)
            {
                Ribbon = new Builder(application);
                Ribbon.CreateButtons();
                Ribbon.SetButtonVisibility();
                Calls.Add("start");
                return Result.Succeeded;
            }

            private protected override Result OnRevitShutdown(UIControlledApplication application) { Calls.Add("shutdown"); return Result.Succeeded; }
            private protected override void OnAuthenticated(object sender, BradeLiaAuthArgs e) => Calls.Add("signed in");
            private protected override void OnDeAuthenticated(object sender, EventArgs e) => Calls.Add("signed out");
            /// <summary>
            /// Appends the document title, so the expected "tabs Started" shows that opening
            /// model.json reached this hook.
            /// </summary>
            internal override void InitializeTabs(Document doc) => Calls.Add("tabs " + doc.Title);
        }

        private class Builder : RibbonBuilder
        {
            public Builder(UIControlledApplication app) : base(app) { }
            public override List<TabInfo> TabContainers => new List<TabInfo>
            {
                new TabInfo("HangerWorks_Legacy", typeof(IHangerWorksCommand), new List<string> { "Setup", "Create", "Seismic Braces", "Modify", "Export", "BIMPro Points", "Reference" })
            };
        }

        [Fact]
        public void OnStartupBuildsTheTabAndFollowsDocumentsAndSignOutUntilShutdown()
        {
            var uiApp = new UIApplication(new Autodesk.Revit.ApplicationServices.Application());
            var uiControlledApp = new UIControlledApplication(uiApp, new AddInId(Guid.NewGuid()));
            var app = new App();

            Assert.Equal(Result.Succeeded, app.OnStartup(uiControlledApp));
            // OnStartup stores the product and the UI objects in static state; each is checked by
            // reference.
            Assert.Same(BradeLiaProducts.HangerWorks_Legacy, BradeLiaProducts.ApplicationProduct);
            Assert.Same(uiControlledApp, RevitRunTime.UiControlledApp);
            Assert.Same(app, RevitRunTime.BradeLiaApp);

            var panels = uiControlledApp.GetRibbonPanels("HangerWorks_Legacy");
            var names = panels.Select(p => p.Name).ToList();
            // Filtering the declared list down to the names present checks that the panels built
            // keep the declared order, whichever panels are absent. The subset check on the next
            // line then requires Setup, Create and Modify to be among them.
            Assert.Equal(new[] { "Setup", "Create", "Seismic Braces", "Modify", "Export", "BIMPro Points", "Reference" }.Where(names.Contains), names);
            Assert.Subset(new HashSet<string>(names), new HashSet<string> { "Setup", "Create", "Modify" });
            // Pulldowns are flattened into their items so that commands inside them are found by
            // class name too.
            var classes = panels.SelectMany(p => p.GetItems())
                .SelectMany(i => i is PulldownButton pulldown ? pulldown.GetItems().Cast<RibbonItem>() : new[] { i })
                .Cast<PushButton>().Select(b => b.ClassName).ToList();
            Assert.Contains("HW.Commands.Setup.RunLogin", classes);
            Assert.Contains("HW.Commands.Create.RunPlaceHangers", classes);
            Assert.Contains("HW.Commands.Modify.RunSelectSystems", classes);

            // The model file is written beside the test assembly; its title "Started" is what
            // InitializeTabs records.
            string model = Path.Combine(Path.GetDirectoryName(typeof(StartTests).Assembly.Location), "model.json");
            File.WriteAllText(model, "{ \"title\": \"Started\", \"levels\": [ { \"name\": \"L1\", \"elevation\": 0 } ] }");
            uiApp.OpenAndActivateDocument(model);
            // RevitRunTime.UiApp is checked only after Idling has been raised on the opened
            // document.
            uiApp.RaiseIdling();
            Assert.Same(uiApp, RevitRunTime.UiApp);
            // Signing out while the app runs must reach OnDeAuthenticated and add "signed out".
            BradeLiaFabRestClient.Instance.DeAuthenticate();

            Assert.Equal(Result.Succeeded, app.OnShutdown(uiControlledApp));
            // After shutdown, opening the model and signing out again must add nothing to Calls.
            uiApp.OpenAndActivateDocument(model);
            BradeLiaFabRestClient.Instance.DeAuthenticate();
            Assert.Equal(new[] { "start", "tabs Started", "signed out", "shutdown" }, app.Calls);
        }
    }
}
