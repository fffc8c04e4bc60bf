/*
 * Lists where spool sheets are stored: on assemblies or as project sheets.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using ViewFrames.Schedules;

namespace ViewFrames.Sheets
{
    public enum SpoolSheetStorageOption
    {
        /// <summary>
        /// None (0) has no Description, unlike the other members.
        /// </summary>
        None = 0,
        [Description("Assemblies")]
        AssemblySheet,
        [Description("Project Sheets")]
        ProjectSheet
    }
}
