/*
 * Wraps a spool sheet tag rule for editing. Each property reads a field of the rule, and its
 * setter writes into that same rule through the base class's NotifyPropertyChanged. The rule
 * object itself therefore holds every edit, and nothing has to be copied back. The two name lists
 * are fixed at construction and are only offered as choices.
 */
using System.Collections.Generic;
using BradeLia.ViewModels;
using ObroLix.HELPERS.Annotations;
using Tags.Model;
using ViewFrames;

namespace Tags.UI.ViewModel
{
    /// <summary>
    /// A spool sheet tag rule being edited, with the tag types in the model (ModelTags) and, for the
    /// continuation rule, the text note types (NoteTags) to choose from; edits write through.
    /// </summary>
    public class SpoolSheetTagRule_ViewModel : ViewModel<SpoolSheetTagRule>
    {
        private readonly SpoolSheetTagRule _rule;

        public SpoolSheetTagRule_ViewModel(SpoolSheetTagRule rule, List<string> modelTags, List<string> noteTags = null)
        {
            // A null rule is replaced by a fresh default rule, so the getters never dereference
            // null. Edits then land in that new rule, which callers can reach only through Model.
            _rule = rule ?? new SpoolSheetTagRule();
            ModelTags = modelTags ?? new List<string>();
            // Null lists become empty lists, so a binding always gets a list. The note list can be
            // left out entirely, and it is then empty.
            NoteTags = noteTags ?? new List<string>();
        }

        public override SpoolSheetTagRule Model => _rule;

        public List<string> ModelTags { get; }
        public List<string> NoteTags { get; }

        /// <summary>
        /// Each setter hands the assignment to NotifyPropertyChanged as an action instead of
        /// writing the field first, so the write happens inside that call.
        /// </summary>
        public string TagName { get => _rule.TagName; set => NotifyPropertyChanged(() => _rule.TagName = value); }
        public bool AddLeader { get => _rule.AddLeader; set => NotifyPropertyChanged(() => _rule.AddLeader = value); }
        public bool AddLeaderElbow { get => _rule.AddLeaderElbow; set => NotifyPropertyChanged(() => _rule.AddLeaderElbow = value); }
        public bool AddLeaderGap { get => _rule.AddLeaderGap; set => NotifyPropertyChanged(() => _rule.AddLeaderGap = value); }
        public AnnotationPlacementType AnnotationPlacementType { get => _rule.AnnotationPlacementType; set => NotifyPropertyChanged(() => _rule.AnnotationPlacementType = value); }
        public AnnotationPositionType AnnotationPositionType { get => _rule.AnnotationPositionType; set => NotifyPropertyChanged(() => _rule.AnnotationPositionType = value); }
        public bool AlphabeticalJointTags { get => _rule.AlphabeticalJointTags; set => NotifyPropertyChanged(() => _rule.AlphabeticalJointTags = value); }
        public bool UniqueJointTags { get => _rule.UniqueJointTags; set => NotifyPropertyChanged(() => _rule.UniqueJointTags = value); }
        public string TextNoteTypeName { get => _rule.TextNoteTypeName; set => NotifyPropertyChanged(() => _rule.TextNoteTypeName = value); }
    }
}
