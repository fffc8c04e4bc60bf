/*
 * Duct shapes without Unspecified; Unknown is last, so the zero default is Rectangular.
 */
namespace MelleVik.MepSystems
{
    public enum DuctSpreadsheetType
    {
        Rectangular,
        Round,
        Oval,
        Unknown
    }
}
