/*
 * Lists parameter groups, each paired with readable text in a Description attribute.
 */
using System.ComponentModel;

namespace BradeLia.Common.Enumerations
{
    public enum BradeLiaSharedParamGroup
    {
        [Description("Assembly")]
        Assembly = 0,
        [Description("Electrical")]
        Electrical = 1,
        /// <summary>
        /// From here values are implicit, so FamilyOnly is 2, General 3 and so on up to ITMData at
        /// 8; inserting a member renumbers every later one.
        /// </summary>
        [Description("Family Only")]
        FamilyOnly,
        [Description("General")]
        General,
        [Description("Hangers")]
        Hangers,
        [Description("Scheduling")]
        Scheduling,
        [Description("Settings")]
        Settings,
        [Description("Project")]
        Project,
        [Description("ITMData")]
        ITMData,
    }
}
