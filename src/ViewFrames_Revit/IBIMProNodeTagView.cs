using System.Collections.Generic;
using Autodesk.Revit.DB;
using Dimensions_Revit;

namespace ViewFrames_Revit
{
    /// <summary>
    /// A segregated contract for BIMPro node tag view.
    /// </summary>
    internal interface IBIMProNodeTagView
    {
        /// <summary>
        /// Get the Revit View object.
        /// </summary>
        View View { get; }

        /// <summary>
        /// Gets whether the view contains node tags.
        /// </summary>
        bool HasNodeTags { get; }

        /// <summary>
        /// These three lists are get-only, while NodeTags below is set-only. Node tags are
        /// therefore given to the view but cannot be read back through this contract.
        /// </summary>
        List<IndependentTag> SizeTags { get; }
        List<DimensionDefinition_4_4_2_2> DimensionDefinitions { get; }
        List<TextNote> ContinuationTextNotes { get; }

        /// <summary>
        /// Sets a list of node tags.
        /// </summary>
        List<IndependentTag> NodeTags { set; }
    }
}
