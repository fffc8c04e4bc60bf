using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace BradeLia.Revit.Utilities
{
    public static class LevelUtils
    {
        /// <summary> The levels of doc, lowest first. </summary>
        public static List<Level> GetLevels(this Document doc)
            => new FilteredElementCollector(doc).OfClass(typeof(Level)).Cast<Level>().OrderBy(x => x.Elevation).ToList();
    }
}
