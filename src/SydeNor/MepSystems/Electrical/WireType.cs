/*
 * Classifies a wire as Wire, Ground, Neutral or Phase; IWire exposes one of these.
 */
namespace SydeNor.MepSystems.Electrical
{
    public enum WireType
    {
        Wire,
        Ground,
        Neutral,
        Phase
    }
}
