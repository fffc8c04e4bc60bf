using BradeLia.XMLSettings;

namespace ObroLix.Spools.Views
{
    /// <summary> The spool manager's view choices kept between its openings: the settings mapping column and grouping. </summary>
    public class SpoolManagerSettings : ISettingsXML
    {
        public bool ShowSettingsMapping { get; set; }
        public bool IsGroupingToggled { get; set; }
        public BRADELIA_Version SettingsVersion { get; set; }
    }
}
