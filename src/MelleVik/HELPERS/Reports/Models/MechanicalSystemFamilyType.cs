/*
 * System family kinds: duct, electrical, piping or fabrication; Duct is the zero default.
 */
namespace MelleVik.HELPERS.Reports.Models
{
    public enum MechanicalSystemFamilyType
    {
        Duct,
        Electrical,
        Piping,
        Fabrication
    }
}
