/*
 * Declares the load categories, gravity and two seismic directions, nested in Standards.
 */
namespace MelleVik.HELPERS.Reports.Models
{
    internal partial class Standards
    {
        public enum LoadType
        {
            Gravity,
            LongitudinalSeismic,
            TransverseSeismic
        }
    }
}
