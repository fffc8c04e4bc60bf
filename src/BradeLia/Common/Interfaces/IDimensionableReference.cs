/*
 * Reference a dimension can attach to: a read-only Guid Id, a Vector3 coordinate, an untyped
 * owning element, and a connector shape with diameter, width and height as doubles.
 */
using BradeLia.Common.Enumerations;
using System;
using System.Numerics;

namespace BradeLia.Common.Interfaces
{
    public interface IDimensionableReference
    {
        Guid Id { get; }
        string GeometryObjectType { get; set; }
        Vector3 Coord { get; set; }
        object Element { get; set; }
        ConnectorShape Shape { get; set; }
        double Diameter { get; set; }
        double Width { get; set; }
        double Height { get; set; }

        string DimensionableBPE_Builder { get; set; }

        string GetText();

        bool IsEquivalentTo(IDimensionableReference other);
    }
}
