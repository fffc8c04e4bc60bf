/*
 * Read-only wire data: quantity, database, id, material, gauge, insulation, reel tension and
 * WireType.
 */
using SydeNor.MepSystems.Electrical;

namespace SydeNor.MepSystems.Model
{
    public interface IWire
    {
        int Quantity { get; }
        string Database { get; }
        string ID { get; }
        string Material { get; }
        string Gauge { get; }
        string Insulation { get; }
        double ReelTension { get; }
        WireType WireType { get; }
    }
}
