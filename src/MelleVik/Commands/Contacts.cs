/*
 * Opens the PEContacts window modally and returns Succeeded once it closes, whatever happened
 * inside it.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using SydeNor.Data.UI;

namespace MelleVik.Commands
{
    public class Contacts
    {
        internal Result Run()
        {
            PEContacts peContacts = new PEContacts();
            peContacts.ShowDialog();
            return Result.Succeeded;
        }
    }
}
