/*
 * Carries an export configuration name and a circuit count, both as strings.
 */
namespace SydeNor.MepSystems.PanelSchedule
{
    public class Insert
    {
        public string ExportConfiguration { get; set; }
        public string NumberOfCircuits { get; set; }
    }
}
