/*
 * Lists a family's types by resolving each of its symbol ids in the family's own document; the
 * names list reads the same sequence.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace ObroLix.HELPERS.Families
{
    /// <summary> The types (symbols) a loaded family holds. </summary>
    internal static class FamilyExtensions
    {
        internal static IEnumerable<FamilySymbol> GetFamilySymbols(this Family family)
        {
            // OfType drops any id that resolves to null or to an element that is not a
            // FamilySymbol.
            return family.GetFamilySymbolIds().Select(id => family.Document.GetElement(id)).OfType<FamilySymbol>();
        }

        internal static List<string> GetFamilySymbolNames(this Family family)
        {
            return family.GetFamilySymbols().Select(x => x.Name).ToList();
        }
    }
}
