/*
 * Opens the extracted local help page through HelpBrowser and always reports success.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;

namespace MelleVik.Commands
{
    public class Help
    {
        internal Result Run()
        {
            HelpBrowser.OpenHelpInBrowser();
            return Result.Succeeded;
        }
    }
}
