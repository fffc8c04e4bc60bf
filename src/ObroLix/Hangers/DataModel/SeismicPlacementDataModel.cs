using BradeLia.XMLSettings;

namespace ObroLix.Hangers.DataModel
{
    /// <summary> The seismic bracing placement dialog's settings and the file they are saved to. </summary>
    public class SeismicPlacementDataModel
    {
        public SeismicPlacementDataModel(SettingsXML<SeismicBracingPlacementSettings> settings)
        {
            Settings = settings;
        }

        public SettingsXML<SeismicBracingPlacementSettings> Settings { get; }

        public SeismicBracingPlacementSettings XMLSettings => Settings.XMLSettings;
    }
}
