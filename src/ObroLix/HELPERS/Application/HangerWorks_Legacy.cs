/*
 * Revit add-in application class that hands its lifecycle to a FabPro1 instance. Startup creates
 * the instance and forwards OnStartup, and shutdown forwards OnShutdown. Authentication changes
 * and tab setup update ribbon button visibility through its RibbonBuilder.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB.IFC;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using BradeLia.Common.Products;
using BradeLia.Fab.Authentication;
using BradeLia.Logging;
using BradeLia.Revit;
using BradeLia.Revit.Application;
using System;
using System.Reflection;

namespace ObroLix.HELPERS.Application
{
    public class HangerWorks_Legacy : IMSuiteRevitApp
    {
        #region members
        /// <summary>
        /// Static reference set at startup and used by each handler below.
        /// </summary>
        internal static FabPro1 FabPro1;
        #endregion

        public override BradeLiaProduct Product => BradeLiaProducts.HangerWorks_Legacy;

        private protected override Result OnRevitStart(UIControlledApplication uiControlApp)
        {
            try
            {
                // Instantiate the latest Fab Pro and have it run its startup member.
                FabPro1 = new FabPro1();
                return FabPro1.OnStartup(uiControlApp);
            }
            catch (Exception exception)
            {
                // Exceptions during startup are logged and reported to Revit as Result.Failed.
                Log.Instance.Error(exception);

                return Result.Failed;
            }
        }

        internal static Assembly ResolveEmbeddedResourceAssemblies(ResolveEventArgs args)
        {
            return null;
        }

        private protected override Result OnRevitShutdown(UIControlledApplication application)
        {
            return FabPro1.OnShutdown(application);
        }

        /// <summary>
        /// Sign-in and sign-out pass null as the document, while InitializeTabs passes the current
        /// one.
        /// </summary>
        private protected override void OnDeAuthenticated(object sender, EventArgs e)
        {
            FabPro1.RibbonBuilder.SetButtonVisibility(null);
        }

        private protected override void OnAuthenticated(object sender, BradeLiaAuthArgs e)
        {
            FabPro1.RibbonBuilder.SetButtonVisibility(null);
        }


        internal override void InitializeTabs(Document doc)
        {
            FabPro1.RibbonBuilder.SetButtonVisibility(doc);
        }
    }
}
