using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using BradeLia.Common.Enumerations;
using ObjectType = Autodesk.Revit.UI.Selection.ObjectType;
using BradeLia.Logging;

namespace BradeLia.Revit.Utilities
{
    /// <summary> Getting the model elements a command works on: by id, by box, by class or category, from the selection. </summary>
    public static class ElementSelections
    {
        /// <summary> The elements of ids that exist; with expandAssemblies an assembly stands for its members. </summary>
        public static List<Element> GetElements(Document doc, IEnumerable<ElementId> ids, bool expandAssemblies = false)
        {
            var elements = (ids ?? Enumerable.Empty<ElementId>()).Select(doc.GetElement).Where(x => x != null);
            if (expandAssemblies)
                elements = elements.SelectMany(x => x is AssemblyInstance assembly ? GetMembers(assembly, doc) : new List<Element> { x });
            return elements.Distinct().ToList();
        }

        /// <summary> The model elements (not types) whose boxes meet box, less those of excludedIds. </summary>
        public static List<Element> GetElements(Document doc, BoundingBoxXYZ box, ICollection<ElementId> excludedIds = null)
        {
            if (box == null)
                return new List<Element>();
            var collector = new FilteredElementCollector(doc).WhereElementIsNotElementType()
                .WherePasses(new BoundingBoxIntersectsFilter(new Outline(box.Min, box.Max)));
            return collector.Where(x => excludedIds == null || !excludedIds.Contains(x.Id)).ToList();
        }

        /// <summary> The elements of lookup whose ids are among ids and whose boxes meet box. </summary>
        public static List<Element> GetElements(Dictionary<FormType, List<Element>> lookup, BoundingBoxXYZ box, ICollection<ElementId> ids)
        {
            if (box == null || lookup == null)
                return new List<Element>();
            var outline = new Outline(box.Min, box.Max);
            return lookup.Values.SelectMany(x => x)
                .Where(x => ids == null || ids.Contains(x.Id))
                .Where(x => x.get_BoundingBox(null) is BoundingBoxXYZ own && outline.Intersects(new Outline(own.Min, own.Max), 0))
                .Distinct().ToList();
        }

        public static List<Element> GetElements(Document doc, Type elementClass)
            => new FilteredElementCollector(doc).OfClass(elementClass).ToList();

        /// <summary> The elements of category, its types among them, for callers that filter them. </summary>
        public static List<Element> GetElements(Document doc, BuiltInCategory category)
            => new FilteredElementCollector(doc).OfCategory(category).ToList();

        /// <summary> The selected elements; with expandAssemblies a selected assembly stands for its members. </summary>
        public static List<Element> GetSelectedElements(this UIDocument uiDoc, bool expandAssemblies)
            => GetElements(uiDoc.Document, uiDoc.Selection.GetElementIds(), expandAssemblies);

        /// <summary>
        /// The selected elements, or, when nothing is selected, the model elements of the active
        /// view (none when selectionOnly).
        /// </summary>
        public static List<Element> GetSelectedOrActiveViewElements(this UIDocument uiDoc, bool expandAssemblies = false, bool selectionOnly = false)
        {
            List<Element> selected = uiDoc.GetSelectedElements(expandAssemblies);
            if (selected.Count > 0 || selectionOnly)
                return selected;
            var inView = new FilteredElementCollector(uiDoc.Document, uiDoc.ActiveView.Id).WhereElementIsNotElementType().ToList();
            return GetElements(uiDoc.Document, inView.Select(x => x.Id), expandAssemblies);
        }

        /// <summary> The members of assembly; with includeSubComponents the nested family instances too. </summary>
        public static List<Element> GetMembers(this AssemblyInstance assembly, Document doc, bool includeSubComponents = false)
        {
            var members = GetElements(doc, assembly.GetMemberIds());
            if (includeSubComponents)
                members.AddRange(members.OfType<FamilyInstance>().SelectMany(x => GetElements(doc, x.GetSubComponentIds())).ToList());
            return members.Distinct().ToList();
        }

        public static IList<Reference> PickObjects_Safe(this Selection selection, ObjectType objectType, string prompt)
            => selection.PickObjects_Safe(objectType, null, prompt);

        /// <summary> The user's picks; none when the user cancels. </summary>
        public static IList<Reference> PickObjects_Safe(this Selection selection, ObjectType objectType, ISelectionFilter filter = null, string prompt = null)
        {
            try
            {
                return selection.PickObjects(objectType, filter, prompt) ?? new List<Reference>();
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
                return new List<Reference>();
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
                return new List<Reference>();
            }
        }
    }
}
