/*
 * Finds the system mapping for a Revit element, and the material specification names for a system
 * type, family string and element.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace MelleVik.MepSystems
{
    public interface ISystemMappingManager
    {
        SystemMapping GetSystemMappingForElement(Element element);

        List<string> GetMaterialSpecificationNamesForType(SystemType systemType, string sFamily, Element element);
    }
}
