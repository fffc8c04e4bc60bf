/*
 * Ways to generate spool names, with Description text noting relative speed from fastest to fast;
 * None shows in angle brackets.
 */
using System.ComponentModel;

namespace ObroLix.Spools
{
    public enum SpoolNameGenerationOption
    {
        [Description("<None>")]
        None,
        [Description("Revit Default (fastest)")]
        RevitDefault,
        [Description("Prefix (faster)")]
        ByPrefix,
        [Description("Service Abbreviation (fast)")]
        ByServiceAbbreviation,
        [Description("Calculate From Existing Spools")]
        ByExistingSpools
    }
}
