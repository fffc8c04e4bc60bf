/*
 * Opens a fixed web address through the shell and always reports success to Revit.
 */
using System.Diagnostics;

namespace MelleVik.Commands
{
    public class BRATERIO
    {
        internal Autodesk.Revit.UI.Result Run()
        {
            Process.Start("http://anchors.vendor.example/");

            return Autodesk.Revit.UI.Result.Succeeded;
        }
    }
}
