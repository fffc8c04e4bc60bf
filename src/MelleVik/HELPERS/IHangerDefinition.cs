/*
 * Read-only view of a hanger on Revit geometry: id, width, location, direction, bounds line and
 * connectables grouped by integer tier, plus a writable placement flag.
 */
using Autodesk.Revit.DB;
using SydeNor.MepSystems.Model;
using System.Collections.Generic;

namespace MelleVik.HELPERS
{
    internal interface IHangerDefinition
    {
        int ID { get; }
        double Width { get; }
        Dictionary<int, List<IConnectable>> ConnectablesByTierDict { get; }
        Autodesk.Revit.DB.Line LocationBounds { get; }
        Autodesk.Revit.DB.XYZ Location { get; }
        XYZ Direction { get; }
        bool IsPlaceHanger { get; set; }

        string DebugOutputString();
    }
}
