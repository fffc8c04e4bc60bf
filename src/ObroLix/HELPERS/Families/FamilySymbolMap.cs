using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace ObroLix.HELPERS.Families
{
    /// <summary> A family type by its family and type names (e.g. the custom title block of spool sheets), and the parameters a family type offers for mapping values onto. </summary>
    internal class FamilySymbolMap
    {
        public string FamilyName { get; set; }
        public string SymbolName { get; set; }

        /// <summary> The names of the type's parameters and of the category's instance parameters, each once, sorted. </summary>
        internal static List<string> GetParameterNames(FamilySymbol symbol, IEnumerable<string> categoryParameters)
        {
            return symbol.Parameters.OfType<Parameter>().Select(x => x.Definition.Name)
                .Concat(categoryParameters ?? Enumerable.Empty<string>())
                .Where(x => !string.IsNullOrWhiteSpace(x))
                .Distinct()
                .OrderBy(x => x)
                .ToList();
        }
    }
}
