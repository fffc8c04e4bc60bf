using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using BradeLia.Revit.Application;
using BradeLia.Fab.Authentication;
using BradeLia.Logging;
using SolmeRia.Revit;
using BradeLia.Revit.Ribbon;
using ObroLix.HELPERS;

namespace HangerWorks_Legacy.Application
{
    /// <summary>
    /// Methodology to configure Ribbon infrastructure and availability
    /// </summary>
    class HWLegacyRibbonBuilder : RibbonBuilder
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="uiApp"></param>
        public HWLegacyRibbonBuilder(UIControlledApplication uiApp) : base(uiApp)
        {
            // This is set before TabContainers is read, because the tab name is taken from it.
            HWTabName = "HangerWorks_Legacy";

            // This replaces the shared static default, so every button that uses
            // VisibilityDefault, in any command, shows only when the user is authenticated and is
            // a HangerWorks user.
            RibbonBuilder.VisibilityDefault = () =>
                RevitRunTime.IsAuthenticated &&
                BradeLiaFabRestClient.Instance.IsHangerWorksUser;

            // This must be created in the constructor, because SetButtonVisibility dereferences it
            // with no null check.
            ModifyPanel = new ModifyFlyoutPanel();
        }

        /// <summary>
        /// HangerWorks Ribbon Tab name, set during contructor
        /// </summary>
        string HWTabName { get; set; }

        /// <summary>
        /// Flyout button for Modify command available on the Legacy ribbon
        /// </summary>
        ModifyFlyoutPanel ModifyPanel { get; set; }

        /// <summary>
        /// Method to controlling Ribbon Button visibility
        /// </summary>
        /// <param name="doc"></param>
        public override void SetButtonVisibility(Document doc = null)
        {
            // The Modify flyout buttons are updated first, then the base class sets the visibility
            // of the other buttons.
            ModifyPanel.SetModifyFlyOutButtonVisibilities(doc);

            base.SetButtonVisibility(doc);
        }

        /// <summary>
        /// Ribbon Tab List for HangerWorksLegacy Tab
        /// </summary>
        public override List<TabInfo> TabContainers
        {
            // Every command that derives from IHangerWorksCommand goes on this one tab. A button's
            // GroupName has to match one of these panel names; the Create commands use "Create".
            get =>
                new List<TabInfo>
                {
                    new TabInfo(
                        HWTabName,
                        typeof(IHangerWorksCommand),
                        new List<string>{
                            "Setup",
                            "Create",
                            "Seismic Braces",
                            "Modify",
                            "Export",
                            "BIMPro Points",
                            "Reference"})
                };
        }
    }
}
