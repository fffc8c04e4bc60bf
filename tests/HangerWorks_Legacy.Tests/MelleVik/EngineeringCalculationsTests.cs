using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using BradeLia.Common.Products;
using BradeLia.Fab.Authentication;
using BradeLia.Revit.Application;
using MelleVik.HELPERS;
using Xunit;

namespace HangerWorks_Legacy.Tests.MelleVik
{
    /// <summary> The anchor check of a hanger's engineering, computed in the anchor interaction workbook. </summary>
    [Collection(StartedApp)]
    public class EngineeringCalculationsTests
    {
        /// <summary>
        /// The tests that start the app run alone: the start sets up the log, and the workbooks
        /// are shared, as they are in the single-threaded host.
        /// </summary>
        internal const string StartedApp = "Started app";

        [CollectionDefinition(StartedApp, DisableParallelization = true)]
        public class StartedAppCollection { }

        /// <summary>
        /// The add-in's start as far as GlobalSettings needs it (the app and its Revit version, for
        /// the support paths): FabPro1's part of the start names WPF, so it is left to the host.
        /// </summary>
        class App : IMSuiteRevitApp
        {
            public override BradeLiaProduct Product => BradeLiaProducts.HangerWorks_Legacy;
            private protected override Result OnRevitStart(UIControlledApplication application) => Result.Succeeded;
            private protected override Result OnRevitShutdown(UIControlledApplication application) => Result.Succeeded;
            private protected override void OnAuthenticated(object sender, BradeLiaAuthArgs e) { }
            private protected override void OnDeAuthenticated(object sender, EventArgs e) { }
            internal override void InitializeTabs(Document doc) { }
        }

        internal static void StartApp()
        {
            if (RevitRunTime.BradeLiaApp == null)
                new App().OnStartup(new UIControlledApplication(new UIApplication(new Autodesk.Revit.ApplicationServices.Application()), new AddInId(Guid.NewGuid())));
        }

        public EngineeringCalculationsTests() => StartApp();

        [Fact]
        public void AnchorRatiosComeFromTheWorkbook()
        {
            EngineeringCalculations.GetAnchorDCRs(1000, 500, 2000, 500, out double interaction, out double shear, out double tension);
            Assert.Equal(0.5, shear, 6);
            Assert.Equal(0.25, tension, 6);
            Assert.Equal(0.625, interaction, 6);
        }

        [Fact]
        public void ZeroDemandPassesAndZeroCapacityUnderDemandFails()
        {
            EngineeringCalculations.GetAnchorDCRs(1000, 0, 2000, 500, out double interaction, out double shear, out double tension);
            Assert.Equal(0, shear);
            Assert.Equal(0, interaction);
            Assert.Equal(0.25, tension, 6);

            EngineeringCalculations.GetAnchorDCRs(0, 500, 2000, 500, out interaction, out shear, out tension);
            Assert.Equal(double.MaxValue, shear);
            Assert.Equal(double.MaxValue, interaction);
            Assert.Equal(0.25, tension, 6);
        }
    }
}
