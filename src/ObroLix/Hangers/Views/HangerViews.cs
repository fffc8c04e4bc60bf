/*
 * Presents report rows and cuts to tables and holds the reporting dialog's column and totals
 * settings. HangerView and HangerCutView read through to a shared HangerReportItem instead of
 * keeping copies of its values. Because of that, a hanger name edited in a HangerView also shows
 * on every cut of that hanger. The column settings give each header a display order, and
 * HangerReportFormSettings gathers them with the totals options into the object kept between runs.
 */
using System.Collections.Generic;
using BradeLia.Maths.Units;
using BradeLia.XMLSettings;

namespace ObroLix.Hangers.Views
{
    /// <summary> A row of the hangers table; the hanger name is edited here. </summary>
    public class HangerView
    {
        public HangerView(HangerReportItem hanger)
        {
            Hanger = hanger;
        }

        public HangerReportItem Hanger { get; }
        /// <summary>
        /// The setter writes to the shared item, so the rods and bearers table shows the new name
        /// too.
        /// </summary>
        public string HangerName { get => Hanger.HangerName; set => Hanger.HangerName = value; }
        public string Mark => Hanger.Mark;
        public string SpoolName => Hanger.SpoolName;
        public string Description => Hanger.Description;
        public string Size => Hanger.Size;
        public string MaterialName => Hanger.MaterialName;
        public string ServiceName => Hanger.ServiceName;
        public string GroupName => Hanger.GroupName;
        public string FPServiceColor => Hanger.FPServiceColor;
        public string RodDiameter => Hanger.RodDiameter;
        public int RodCount => Hanger.RodCount;
        public string PipeElevation => Hanger.PipeElevation;
        public string AncillaryList => Hanger.AncillaryList;
        public string FabricationDimensionData => Hanger.FabricationDimensionData;
        public string AttachmentsData => Hanger.AttachmentsData;
        public string Notes => Hanger.Notes;
        public string Comments => Hanger.Comments;
    }

    /// <summary> A rod or bearer to cut for a hanger. </summary>
    public class HangerCutView
    {
        /// <summary>
        /// Keeps the item itself, not its values, so later changes to its name appear in this cut.
        /// </summary>
        public HangerCutView(HangerReportItem hanger, string type, string size, Length length)
        {
            Hanger = hanger;
            Type = type;
            Size = size;
            Length = length;
        }

        internal HangerReportItem Hanger { get; }
        public string Type { get; }
        public string Size { get; }
        public Length Length { get; }
        public string HangerName => Hanger.HangerName;
        public string Mark => Hanger.Mark;
        public string Description => Hanger.Description;
        public string MaterialName => Hanger.MaterialName;
        public string PipeElevation => Hanger.PipeElevation;
        public string ServiceName => Hanger.ServiceName;
        public string GroupName => Hanger.GroupName;
        public string FPServiceColor => Hanger.FPServiceColor;
        public string Notes => Hanger.Notes;
        public string Comments => Hanger.Comments;
    }

    /// <summary> The total length of one kind of cut (its "Type | Material | Size | Description"). </summary>
    public class HangerCutsTotalLengthsView
    {
        /// <summary>
        /// Takes one entry of a specification-to-total map: the key becomes the specification and
        /// the value the total length.
        /// </summary>
        public HangerCutsTotalLengthsView(KeyValuePair<string, double> total)
        {
            HangerSpecification = total.Key;
            TotalLength = total.Value;
        }

        public string HangerSpecification { get; }
        /// <summary> In decimal feet. </summary>
        public double TotalLength { get; }
    }

    /// <summary> How a report column is shown: its header, place and whether it is hidden. </summary>
    public class HangerReportsSetting
    {
        public string Header { get; set; }
        /// <summary>
        /// The column's position among the table's columns; in the default lists it starts at 0.
        /// </summary>
        public int DisplayIndex { get; set; }
        public bool IsHidden { get; set; }
    }

    /// <summary> The columns of the hangers table. </summary>
    public class HangerReportSettings
    {
        /// <summary>
        /// Starts empty rather than with the defaults; GetDefaultSettings supplies those.
        /// </summary>
        public List<HangerReportsSetting> Settings { get; set; } = new List<HangerReportsSetting>();

        public static List<HangerReportsSetting> GetDefaultSettings() => defaults("Spool Name", "Hanger Name", "Mark", "Description", "Size", "Material",
            "Service Name", "Group Name", "Service Color", "Rod Diameter", "Rod Count", "Pipe Elevation", "Ancillaries", "Fabrication Dimensions",
            "Attachments", "Notes", "Comments");

        /// <summary>
        /// Gives each header its position as its display index and leaves it visible. For example,
        /// the 17 hanger headers run from 0 for "Spool Name" to 16 for "Comments". Each call builds
        /// new objects, so changing one returned list leaves other callers' defaults as they were.
        /// </summary>
        internal static List<HangerReportsSetting> defaults(params string[] headers)
        {
            var settings = new List<HangerReportsSetting>();
            for (int i = 0; i < headers.Length; i++)
                settings.Add(new HangerReportsSetting { Header = headers[i], DisplayIndex = i });
            return settings;
        }
    }

    /// <summary> The columns of the rods and bearers table. </summary>
    public class HangerRodAndBearerReportSettings
    {
        public List<HangerReportsSetting> Settings { get; set; } = new List<HangerReportsSetting>();

        /// <summary>
        /// Thirteen columns, from "Hanger Name" at 0 to "Comments" at 12.
        /// </summary>
        public static List<HangerReportsSetting> GetDefaultSettings() => HangerReportSettings.defaults("Hanger Name", "Mark", "Description", "Type",
            "Material", "Length", "Size", "Pipe Elevation", "Service Name", "Group Name", "Service Color", "Notes", "Comments");
    }

    /// <summary> What the total cut lengths are told apart by, besides the kind of cut. </summary>
    public class HangerGrandTotalLengthsReportSettings
    {
        /// <summary>
        /// By default, cuts of a different material or size are totalled apart, while cuts that
        /// differ only in description are totalled together.
        /// </summary>
        public bool TotalByMaterial { get; set; } = true;
        public bool TotalBySize { get; set; } = true;
        public bool TotalByDescription { get; set; }
    }

    /// <summary>
    /// Exposes the totals options for binding while keeping their values in the settings object it
    /// was given.
    /// </summary>
    public class HangerCutsTotalLengthsReportSettingsView
    {
        private readonly HangerGrandTotalLengthsReportSettings _settings;

        public HangerCutsTotalLengthsReportSettingsView(HangerGrandTotalLengthsReportSettings settings)
        {
            // With no settings a fresh default object is used, so changes made through this view
            // reach no other holder.
            _settings = settings ?? new HangerGrandTotalLengthsReportSettings();
        }

        public bool TotalByMaterial { get => _settings.TotalByMaterial; set => _settings.TotalByMaterial = value; }
        public bool TotalBySize { get => _settings.TotalBySize; set => _settings.TotalBySize = value; }
        public bool TotalByDescription { get => _settings.TotalByDescription; set => _settings.TotalByDescription = value; }
    }

    /// <summary> The hanger reporting dialog's settings, kept between runs. </summary>
    public class HangerReportFormSettings : ISettingsXML
    {
        public BRADELIA_Version SettingsVersion { get; set; }
        /// <summary>
        /// Each section starts non-null, so a new settings object can be read without null checks,
        /// though its column lists stay empty until filled.
        /// </summary>
        public HangerReportSettings HangerReportSettings { get; set; } = new HangerReportSettings();
        public HangerRodAndBearerReportSettings HangerRodAndBearerReportSettings { get; set; } = new HangerRodAndBearerReportSettings();
        public HangerGrandTotalLengthsReportSettings HangerGrandTotalLengthsReportSettings { get; set; } = new HangerGrandTotalLengthsReportSettings();
    }
}
