/*
 * Supplies view template items and a string for each SheetPositionType, used to define schedules.
 */
using System.Collections.Generic;
using ViewFrames.Schedules;
using ViewFrames.Sheets;

namespace ViewFrames_UI.ViewModels
{
    public interface IOtherScheduleDefinitionData
    {
        List<ViewTemplateItem_VM> ViewTemplateItems { get; }
        Dictionary<SheetPositionType, string> SheetPositions { get; }
    }
}
