using BradeLia.Revit.Ribbon;
using BradeLia.UI.Extensions;

namespace MelleVik.Commands.Resources.Ribbon
{
    /// <summary>
    /// Ribbon buttons of the commands that live outside HW.Commands.
    /// </summary>
    internal static class Buttons
    {
        /// <summary>
        /// Applies the edits made in the Properties pane, like the pane's own Apply buttons.
        /// </summary>
        internal static BradeLiaButton ModifyProperty => new BradeLiaButton
        {
            ButtonName = "Apply\nProperties",
            Order = 16.5,
            GroupName = "Modify",
            SmallIcon = EmbeddedResource.Modify_32.IntPtr,
            LargeIcon = EmbeddedResource.Modify_32.IntPtr,
            ToolTip = "Applies the changes made in the BRATERIO HangerWorks - Properties pane",
            VisibilityPredicate = () => RibbonBuilder.VisibilityDefault(),
        };
    }
}
