/*
 * Lists the tracking states an item can be in, and gives each a Description attribute equal to its
 * own name for display.
 */
using System.ComponentModel;

namespace CydeVio.TrackChanges
{
    public enum TrackedStatus
    {
        [Description("None")]
        None,
        [Description("New")]
        New,
        [Description("Modified")]
        Modified,
        [Description("Unmodified")]
        Unmodified,
        [Description("Unsyncable")]
        Unsyncable
    }
}
