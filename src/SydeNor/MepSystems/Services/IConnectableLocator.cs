/*
 * Spatial queries returning connectables near a point or extents or crossing a line segment;
 * GetEntitiesIntersectingLine is a separate line query with the same result type.
 */
using SydeNor.MepSystems.Geometry;
using System.Collections.Generic;
using SydeNor.MepSystems.Model;

namespace SydeNor.MepSystems.Services
{
    public interface IConnectableLocator 
    {
        List<IConnectable> GetConnectablesNearPoint(Point point);

        List<IConnectable> GetConnectablesIntersectingLine(LineSegment lineSegment);
       
        List<IConnectable> GetConnectablesNearExtents(Extents extents);

        List<IConnectable> GetEntitiesIntersectingLine(LineSegment lineSegment);
    }
}
