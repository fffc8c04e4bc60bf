/*
 * Builds ConnectableBase objects from Revit elements, drawing on a system graph collection, system
 * mapping and project settings passed in by the caller.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace MelleVik.MepSystems
{
    public interface IConnectableFactory
    {
        List<ConnectableBase> CreateConnectables(List<Element> elements, 
            SystemGraphCollection systemGraphCollection,
             ISystemMappingManager systemMappingManager, 
             IProjectSettings projectSettings);
    }
}
