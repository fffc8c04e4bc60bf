using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using BradeLia.XMLSettings;
using Hangers_Revit;

namespace ObroLix.Hangers.DataModel
{
    /// <summary>
    /// The clash review of the hangers in the active 3D view: finds the model elements each hanger
    /// runs into, and shows the chosen clashes in the view (selection, colours, section box,
    /// dimmed other elements). The view's section box is put back on reset.
    /// </summary>
    public class HangerClashes_DataModel : IClash_DataModel
    {
        private static readonly Color _hangerColor = new Color(0, 128, 0);
        private static readonly Color _clashColor = new Color(255, 0, 0);
        private readonly UIDocument _uiDoc;
        private readonly View3D _view;
        private readonly BoundingBoxXYZ _originalSectionBox;
        private readonly bool _originalSectionBoxActive;
        private bool _dimNonClashes;

        public SettingsXML<HangerClashesSettings> Settings { get; }

        public List<HangerClash> HangerClashes { get; set; }

        public bool ShowReviewed { get; set; }

        /// <summary> Halftones every element of the view that is in none of the clashes; off puts them back. </summary>
        public bool DimNonClashes
        {
            get => _dimNonClashes;
            set
            {
                _dimNonClashes = value;
                var clashIds = new HashSet<int>(HangerClashes.SelectMany(x => x.ClashingElementIds.Concat(new[] { x.HangerId })));
                inTransaction("Dim Non-Clashing Elements", () =>
                {
                    foreach (Element element in new FilteredElementCollector(_uiDoc.Document, _view.Id).WhereElementIsNotElementType())
                    {
                        if (!clashIds.Contains(element.Id.IntegerValue))
                            _view.SetElementOverrides(element.Id, new OverrideGraphicSettings().SetHalftone(value));
                    }
                });
            }
        }

        public HangerClashes_DataModel(UIDocument uiDoc, SettingsXML<HangerClashesSettings> settings)
        {
            _uiDoc = uiDoc;
            _view = uiDoc.ActiveView as View3D;
            _originalSectionBoxActive = _view?.IsSectionBoxActive ?? false;
            _originalSectionBox = _view?.GetSectionBox();
            Settings = settings;
            HangerClashes = settings.XMLSettings.HangerClashes ?? new List<HangerClash>();
        }

        /// <summary>
        /// The hangers of the view (fabrication hangers and hanger families) with the model
        /// elements whose bounds meet theirs, leaving out what the hanger carries (the parts
        /// connected to it, and the runs on its tiers as its attachment takes them), its own
        /// nested parts and other hangers' attachments to it.
        /// </summary>
        public List<HangerClash> GetHangerClashes()
        {
            Document doc = _uiDoc.Document;
            List<Element> hangers = new FilteredElementCollector(doc, _view.Id)
                .WhereElementIsNotElementType()
                .Where(x => x.Category?.Id.IntegerValue == (int)BuiltInCategory.OST_FabricationHangers || MelleVik.MepSystems.HangerAttachment.IsAHanger(x))
                .ToList();
            double verticalProximity = MelleVik.HELPERS.Reports.Models.ProjectSettings.Instance(doc).HangerVerticalProximity;
            var clashes = new List<HangerClash>();
            foreach (Element hanger in hangers)
            {
                BoundingBoxXYZ box = hanger.get_BoundingBox(null);
                if (box == null)
                    continue;
                var excluded = new HashSet<ElementId>(carriedAndNested(hanger)) { hanger.Id };
                List<Element> clashing = new FilteredElementCollector(doc, _view.Id)
                    .WhereElementIsNotElementType()
                    .WherePasses(new BoundingBoxIntersectsFilter(new Outline(box.Min, box.Max)))
                    .Where(x => !excluded.Contains(x.Id) && x.Category?.CategoryType == CategoryType.Model && !(x is View))
                    .Where(x => !(x is FamilyInstance fi && fi.SuperComponent?.Id == hanger.Id))
                    .ToList();
                clashing = clashing.Except(MelleVik.MepSystems.HangerAttachment.GetSupportedElements(hanger as FamilyInstance, clashing, verticalProximity)).ToList();
                if (clashing.Count > 0)
                    clashes.Add(HangerClashFactory.Create(hanger, clashing));
            }
            return clashes;
        }

        /// <summary> Puts back the previous ids' look, then colours the hangers green and what they clash with red. </summary>
        public void Color(List<int> _previousSelectedIds, List<int> _selectedHangerIds, List<int> _selectedClashingIds)
        {
            inTransaction("Color Clashes", () =>
            {
                foreach (int id in _previousSelectedIds ?? new List<int>())
                    _view.SetElementOverrides(new ElementId(id), new OverrideGraphicSettings().SetHalftone(_dimNonClashes && !isInClash(id)));
                foreach (int id in _selectedClashingIds ?? new List<int>())
                    _view.SetElementOverrides(new ElementId(id), colored(_clashColor));
                foreach (int id in _selectedHangerIds ?? new List<int>())
                    _view.SetElementOverrides(new ElementId(id), colored(_hangerColor));
            });
        }

        public void SetSelection(List<int> _selectedHangerIds)
        {
            _uiDoc.Selection.SetElementIds(_selectedHangerIds.Select(x => new ElementId(x)).ToList());
        }

        /// <summary>
        /// Boxes the view around the elements, a foot beyond them on every side, and shows them;
        /// returns when the user ends looking (Esc).
        /// </summary>
        public void SetSectionBox(List<int> _selectedHangerIds)
        {
            List<BoundingBoxXYZ> boxes = _selectedHangerIds.Select(x => _uiDoc.Document.GetElement(new ElementId(x))?.get_BoundingBox(null)).Where(x => x != null).ToList();
            if (boxes.Count == 0)
                return;
            var margin = new XYZ(1, 1, 1);
            var box = new BoundingBoxXYZ
            {
                Min = new XYZ(boxes.Min(x => x.Min.X), boxes.Min(x => x.Min.Y), boxes.Min(x => x.Min.Z)) - margin,
                Max = new XYZ(boxes.Max(x => x.Max.X), boxes.Max(x => x.Max.Y), boxes.Max(x => x.Max.Z)) + margin,
            };
            inTransaction("Clash Section Box", () => _view.SetSectionBox(box));
            _uiDoc.RefreshActiveView();
            _uiDoc.ShowElements(_selectedHangerIds.Select(x => new ElementId(x)).ToList());
            try
            {
                _uiDoc.Selection.PickPoint("Press Esc to return to the clash list.");
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
            }
        }

        public void ResetSectionBox()
        {
            inTransaction("Reset Section Box", () =>
            {
                if (_originalSectionBoxActive)
                    _view.SetSectionBox(_originalSectionBox);
                else
                    _view.IsSectionBoxActive = false;
            });
        }

        /// <summary> Puts the view's section box back and shows every hanger of the clashes. </summary>
        public void ResetCameraView()
        {
            ResetSectionBox();
            _uiDoc.ShowElements(HangerClashes.Select(x => new ElementId(x.HangerId)).ToList());
        }

        private bool isInClash(int id) => HangerClashes.Any(x => x.HangerId == id || x.ClashingElementIds.Contains(id));

        private static OverrideGraphicSettings colored(Color color)
            => new OverrideGraphicSettings().SetProjectionLineColor(color).SetSurfaceForegroundPatternColor(color);

        private static IEnumerable<ElementId> carriedAndNested(Element hanger)
        {
            ConnectorManager connectors = (hanger as FabricationPart)?.ConnectorManager ?? (hanger as FamilyInstance)?.MEPModel?.ConnectorManager;
            IEnumerable<ElementId> connected = connectors == null ? Enumerable.Empty<ElementId>()
                : connectors.Connectors.OfType<Connector>().SelectMany(c => c.AllRefs.OfType<Connector>()).Select(c => c.Owner.Id);
            IEnumerable<ElementId> nested = (hanger as FamilyInstance)?.GetSubComponentIds() ?? Enumerable.Empty<ElementId>();
            return connected.Concat(nested);
        }

        private void inTransaction(string name, System.Action action)
        {
            if (_view == null)
                return;
            using (Transaction transaction = new Transaction(_uiDoc.Document, name))
            {
                transaction.Start();
                action();
                transaction.Commit();
            }
        }
    }
}
