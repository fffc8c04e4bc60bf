/*
 * Spool break rule settings: a maximum count, two keep flags and an IsRuleFollowed check.
 */
using Autodesk.Revit.DB;

namespace ObroLix.Spools
{
    public interface ISpoolAssemblyBreakSetting
    {
        int MaxCount { get; set; }
        bool KeepLastElement { get; set; }
        bool KeepRemainingStraight { get; set; }
        bool IsRuleFollowed(object obj);
    }
}
