using Autodesk.Revit.DB;
using ViewFrames_Revit.Sheets;

namespace ViewFrames_Revit.Schedules
{
    /// <summary>
    /// A schedule of a spool sheet: the schedule view, its instance on the sheet and where that is placed.
    /// </summary>
    public class BIMProSchedule
    {
        public BIMProSchedule(ViewSchedule schedule, ScheduleSheetInstance scheduleInstance, SheetElementDefinition scheduleDefinition = null)
        {
            Schedule = schedule;
            ScheduleInstance = scheduleInstance;
            ScheduleDefinition = scheduleDefinition;
        }

        public ViewSchedule Schedule { get; }
        public ScheduleSheetInstance ScheduleInstance { get; set; }
        public SheetElementDefinition ScheduleDefinition { get; set; }
    }
}
