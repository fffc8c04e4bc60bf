/*
 * Duct shapes, with Unspecified as the zero default ahead of rectangular, round and oval.
 */
namespace MelleVik.MepSystems
{
    public enum DuctShape
    {
        Unspecified,
        Rectangular,
        Round,
        Oval
    }
}
