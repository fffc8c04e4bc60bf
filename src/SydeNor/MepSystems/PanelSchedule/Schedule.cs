/*
 * Holds an export configuration name plus circuit and phase counts, all stored as strings.
 */
namespace SydeNor.MepSystems.PanelSchedule
{
    public class Schedule
    {
        public string ExportConfiguration { get; set; }

        public string NumberOfCircuits { get; set; }
        
        public string NumberOfPhases { get; set; }
    }
}
