using System.Collections.Generic;
using BradeLia.Fab.Authentication;
using BradeLia.Revit.Application;
using BradeLia.Revit.Ribbon;

namespace BradeLia.Revit.Utilities
{
    /// <summary>
    /// The caption and tooltip of the Login button, which signs in or, when signed in, out.
    /// </summary>
    public static class LoginUtils
    {
        public static string ButtonName => RevitRunTime.IsAuthenticated ? "Logout" : "Login";

        public static string ToolTip => RevitRunTime.IsAuthenticated
            ? $"Signed in as {BradeLiaFabRestClient.Instance.UserName}. Sign out of BRADELIA."
            : "Sign in to BRADELIA to use the HangerWorks commands.";

        /// <summary>
        /// Gives the button with this id in each of the panels its current caption and tooltip.
        /// </summary>
        public static void UpdateButtonInfo(List<string> groupNames, string buttonId)
        {
            foreach (string groupName in groupNames)
            {
                Autodesk.Windows.RibbonItem button = RibbonUtils.GetButton(groupName, buttonId);
                if (button == null)
                    continue;
                button.Text = ButtonName;
                button.ToolTip = ToolTip;
            }
        }
    }
}
