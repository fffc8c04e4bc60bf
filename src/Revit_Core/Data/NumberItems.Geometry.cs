using System.Linq;
using Autodesk.Revit.DB;

namespace Revit_Core.Data
{
    internal partial class NumberItems
    {
        /// <summary> The first object of type T in geometryElement (not looking into instances); null when there is none. </summary>
        private static T extractFirst<T>(GeometryElement geometryElement) where T : GeometryObject
            => geometryElement?.OfType<T>().FirstOrDefault();
    }
}
