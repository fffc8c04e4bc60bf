using System.Collections.Generic;
using BradeLia.XMLSettings;
using ObroLix.HELPERS.Annotations;
using SelectAllLike.Model;
using ViewFrames;

namespace Tags.Model
{
    /// <summary>
    /// A quick tag rule: the tag family type (TagName, "Family: Type") placed on the elements its
    /// Select All Like search finds (IsBySearch), with the leader and placement options.
    /// </summary>
    public class QuickTagRule : ITagPlacementSettings
    {
        public string RuleName { get; set; }
        public string TagName { get; set; }
        public bool IsBySearch { get; set; }
        public Search SALRule { get; set; } = new Search();
        public bool AddLeader { get; set; }
        public bool AddLeaderElbow { get; set; }
        public bool AddLeaderGap { get; set; }
        public AnnotationPlacementType AnnotationPlacementType { get; set; } = AnnotationPlacementType.AvoidOverlaps;
        public AnnotationPositionType AnnotationPositionType { get; set; } = AnnotationPositionType.Top;
    }

    /// <summary>
    /// The saved quick tag rules (SettingsXML file).
    /// </summary>
    public class QuickTagSettings : ISettingsXML
    {
        public List<QuickTagRule> QuickTagRules { get; set; } = new List<QuickTagRule>();
        public BRADELIA_Version SettingsVersion { get; set; }
    }

    /// <summary>
    /// How a spool sheet places one kind of tag (cut, material, joint, size) or continuation note:
    /// the tag type, leader and placement options, the joint tag numbering, and for continuations
    /// the text note type.
    /// </summary>
    public class SpoolSheetTagRule : ITagPlacementSettings, ITagValueSettings
    {
        public string TagName { get; set; }
        public bool AddLeader { get; set; }
        public bool AddLeaderElbow { get; set; }
        public bool AddLeaderGap { get; set; }
        public AnnotationPlacementType AnnotationPlacementType { get; set; } = AnnotationPlacementType.AvoidOverlaps;
        public AnnotationPositionType AnnotationPositionType { get; set; } = AnnotationPositionType.Top;
        public bool AlphabeticalJointTags { get; set; }
        public bool UniqueJointTags { get; set; }
        public string TextNoteTypeName { get; set; }
        /// <summary> The continuation notes' text before and after the name of the spool continued. </summary>
        public string Prefix { get; set; }
        public string Suffix { get; set; }
    }
}
