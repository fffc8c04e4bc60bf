/*
 * Classifies hanger families as single, single with double support, or trapeze; None is the zero
 * default.
 */
namespace MelleVik.HELPERS.Models
{
    internal enum HangerFamilyDetailsType
    {
        None,
        SingleHanger,
        SingleHangerDoubleSupport,
        TrapezeHanger
    }
}
