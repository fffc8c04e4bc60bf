/*
 * A set of straight Revit elements with id, direction, placement line and O-let coordinates;
 * GetStraightsAtCoordinate returns the straights at a given point.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;

namespace ObroLix.Hangers
{
    public interface IStraightSet
    {
        Guid Id { get; }
        XYZ Direction { get; }
        Line PlacementLine { get; }
        List<Element> Straights { get; set; }
        List<XYZ> OLetCoords { get; set; }

        List<Element> GetStraightsAtCoordinate(XYZ coord);
    }
}
