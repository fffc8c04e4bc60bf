using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using BradeLia.ViewModels;
using BradeLia.XMLSettings;

namespace EvteRex.DataModels.Colors
{
    /// <summary>
    /// A colour to give to what Identifier names (a service or a spool), with a transparency in
    /// percent; IsSelected marks it to be applied.
    /// </summary>
    public class ColorSelection : IViewModel
    {
        public string Identifier { get => Get<string>(); set => SetNotify(value); }
        public Color ColorValue { get => Get<Color>(); set => SetNotify(value); }
        public int Transparency { get => Get<int>(); set => SetNotify(value); }
        public bool IsSelected { get => Get<bool>(); set => SetNotify(value); }
    }

    /// <summary>
    /// A colour as saved in the settings file: its name, red, green and blue, and transparency.
    /// </summary>
    public class ColorSetting
    {
        public string Identifier { get; set; }
        public int Red { get; set; }
        public int Green { get; set; }
        public int Blue { get; set; }
        public int Transparency { get; set; }
    }

    /// <summary>
    /// The colours that spools are given (SettingsXML file).
    /// </summary>
    public class ColorSpoolsSettings : ISettingsXML
    {
        public List<ColorSetting> Settings { get; set; } = new List<ColorSetting>();

        public BRADELIA_Version SettingsVersion { get; set; }

        /// <summary> Fills Settings with the default colours: eight plain, distinct, opaque colours. </summary>
        public void GetDefaultSettings()
        {
            Settings = new[] { Color.Red, Color.Orange, Color.Gold, Color.Green, Color.DeepSkyBlue, Color.Blue, Color.Purple, Color.Magenta }
                .Select(c => new ColorSetting { Identifier = c.Name, Red = c.R, Green = c.G, Blue = c.B }).ToList();
        }
    }

    public static class ColorSelectionExtensions
    {
        /// <summary> Adds a selection, marked to be applied, for each saved colour. </summary>
        public static void convertSettingToSelection(this List<ColorSelection> selections, IEnumerable<ColorSetting> settings)
        {
            selections.AddRange(settings.Select(s => new ColorSelection
            {
                Identifier = s.Identifier,
                ColorValue = Color.FromArgb(s.Red, s.Green, s.Blue),
                Transparency = s.Transparency,
                IsSelected = true,
            }));
        }
    }

    /// <summary>
    /// A colour selection's row in the colour dialogs; edits write through to the selection.
    /// </summary>
    public class ColorSelection_ViewModel : ViewModel<ColorSelection>
    {
        public ColorSelection_ViewModel(ColorSelection colorSelection)
        {
            ColorSelection = colorSelection;
        }

        public ColorSelection ColorSelection { get; }

        public override ColorSelection Model => ColorSelection;

        public string Identifier => ColorSelection.Identifier;

        public Color ColorValue { get => ColorSelection.ColorValue; set => NotifyPropertyChanged(() => ColorSelection.ColorValue = value); }

        public int Transparency { get => ColorSelection.Transparency; set => NotifyPropertyChanged(() => ColorSelection.Transparency = value); }
    }

    /// <summary>
    /// The colour dialogs' rows, one per colour selection; ColorSelectionsFromSettings holds the
    /// selections they stand for.
    /// </summary>
    public abstract class ColorSelections_ViewModel : IViewModel, IColorViewModel
    {
        protected ColorSelections_ViewModel(List<ColorSelection> colorSelections)
        {
            ColorSelectionsFromSettings = colorSelections;
            ColorSelections = new ObservableCollection<ColorSelection_ViewModel>(colorSelections.Select(s => new ColorSelection_ViewModel(s)));
        }

        public ObservableCollection<ColorSelection_ViewModel> ColorSelections { get; set; }

        public List<ColorSelection> ColorSelectionsFromSettings { get; set; }
    }

    /// <summary> The rows of the service colour dialog. </summary>
    public class ColorServices_ViewModel : ColorSelections_ViewModel
    {
        public ColorServices_ViewModel(List<ColorSelection> colorSelections) : base(colorSelections) { }
    }

    /// <summary> The rows of the spool colour dialog. </summary>
    public class ColorSpools_ViewModel : ColorSelections_ViewModel
    {
        public ColorSpools_ViewModel(List<ColorSelection> colorSelections) : base(colorSelections) { }
    }
}
