using Autodesk.Revit.DB;

namespace BradeLia.Revit.ElementDistillation
{
    public static class ElementIdExtensions
    {
        /// <summary> True when id names an element (neither null nor InvalidElementId). </summary>
        public static bool IsValid(this ElementId id) => id != null && id != ElementId.InvalidElementId;
    }
}
