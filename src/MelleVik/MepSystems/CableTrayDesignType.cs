/*
 * Cable tray design kinds, channel or ladder; Channel is the zero default.
 */
namespace MelleVik.MepSystems
{
    public enum CableTrayDesignType
    {
        Channel,
        Ladder
    }
}
