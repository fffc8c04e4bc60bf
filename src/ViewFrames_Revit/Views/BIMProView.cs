/*
 * Pairs a Revit view, wrapped in a SketchableView, with the view setting it was made by, and
 * collects the annotations placed in it. The isometric, plan and elevation subclasses add nothing
 * beyond their type.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Dimensions_Revit;

namespace ViewFrames_Revit.Views
{
    /// <summary>
    /// A view of a spool sheet, made by a view setting (Definition), with the annotations placed in
    /// it: node tags, size tags, dimensions and continuation notes.
    /// </summary>
    public abstract class BIMProView : IBIMProNodeTagView
    {
        protected BIMProView(View view, ViewCreationSettings definition)
        {
            SketchableView = new SketchableView(view);
            Definition = definition;
        }

        public SketchableView SketchableView { get; }
        public ViewCreationSettings Definition { get; }
        /// <summary>
        /// Read through SketchableView, so this and SketchableView.View are always the same view.
        /// </summary>
        public View View => SketchableView.View;
        /// <summary>
        /// A view with no setting counts as having node tags, so a null Definition does not turn
        /// them off.
        /// </summary>
        public bool HasNodeTags => Definition?.HasNodeTags ?? true;
        /// <summary>
        /// Unlike the other annotation lists, this one can be replaced whole as well as filled.
        /// </summary>
        public List<IndependentTag> NodeTags { get; set; } = new List<IndependentTag>();
        public List<IndependentTag> SizeTags { get; } = new List<IndependentTag>();
        public List<DimensionDefinition_4_4_2_2> DimensionDefinitions { get; } = new List<DimensionDefinition_4_4_2_2>();
        public List<TextNote> ContinuationTextNotes { get; } = new List<TextNote>();
    }

    public class BIMProViewIsometric : BIMProView
    {
        public BIMProViewIsometric(View view, ViewCreationSettings definition) : base(view, definition) { }
    }

    public class BIMProViewPlan : BIMProView
    {
        public BIMProViewPlan(View view, ViewCreationSettings definition) : base(view, definition) { }
    }

    public class BIMProViewElevation : BIMProView
    {
        public BIMProViewElevation(View view, ViewCreationSettings definition) : base(view, definition) { }
    }
}
