/*
 * Internal column identifiers for a joint schedule, from Tag (0) to Material (4).
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;

namespace ViewFrames.Schedules
{
    internal enum JointColumns
    {
        Tag,
        Quantity,
        Size,
        Description,
        Material
    }
}
