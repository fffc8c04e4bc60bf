using System;
using System.Collections.Generic;
using System.Linq;
using BradeLia.Net.Extensions.Primitives;
using FieldPoints;

namespace ObroLix.FieldPoints.Views
{
    /// <summary>
    /// The placement settings as RunPointPlacementDlg shows them: one per type that can be
    /// placed. A type the settings lack gets a default setting, added to the settings so it is
    /// saved with them.
    /// </summary>
    public class PointPlacementSettingsView
    {
        /// <summary> The types a point can be placed as, with the name prefix each starts with. </summary>
        internal static readonly IReadOnlyList<(FieldPointType Type, string Prefix)> PlaceableTypes = new List<(FieldPointType, string)>
        {
            (FieldPointType.Control, "C"),
            (FieldPointType.Layout, "L"),
            (FieldPointType.Hanger, "H"),
            (FieldPointType.Slab, "S"),
            (FieldPointType.Sleeve, "SV"),
            (FieldPointType.Penetration, "P"),
        };

        public PointPlacementSettingsView(PointPlacementSettings settings)
        {
            if (settings == null)
                throw new ArgumentNullException(nameof(settings));
            if (settings.Settings == null)
                settings.Settings = new List<PointPlacementSetting>();
            foreach (var (type, prefix) in PlaceableTypes)
            {
                if (!settings.Settings.Any(x => x?.Type == type))
                    settings.Settings.Add(new PointPlacementSetting(type, prefix, string.Empty, string.Empty, FieldPointStatus.StakeOut.GetDescription()));
            }
            Settings = settings.Settings.Where(x => x != null).Select(x => new PointPlacementSettingView(x)).ToList();
        }

        public List<PointPlacementSettingView> Settings { get; }
    }

    /// <summary>
    /// One placement setting as the dialog edits it; edits go to the setting itself.
    /// </summary>
    public class PointPlacementSettingView : IPointPlacementSetting
    {
        private readonly PointPlacementSetting _setting;

        public PointPlacementSettingView(PointPlacementSetting setting)
        {
            _setting = setting ?? throw new ArgumentNullException(nameof(setting));
        }

        public FieldPointType Type => _setting.Type;

        /// <summary> The type as the dialog names it (its description). </summary>
        public string PointTypeDisplay => _setting.Type.GetDescription();

        public string Prefix
        {
            get { return _setting.Prefix; }
            set { _setting.Prefix = value; }
        }

        public string Suffix
        {
            get { return _setting.Suffix; }
            set { _setting.Suffix = value; }
        }

        public bool SupplementPointDescription
        {
            get { return _setting.SupplementPointDescription; }
            set { _setting.SupplementPointDescription = value; }
        }

        public string Description
        {
            get { return _setting.Description; }
            set { _setting.Description = value; }
        }

        public string Status
        {
            get { return _setting.Status; }
            set { _setting.Status = value; }
        }
    }
}
