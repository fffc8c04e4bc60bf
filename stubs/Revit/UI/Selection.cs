// Stand-in for the host's API (Revit): selection and picking, answered from the document's current selection and picks.
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;

namespace Autodesk.Revit.UI.Selection
{
    public enum ObjectType { Nothing, Element, PointOnElement, Edge, Face, LinkedElement, Subelement }

    public enum PickBoxStyle { Crossing, Enclosing, Directional }

    public interface ISelectionFilter
    {
        bool AllowElement(Element elem);
        bool AllowReference(Reference reference, XYZ position);
    }

    public class PickedBox
    {
        internal PickedBox(XYZ min, XYZ max) { Min = min; Max = max; }
        public XYZ Min { get; }
        public XYZ Max { get; }
    }

    /// <summary>
    /// The selection is the document's (the model file gives it). There is no user to pick here: a pick takes the selected
    /// elements that pass the filter, a point pick takes the document's next pick, and where a pick needs one and none is there, the user has cancelled.
    /// </summary>
    public class Selection
    {
        private readonly Document document;

        internal Selection(Document document) { this.document = document; }

        private List<ElementId> Ids => document.Selection;

        public ICollection<ElementId> GetElementIds() => Ids.ToList();

        public void SetElementIds(ICollection<ElementId> elementIds)
        {
            Ids.Clear();
            Ids.AddRange(elementIds.Distinct());
        }

        private List<Reference> Picked(ISelectionFilter filter) =>
            Ids.Select(id => document.GetElement(id)).Where(e => e != null && (filter == null || filter.AllowElement(e)))
               .Select(e => new Reference(e)).ToList();

        public Reference PickObject(ObjectType objectType) => PickObject(objectType, null, null);

        public Reference PickObject(ObjectType objectType, string statusPrompt) => PickObject(objectType, null, statusPrompt);

        public Reference PickObject(ObjectType objectType, ISelectionFilter selectionFilter) => PickObject(objectType, selectionFilter, null);

        public Reference PickObject(ObjectType objectType, ISelectionFilter selectionFilter, string statusPrompt) =>
            Picked(selectionFilter).FirstOrDefault() ?? throw new OperationCanceledException("The user aborted the pick operation.");

        public IList<Reference> PickObjects(ObjectType objectType) => PickObjects(objectType, null, null);

        public IList<Reference> PickObjects(ObjectType objectType, string statusPrompt) => PickObjects(objectType, null, statusPrompt);

        public IList<Reference> PickObjects(ObjectType objectType, ISelectionFilter selectionFilter) => PickObjects(objectType, selectionFilter, null);

        public IList<Reference> PickObjects(ObjectType objectType, ISelectionFilter selectionFilter, string statusPrompt) => Picked(selectionFilter);

        /// <summary>The next of the document's picks (the model file gives them); after the last, the user cancels.</summary>
        public XYZ PickPoint(string statusPrompt) => document.Picks.Count > 0 ? document.Picks.Dequeue() : throw new OperationCanceledException("The user aborted the pick operation.");

        /// <summary>The box around the selected elements; with none selected, the user cancels.</summary>
        public PickedBox PickBox(PickBoxStyle style, string statusPrompt)
        {
            var boxes = Ids.Select(id => document.GetElement(id)?.get_BoundingBox(null)).Where(b => b != null).ToList();
            if (boxes.Count == 0) throw new OperationCanceledException("The user aborted the pick operation.");
            return new PickedBox(new XYZ(boxes.Min(b => b.Min.X), boxes.Min(b => b.Min.Y), boxes.Min(b => b.Min.Z)),
                new XYZ(boxes.Max(b => b.Max.X), boxes.Max(b => b.Max.Y), boxes.Max(b => b.Max.Z)));
        }
    }
}
