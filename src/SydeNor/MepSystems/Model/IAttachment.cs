/*
 * An attachment exposes a point, a unique id and a hanger flag, and accepts connectables per tier
 * id.
 */
using SydeNor.MepSystems.Geometry;

namespace SydeNor.MepSystems.Model
{
    public interface IAttachment
    {
        void AddConnectable( IConnectable connectable, int tierId);
        Point AttachmentPoint { get; }
        bool IsHanger { get; }
        string UniqueId { get; }
    }
}
