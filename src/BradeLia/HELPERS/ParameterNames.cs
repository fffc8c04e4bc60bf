using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace BradeLia.HELPERS
{
    public static class ParameterNames
    {
        /// <summary> A log line naming the element ids a command works on, e.g. "Element Ids: 12, 15". </summary>
        public static string GetLogElementIds(IEnumerable<ElementId> elementIds)
            => "Element Ids: " + string.Join(", ", (elementIds ?? Enumerable.Empty<ElementId>()).Select(x => x?.IntegerValue.ToString() ?? "null"));
    }
}
