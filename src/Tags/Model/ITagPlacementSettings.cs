using ObroLix.HELPERS.Annotations;
using ViewFrames;

namespace Tags.Model
{
    /// <summary>
    /// A contract for placement model data in Quick Tag.
    /// </summary>
    public interface ITagPlacementSettings
    {
        /// <summary>
        /// Gets or sets the name of the tag.
        /// </summary>
        string TagName { get; set; }
        /// <summary>
        /// Gets or sets whether to add tag leaders.
        /// </summary>
        bool AddLeader { get; set; }
        /// <summary>
        /// Gets or sets whether to add elbows to tag leaders.
        /// </summary>
        bool AddLeaderElbow { get; set; }
        /// <summary>
        /// Gets or sets whether to add a gap to the tag leaders.
        /// </summary>
        bool AddLeaderGap { get; set; }

        /// <summary>
        /// Gets the annotation placement type option.
        /// </summary>
        AnnotationPlacementType AnnotationPlacementType { get; }

        /// <summary>
        /// Gets the annotation position option.
        /// </summary>
        AnnotationPositionType AnnotationPositionType { get; }
    }
}
