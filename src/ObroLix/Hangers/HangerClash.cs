using System.Collections.Generic;

namespace ObroLix.Hangers
{
    /// <summary>
    /// One hanger and the model elements its body runs into, as the clash review lists it; the
    /// reviewer marks it Reviewed. Ids are integer element ids.
    /// </summary>
    public class HangerClash
    {
        public int HangerId { get; set; }
        public string HangerName { get; set; }
        public string Mark { get; set; }
        public List<int> ClashingElementIds { get; set; } = new List<int>();
        /// <summary> The clashing elements counted per family and type, one line each. </summary>
        public string ClashingElementDetails { get; set; }
        public bool Reviewed { get; set; }
    }

    /// <summary> The clashes found in one 3D view, kept between runs of the review. </summary>
    public class HangerClashesSettings : BradeLia.XMLSettings.ISettingsXML
    {
        public BradeLia.XMLSettings.BRADELIA_Version SettingsVersion { get; set; }
        public List<HangerClash> HangerClashes { get; set; } = new List<HangerClash>();
    }
}
