/*
 * Adds a Setup-group command, usable without a login, that shows a modal about dialog built from
 * the model year. About is static and needs only the year string, so it can run without a command
 * instance. It reports success once the dialog closes.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using ObroLix.HELPERS;
using BradeLia.Revit.Ribbon;
using BradeLia.UI.Extensions;

namespace HW.Commands.Setup
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    // ReSharper disable once UnusedMember.Global
    public class RunAbout : IHangerWorksCommand
    {
        internal override bool RequireLogin => false;

        #region Overrides of IHangerWorksCommand
        /// <summary>
        /// The stacked button takes its small icon from the _16 logo resource and its large icon
        /// from the _32 one. The dark-theme slots reuse the same two resources as the light ones.
        /// </summary>
        internal override BradeLiaButton Button => new BradeLiaStackedButton()
        {
            ButtonName = "About",
            ButtonID = Name,
            Order = 0,
            GroupName = "Setup",
            SmallIcon = EmbeddedResource.BIMPRO_Logo_16.IntPtr,
            LargeIcon = EmbeddedResource.BIMPRO_Logo_32.IntPtr,
            LargeDarkIcon = EmbeddedResource.BIMPRO_Logo_32.IntPtr,
            SmallDarkIcon = EmbeddedResource.BIMPRO_Logo_16.IntPtr,
            ToolTip = ToolTipDes,
            VisibilityPredicate = () => RibbonBuilder.AlwaysVisible(),
        };

        internal static string ToolTipDes =
            "Learn more about BRADELIA BIM, including system information and related resources.";


        private protected override Result RunMethod()
        {
            // ModelYear, inherited from the base command, is the only context handed to About.
            return About(ModelYear);
        }

        internal static Result About(string modelYear)
        {
            var dlg = new ObroLix.Help.UI.RunAboutDlg(modelYear);
            // ShowDialog blocks until the dialog is closed, and its return value is ignored.
            dlg.ShowDialog();

            // Succeeded is returned however the dialog was closed.
            return Result.Succeeded;
        }

        #endregion Overrides of IHangerWorksCommand
    }
}
