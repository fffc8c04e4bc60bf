/*
 * Internal schedule column identifiers; None (0) comes first, so an unset field names no column.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;

namespace ViewFrames.Schedules
{
    internal enum ScheduleColumns
    {
        None,
        Description,
        /// <summary>
        /// EndPrep1 to EndPrep4 take the values 2 to 5.
        /// </summary>
        EndPrep1,
        EndPrep2,
        EndPrep3,
        EndPrep4,
        HangerRodSize,
        HangerRodLength1,
        HangerRodLength2,
        Insulation,
        Length,
        Material,
        Quantity,
        Service,
        Size,
        Tag,
        Weight,
    }
}
