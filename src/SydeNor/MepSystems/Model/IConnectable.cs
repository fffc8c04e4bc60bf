/*
 * A connectable MEP object with description, id, extents, size and wrap thickness, attachments and
 * connections; IComparable lets lists of connectables be sorted.
 */
using System;
using System.Collections.Generic;
using SydeNor.MepSystems.Geometry;

namespace SydeNor.MepSystems.Model
{
    public interface IConnectable : IComparable<IConnectable>
    {
        string Description { get; }
        string UniqueId { get; }

        Extents GetExtents();
        List<IAttachment> Attachments { get; }

        void AddAttachment(IAttachment attachment);

        bool IsTap { get; }
        bool IsHanger { get; }

        List<Connection> Connections { get; }
        List<Point> GetConnectionPoints();
        bool IsConnected(IConnectable value);
        double Width { get; }
        double Height { get; }
        double Length { get; }
        double WrapThickness { get; }
    }
}
