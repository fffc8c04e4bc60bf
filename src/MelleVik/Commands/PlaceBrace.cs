/*
 * Declares an empty class marked for manual transactions and regeneration; it has no members, so
 * it runs nothing itself.
 */
using Autodesk.Revit;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using BradeLia.Revit;
using BradeLia.Revit.Ribbon;
using BradeLia.Revit.VectorMath;
using MelleVik.Common;
using ObroLix.HELPERS;

namespace MelleVik.Commands
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class PlaceBrace
    {
    }
}
