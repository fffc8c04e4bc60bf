using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using BradeLia.Revit.Utilities;

namespace BradeLia.Revit.Controllers
{
    /// <summary>
    /// Changes how a view shows elements while a command works in it (isolating, ghosting, a
    /// section box around them) and undoes each change again. It works in the view given (made
    /// active) or the active one, and remembers the selection it started with.
    /// </summary>
    public class ViewController
    {
        private const int ghostTransparency = 80;
        private readonly UIDocument _uiDoc;
        private readonly Dictionary<ElementId, OverrideGraphicSettings> _originalOverrides = new Dictionary<ElementId, OverrideGraphicSettings>();
        private BoundingBoxXYZ _originalSectionBox;
        private bool _originalSectionBoxActive;
        private bool _sectionBoxSet;

        /// <param name="view">the view to work in (made active); the active view when null</param>
        /// <param name="isolatedIds">elements isolated at once</param>
        /// <param name="ghostedIds">elements ghosted at once</param>
        /// <param name="keepSelection">leave the selection as it is at the start (else it is cleared)</param>
        public ViewController(UIDocument uiDoc, View view = null, ICollection<ElementId> isolatedIds = null, ICollection<ElementId> ghostedIds = null, bool keepSelection = false)
        {
            _uiDoc = uiDoc;
            if (view != null && view.Id != uiDoc.ActiveView?.Id)
                uiDoc.RequestViewChange(view);
            OriginalView = view ?? uiDoc.ActiveView;
            OriginalSelection = uiDoc.Selection.GetElementIds().ToList();
            if (!keepSelection && OriginalSelection.Count > 0)
                uiDoc.Selection.SetElementIds(new List<ElementId>());
            if (isolatedIds != null && isolatedIds.Count > 0)
                OriginalView.IsolateElementsTemporary(isolatedIds);
            if (ghostedIds != null && ghostedIds.Count > 0)
                VisibilityGhostElement(ghostedIds.ToList());
        }

        public View OriginalView { get; }

        public List<ElementId> OriginalSelection { get; }

        private Document doc => _uiDoc.Document;

        /// <summary> Shows only elements (with their members, when includeMembers and they are assemblies). </summary>
        public void VisibilityIsolate(IEnumerable<Element> elements, bool includeMembers)
        {
            var ids = idsOf(elements, includeMembers);
            if (ids.Count > 0)
                OriginalView.IsolateElementsTemporary(ids);
        }

        /// <summary> Ghosts every element of the view but elements (and their members). </summary>
        public void VisibilityGhost(IEnumerable<Element> elements)
        {
            var kept = new HashSet<ElementId>(idsOf(elements, true));
            var others = new FilteredElementCollector(doc, OriginalView.Id).WhereElementIsNotElementType()
                .Select(x => x.Id).Where(x => !kept.Contains(x)).ToList();
            VisibilityGhostElement(others);
        }

        /// <summary> Ghosts the elements of ids (halftone, mostly transparent). </summary>
        public void VisibilityGhostElement(List<ElementId> ids)
        {
            doc.WrapInTransaction(() =>
            {
                foreach (ElementId id in ids)
                {
                    if (!_originalOverrides.ContainsKey(id))
                        _originalOverrides[id] = OriginalView.GetElementOverrides(id);
                    OriginalView.SetElementOverrides(id, new OverrideGraphicSettings().SetHalftone(true).SetSurfaceTransparency(ghostTransparency));
                }
            }, "Ghost Elements");
        }

        /// <summary> Shows one ghosted element as it was. </summary>
        public void ResetVisibilityGhostElement(ElementId id)
        {
            if (!_originalOverrides.TryGetValue(id, out OverrideGraphicSettings original))
                return;
            doc.WrapInTransaction(() => OriginalView.SetElementOverrides(id, original), "Reset Ghost");
            _originalOverrides.Remove(id);
        }

        /// <summary> Crops a 3D view to the box around elements (a foot beyond them). </summary>
        public void SetSectionBox(IEnumerable<Element> elements)
        {
            if (!(OriginalView is View3D view3D))
                return;
            BoundingBoxXYZ box = GeometryUtils.MergeBBoxes(elements.Select(x => x.get_BoundingBox(null)).Where(x => x != null));
            doc.WrapInTransaction(() =>
            {
                if (!_sectionBoxSet)
                {
                    _originalSectionBoxActive = view3D.IsSectionBoxActive;
                    _originalSectionBox = view3D.GetSectionBox();
                    _sectionBoxSet = true;
                }
                view3D.SetSectionBox(box.GetEnlargedBBox(1));
            }, "Section Box");
        }

        public void ResetIsolate()
        {
            if (OriginalView.IsTemporaryHideIsolateActive())
                OriginalView.DisableTemporaryViewMode(TemporaryViewMode.TemporaryHideIsolate);
        }

        public void ResetGhost()
        {
            if (_originalOverrides.Count == 0)
                return;
            doc.WrapInTransaction(() =>
            {
                foreach (var original in _originalOverrides)
                    OriginalView.SetElementOverrides(original.Key, original.Value);
            }, "Reset Ghost");
            _originalOverrides.Clear();
        }

        public void ResetSectionBox()
        {
            if (!_sectionBoxSet || !(OriginalView is View3D view3D))
                return;
            doc.WrapInTransaction(() =>
            {
                if (_originalSectionBox != null)
                    view3D.SetSectionBox(_originalSectionBox);
                view3D.IsSectionBoxActive = _originalSectionBoxActive;
            }, "Reset Section Box");
            _sectionBoxSet = false;
        }

        /// <summary> Undoes every change and selects again what was selected at the start. </summary>
        public void ResetAll()
        {
            ResetIsolate();
            ResetGhost();
            ResetSectionBox();
            _uiDoc.Selection.SetElementIds(OriginalSelection);
        }

        private List<ElementId> idsOf(IEnumerable<Element> elements, bool includeMembers)
            => (elements ?? Enumerable.Empty<Element>()).Where(x => x != null)
               .SelectMany(x => includeMembers && x is AssemblyInstance assembly ? new[] { x.Id }.Concat(assembly.GetMemberIds()) : new[] { x.Id })
               .Distinct().ToList();
    }
}
