using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace ObroLix.HELPERS.Families
{
    /// <summary> The types (symbols) of a loaded family. </summary>
    public static class FamilyExtensions
    {
        public static IEnumerable<FamilySymbol> GetFamilySymbols(this Family family)
            => family?.GetFamilySymbolIds().Select(family.Document.GetElement).OfType<FamilySymbol>() ?? Enumerable.Empty<FamilySymbol>();

        public static IEnumerable<string> GetFamilySymbolNames(this Family family) => family.GetFamilySymbols().Select(x => x.Name);
    }
}
