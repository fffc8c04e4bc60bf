/*
 * Lists export configuration names with the chosen one, plus circuit and phase counts kept as
 * unparsed strings.
 */
using System.Collections.Generic;

namespace SydeNor.MepSystems.PanelSchedule
{
    public class ScheduleOptions
    {
        public IList<string> ExportConfigurations { get; set; }
        public string NumberOfCircuits { get; set; }
        public string NumberOfPhases { get; set; }
        public string SelectedExportConfiguration { get; set; }
    }
}
