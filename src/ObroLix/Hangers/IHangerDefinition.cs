/*
 * Describes one hanger to place: coordinate, placement rule, connector and distance from it, host
 * elements, bearer flag and naming abbreviations. Hanger is an untyped object; it and
 * MinimumOffsetForHosts are read-only, and the rest are settable.
 */
using Autodesk.Revit.DB;
using BradeLia.Maths.Units;
using System.Collections.Generic;

namespace ObroLix.Hangers
{
    internal interface IHangerDefinition
    {
        XYZ Coord { get; set; }
        
        HangerPlacementRule HangerPlacementRule { get; set; }
        
        object Hanger { get; }

        Connector Connector { get; set; }

        Length DistanceFromConnector { get; set; }

        Length MinimumOffsetForHosts { get; }

        List<Element> Hosts { get; set; }

        bool IsBearer { get; set; }

        string MaterialAbbreviation { get; set; }

        string ServiceAbbreviation { get; set; }

        string HangerBaseName { get; set; }
    }
}
