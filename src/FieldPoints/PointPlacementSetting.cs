/*
 * Holds the settings for placing a field point: its type, its name prefix and suffix, a
 * description with a flag for adding to it, and a status.
 */
using System;

namespace FieldPoints
{
    public class PointPlacementSetting : IPointPlacementSetting
    {
        public FieldPointType Type { get; set; }
        public string Prefix { get; set; }
        public string Suffix { get; set; }

        public bool SupplementPointDescription { get; set; }
        public string Description { get; set; }
        public string Status { get; set; }

        /// <summary>
        /// Leaves every property at its default: null strings, a false flag and the enum's zero
        /// value.
        /// </summary>
        public PointPlacementSetting()
        {
        }

        public PointPlacementSetting(FieldPointType pointType, string prefix, string suffix, string description,string status)
        {
            Type = pointType;
            Prefix = prefix;
            Suffix = suffix;
            Description = description;
            // Always true through this constructor, whereas the parameterless one leaves it false.
            SupplementPointDescription = true;
            Status = status;
        }
    }
}
