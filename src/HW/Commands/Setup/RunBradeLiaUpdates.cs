/*
 * Adds a Setup-group command that needs neither a login nor product access. It runs an update
 * check against the settings folder and reports success. Its icons are not fixed resources:
 * BradeLiaUpdateUtils picks them from ProductVersions each time the button is built.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using ObroLix.HELPERS;
using BradeLia.Revit.Ribbon;
using BradeLia.Revit.Utilities;

namespace HW.Commands.Setup
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class RunBradeLiaUpdates : IHangerWorksCommand
    {
  
        internal override bool RequireLogin => false;
        /// <summary>
        /// Both access requirements are switched off, as in RunLogin.
        /// </summary>
        internal override bool RequireProductAccess => false;

        #region Overrides of IHangerWorksCommand
        /// <summary>
        /// Because the property is expression-bodied, each read calls all four icon methods again.
        /// The boolean is true for the large slots and false for the small ones, and the light and
        /// dark slots use separate methods.
        /// </summary>
        internal override BradeLiaButton Button => new BradeLiaButton
        {
            ButtonName = "BRADELIA\nUpdates",
            ButtonID = Name,
            Order = 7,
            GroupName = "Setup",
            SmallIcon = BradeLiaUpdateUtils.GetIconLight(false, ProductVersions),
            LargeIcon = BradeLiaUpdateUtils.GetIconLight(true, ProductVersions),
            LargeDarkIcon = BradeLiaUpdateUtils.GetIconDark(true, ProductVersions),
            SmallDarkIcon = BradeLiaUpdateUtils.GetIconDark(false, ProductVersions),
            ToolTip = ToolTipDes,
            VisibilityPredicate = () => RibbonBuilder.AlwaysVisible(),
        };

        internal static string ToolTipDes =
            "Stay informed with the latest BRADELIA BIM product updates, upcoming events, and news.";
        
        private protected override Result RunMethod()
        {
            // Nothing returned by CheckUpdates is examined, so this command reports Succeeded
            // unless CheckUpdates throws. Any exception it throws is not caught here.
            BradeLiaUpdateUtils.CheckUpdates(SettingsFolderPath);
            return Result.Succeeded;
        }
        #endregion Overrides of IHangerWorksCommand
    }
}
