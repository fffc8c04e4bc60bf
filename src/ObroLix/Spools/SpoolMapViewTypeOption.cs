/*
 * View types for a spool map: Plan or one of eight isometric directions, each with Description
 * text; None is zero.
 */
using System.ComponentModel;

namespace ObroLix.Spools
{
    public enum SpoolMapViewTypeOption
    {
        [Description("None")]
        None,
        [Description("Plan")]
        Plan,
        /// <summary>
        /// Isometric members use compass abbreviations, so SEIsometric shows as South East Iso.
        /// </summary>
        [Description("South East Iso")]
        SEIsometric,
        [Description("South West Iso")]
        SWIsometric,
        [Description("North East Iso")]
        NEIsometric,
        [Description("North West Iso")]
        NWIsometric,
        [Description("North Iso")]
        NIsometric,
        [Description("East Iso")]
        EIsometric,
        [Description("West Iso")]
        WIsometric,
        [Description("South Iso")]
        SIsometric,
    }
}
