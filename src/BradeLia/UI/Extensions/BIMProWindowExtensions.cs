/*
 * Hides a BIMPro window while the user picks elements in the active Revit document, then reopens
 * it modally; the picked elements are not returned.
 */
using ObroLix.BRADELIA.WPF.Controls;
using BradeLia.Revit.Application;
using BradeLia.Revit.Utilities;
using Autodesk.Revit.UI.Selection;

namespace BradeLia.UI.Extensions
{
    public static class BIMProWindowExtensions
    {
        public static void Minimize(this BIMProWindow window)
        {
            window.Hide();

            ElementSelections.PickObjects_Safe(RevitRunTime.UiApp.ActiveUIDocument.Selection, ObjectType.Element);

            window.ShowDialog();
        }
    }
}
