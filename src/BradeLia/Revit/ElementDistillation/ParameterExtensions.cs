using Autodesk.Revit.DB;
using BradeLia.Data;

namespace BradeLia.Revit.ElementDistillation
{
    public static class ParameterExtensions
    {
        /// <summary>
        /// The parameter key stands for on element: the shared parameter (by GUID), or, on
        /// elements of families made before it was shared, the family parameter of its name.
        /// </summary>
        public static Parameter GetPotentiallyDepricatedFamilyParameter(this KeyDefinition key, Element element)
        {
            if (key == null || element == null)
                return null;
            return (key.GUID != System.Guid.Empty ? element.get_Parameter(key.GUID) : null) ?? element.LookupParameter(key.ParameterName);
        }
    }
}
