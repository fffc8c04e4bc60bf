/*
 * Supplies the Revit category lists used as filters: a concrete list, a structural steel list, and
 * their union for elements above.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Hangers_Revit.LegacyCode
{
    internal static class BuiltInCategoryGroupings
    {
        /// <summary>
        /// Concrete entries come first, then steel entries; each call builds fresh lists, so
        /// callers may change the result.
        /// </summary>
        internal static List<BuiltInCategory> GetFilterCategoriesForElementAbove()
        {
            return GetFilterCategoriesForConcrete().Concat(GetFilterCategoriesForStructuralSteel()).ToList();
        }

        internal static List<BuiltInCategory> GetFilterCategoriesForStructuralSteel()
        {
            return new List<BuiltInCategory>() { BuiltInCategory.OST_StructuralFraming, BuiltInCategory.OST_StructuralTruss };
        }

        internal static List<BuiltInCategory> GetFilterCategoriesForConcrete()
        {
            // Two entries are raw numeric category values cast to BuiltInCategory and are kept as
            // given.
            return new List<BuiltInCategory>() { BuiltInCategory.OST_Floors, BuiltInCategory.OST_Roofs, (BuiltInCategory)(-2000601), (BuiltInCategory)(-2000591), BuiltInCategory.OST_StructuralFoundation };
        }
    }
}
