using System.Collections.Generic;
using BradeLia.XMLSettings;
using FieldPoints;

namespace ObroLix.FieldPoints.Views
{
    /// <summary>
    /// The point placement settings kept in the command's settings folder: one placement setting
    /// (prefix, suffix, description, status) per point type.
    /// </summary>
    public class PointPlacementSettings : ISettingsXML
    {
        public BRADELIA_Version SettingsVersion { get; set; }

        public List<PointPlacementSetting> Settings { get; set; } = new List<PointPlacementSetting>();
    }
}
