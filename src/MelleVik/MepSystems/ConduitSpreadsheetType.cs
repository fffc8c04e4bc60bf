/*
 * Conduit types; Unknown comes last, so the zero default is ALRMC, not Unknown.
 */
namespace MelleVik.MepSystems
{
    public enum ConduitSpreadsheetType
    {
        ALRMC,
        SSRMC,
        PVCR40,
        PVCR80,
        EMT,
        IMC,
        RMC,
        Unknown
    }
}
