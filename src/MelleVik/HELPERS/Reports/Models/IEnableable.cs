/*
 * Exposes one read-write Enabled flag for anything that can be switched on or off.
 */
namespace MelleVik.HELPERS.Reports.Models
{
    internal interface IEnableable
    {
        bool Enabled { get; set; }
    }
}
