using BradeLia.ViewModels;
using BradeLia.XMLSettings;

namespace EvteRex.DataModels.DrawingAndProductivity
{
    /// <summary>
    /// How spools are exported as MAJ (fabrication job) files: whether the export is noted in the
    /// parts' fabrication notes, whether dynamic holes are included and whether insulation is
    /// turned off first.
    /// </summary>
    public class ExportMAJSettings : ISettingsXML
    {
        public bool WriteToFabricationNotes { get; set; }
        public bool IncludeDynamicHoles { get; set; }
        public bool TurnOffInsulation { get; set; }
        public BRADELIA_Version SettingsVersion { get; set; }
    }

    /// <summary> The MAJ export options being edited; edits write through to the settings. </summary>
    public class ExportMAJDataModel : IViewModel
    {
        public ExportMAJDataModel(ExportMAJSettings settings)
        {
            Settings = settings ?? new ExportMAJSettings();
        }

        public ExportMAJSettings Settings { get; }

        public bool WriteToFabricationNotes { get => Settings.WriteToFabricationNotes; set => NotifyPropertyChanged(() => Settings.WriteToFabricationNotes = value); }
        public bool IncludeDynamicHoles { get => Settings.IncludeDynamicHoles; set => NotifyPropertyChanged(() => Settings.IncludeDynamicHoles = value); }
        public bool TurnOffInsulation { get => Settings.TurnOffInsulation; set => NotifyPropertyChanged(() => Settings.TurnOffInsulation = value); }
    }
}
