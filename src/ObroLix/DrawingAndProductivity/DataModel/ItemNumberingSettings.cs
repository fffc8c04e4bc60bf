using System.Collections.Generic;
using BradeLia.XMLSettings;

namespace ObroLix.DrawingAndProductivity.DataModel
{
    /// <summary>
    /// The item numbering dialog's choices, kept per model: the number's prefix and first value
    /// (its digits set the padding: "007" numbers 007, 008, ...), the parameter written, whether
    /// items are numbered in the order they are picked, and whether items alike in the grouping
    /// fields share a number.
    /// </summary>
    public class ItemNumberingSettings : ISettingsXML
    {
        public string Prefix { get; set; } = string.Empty;
        public string StartingNumber { get; set; } = "1";
        public string TargetParameterName { get; set; }
        public bool SelectionOrder { get; set; }
        public bool GroupSimilar { get; set; }
        public List<FilterFieldWithSource> Fields { get; set; } = new List<FilterFieldWithSource>();
        public BRADELIA_Version SettingsVersion { get; set; }
    }
}
