/*
 * Hanger component kinds with Unknown as zero; values follow declaration order, so inserting a
 * member mid-list renumbers every later member.
 */
namespace MelleVik.HELPERS.Reports.Models
{
    public enum HangerComponentType
    {
        Unknown,
        Anchor,
        Rod,
        Wire,
        Strap,
        Strut,
        Clamp,
        Clevis,
        RollerClevis,
        Ancillary,
        Cable,
        RodStiffened,
        Teardrop,
        TwoPieceClamp,
        SteelAnchor,
        SeismicSupport,
        Bracket,
        RodStiffener,
        RoundHangerStrap
    }
}
