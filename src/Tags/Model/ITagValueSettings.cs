using ObroLix.HELPERS.Annotations;
using ViewFrames;

namespace Tags.Model
{
    /// <summary>
    /// A contract for value settings model data in Quick Tag.
    /// </summary>
    public interface ITagValueSettings
    {
        /// <summary>
        /// Gets or sets whether to sort joint tags alphabetically.
        /// </summary>
        bool AlphabeticalJointTags { get; set; }
        /// <summary>
        /// A separate flag from AlphabeticalJointTags; the interface allows both to be true
        /// together.
        /// </summary>
        bool UniqueJointTags { get; set; }
    }
}
