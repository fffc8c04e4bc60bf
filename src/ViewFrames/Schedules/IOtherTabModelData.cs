/*
 * Supplies view template names and int-keyed schedule type names.
 */
using System.Collections.Generic;

namespace ViewFrames.Schedules
{
    public interface IOtherTabModelData
    {
        List<string> ViewTemplates { get; }
        Dictionary<int, string> ScheduleTypes { get; }
    }
}
