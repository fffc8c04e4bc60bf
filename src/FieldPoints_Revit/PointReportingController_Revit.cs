/*
 * State is shared through FieldPoints, a dictionary keyed by integer element id. ReloadFieldPoints
 * and GetInstancePoints replace it, and UpdatePoints, Rename and ZoomExtents look points up in it.
 * Row picks reach Revit as ids from the base's GetSelectedIds, turned into ElementIds or elements
 * per call. The view flags record which ViewController effect is active, and Reset clears them
 * together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Visibility = System.Windows.Visibility;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.PropertyData.PropertyDefinitions;
using BradeLia.Revit.Controllers;
using FieldPoints;

namespace FieldPoints_Revit
{
    /// <summary>
    /// The point report's controller on the model: it reads the field points of the selection,
    /// the active view or the model (Settings.SourceMode), writes edits, imports and renumbering
    /// back to their instances, exports the active view to DXF, DWG or IFC, and isolates, ghosts,
    /// boxes and zooms to the points picked in the grid through a ViewController.
    /// </summary>
    public class PointReportingController_Revit : IPointReportingController
    {
        private readonly UIDocument _uiDoc;
        /// <summary>
        /// Taken once at construction, so the Selection source keeps reading the ids picked before
        /// the report opened, even after SelectInView or ClearSelection change Revit's selection.
        /// </summary>
        private readonly ICollection<ElementId> _originalSelection;
        /// <summary>
        /// Holds the isolate, ghost and section box changes so the matching Reset calls and Reset
        /// can undo them.
        /// </summary>
        private readonly ViewController _viewController;

        public PointReportingController_Revit(UIDocument uiDoc, PointReportingSettings settings) : base(settings)
        {
            _uiDoc = uiDoc;
            _originalSelection = uiDoc.Selection.GetElementIds();
            _viewController = new ViewController(uiDoc);
            // Read by PointReporting when it builds ModelPointsFormData.
            coordinateSystems = RevitCoordinateSystem.GetCoordinateSystems(uiDoc.Document);
            // Starts empty, so UpdatePoints, GetInstancePoints and Rename match no model point
            // until ReloadFieldPoints has filled it.
            FieldPoints = new Dictionary<int, IFieldPoint>();
        }

        /// <summary>
        /// Read through _uiDoc on each use rather than stored.
        /// </summary>
        private Document doc => _uiDoc.Document;

        /// <summary>
        /// Reloads and imports assign a whole new dictionary through SetNotify rather than editing
        /// the old one.
        /// </summary>
        public override Dictionary<int, IFieldPoint> FieldPoints { get => Get<Dictionary<int, IFieldPoint>>(); protected set => SetNotify(value); }

        public override void ReloadFieldPoints()
        {
            switch (Settings.SourceMode)
            {
                case PointReportingSettings.PointSource.Selection:
                    // Ids of deleted elements give null from GetElement, which IsFieldPoint
                    // rejects, so they drop out.
                    FieldPoints = FieldPoint_Revit.Collect(doc, _originalSelection);
                    break;
                case PointReportingSettings.PointSource.ActiveView:
                    // Every element in the active view; Collect keeps only the field points.
                    FieldPoints = FieldPoint_Revit.Collect(doc, new FilteredElementCollector(doc, doc.ActiveView.Id).ToElementIds());
                    break;
                // Any other source mode reads the whole document.
                default:
                    FieldPoints = FieldPoint_Revit.Collect(doc);
                    break;
            }
        }

        public override string GetPropertyValue(PropertyKey key, IFieldPoint fieldPoint)
        {
            var instance = (fieldPoint as FieldPoint_Revit)?.Instance;
            // Looked up by name only, on the instance first and then on its type.
            Parameter parameter = instance?.LookupParameter(key.Name) ?? instance?.Symbol?.LookupParameter(key.Name);
            // A missing parameter gives an empty string; text parameters give the raw string,
            // others the unit-formatted display string.
            return parameter == null ? string.Empty : parameter.StorageType == StorageType.String ? parameter.AsString() : parameter.AsValueString();
        }

        public override void UpdatePoints(List<IFieldPoint> fieldPoints)
        {
            using (var transaction = new Transaction(doc, "Update Points"))
            {
                transaction.Start();
                // Points whose id is not cached, or whose instance was deleted, are skipped
                // without notice.
                foreach (var point in fieldPoints)
                    if (FieldPoints.TryGetValue(point.ID, out var existing) && existing is FieldPoint_Revit modelPoint && modelPoint.Instance.IsValidObject)
                        FieldPoint_Revit.Write(modelPoint.Instance, point);
                transaction.Commit();
            }
        }

        /// <summary>
        /// Writes accepted import points to the model: a point whose id is a model point's updates
        /// it, any other is placed as a new field point. Returns the model's points as they now stand.
        /// </summary>
        public override Dictionary<int, IFieldPoint> GetInstancePoints(Dictionary<int, IFieldPoint> points)
        {
            // With no symbol, matching points are still updated and only new points are skipped.
            FamilySymbol symbol = FieldPoint_Revit.FindSymbol(doc);
            // Holds only the points this import updated or placed, keyed by element id.
            var result = new Dictionary<int, IFieldPoint>();
            using (var transaction = new Transaction(doc, "Import Points"))
            {
                transaction.Start();
                foreach (var point in points.Values)
                {
                    if (FieldPoints.TryGetValue(point.ID, out var existing) && existing is FieldPoint_Revit modelPoint && modelPoint.Instance.IsValidObject)
                    {
                        FieldPoint_Revit.Write(modelPoint.Instance, point);
                        // A fresh wrapper rereads the instance, so the entry shows what the
                        // parameters now hold.
                        result[point.ID] = new FieldPoint_Revit(modelPoint.Instance);
                    }
                    else if (symbol != null)
                    {
                        // With SupplementPointDescription false and no description passed to
                        // Place, Place's description is null ?? setting.Description, so the point
                        // gets its own description once.
                        var setting = new PointPlacementSetting(point.PointType, string.Empty, string.Empty, point.Description, point.Status.GetDescription()) { SupplementPointDescription = false };
                        var placed = FieldPoint_Revit.Place(doc, symbol, new XYZ(point.X.Value, point.Y.Value, point.Z.Value), setting, point.Name);
                        // Keyed by the new instance's id, not by the imported id, which matched no
                        // model point.
                        result[placed.ID] = placed;
                    }
                }
                transaction.Commit();
            }
            // Only shown when the missing family actually caused points to be skipped.
            if (symbol == null && result.Count < points.Count)
                TaskDialog.Show("Import Points", $"The {FieldPoint_Revit.FamilyName} family is not loaded, so new points were not placed.");
            // The cache now holds just the touched points, which the grid's later lookups depend
            // on.
            FieldPoints = result;
            return result;
        }

        public override void Rename(string prefix, int number)
        {
            // Ids not in the cache are dropped; the order of GetSelectedIds sets the numbering, so
            // prefix "FP" and number 5 over three points gives FP5, FP6, FP7.
            var selected = GetSelectedIds().Select(id => FieldPoints.TryGetValue(id, out var p) ? p : null).Where(p => p != null).ToList();
            using (var transaction = new Transaction(doc, "Renumber Points"))
            {
                transaction.Start();
                // Also sets Name on the cached objects, so the grid sees the new names without a
                // reload.
                FieldPoint_Revit.Rename(selected, prefix, number);
                transaction.Commit();
            }
        }

        public override void ExportOther(DataGrid dg)
        {
            string folder;
            using (var dialog = new System.Windows.Forms.FolderBrowserDialog { Description = "Folder for the additional exports" })
            {
                // Cancelling the folder dialog returns before any transaction starts.
                if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                    return;
                folder = dialog.SelectedPath;
            }
            var views = new List<ElementId> { doc.ActiveView.Id };
            using (var transaction = new Transaction(doc, "Export Points"))
            {
                transaction.Start();
                // Distinct exports each format once; every format uses the file name "Point
                // Report" and only the active view.
                foreach (var export in Settings.AdditionalExports.Distinct())
                {
                    if (export == PointReportAdditionalExport.DXF)
                        doc.Export(folder, "Point Report", views, new DXFExportOptions());
                    else if (export == PointReportAdditionalExport.DWG)
                        doc.Export(folder, "Point Report", views, new DWGExportOptions());
                    else if (export == PointReportAdditionalExport.IFC)
                        doc.Export(folder, "Point Report", new IFCExportOptions { FilterViewId = doc.ActiveView.Id });
                }
                transaction.Commit();
            }
        }

        private List<ElementId> selectedElementIds() => GetSelectedIds().Select(id => new ElementId(id)).ToList();

        /// <summary>
        /// Ids whose elements no longer exist are left out.
        /// </summary>
        private List<Element> selectedElements() => selectedElementIds().Select(doc.GetElement).Where(e => e != null).ToList();

        public override Visibility SelectButtonVisibility => Visibility.Visible;

        public override bool IsIsolated { get => Get<bool>(); set => SetNotify(value); }
        public override bool IsGhosted { get => Get<bool>(); set => SetNotify(value); }
        public override bool IsScopeBoxed { get => Get<bool>(); set => SetNotify(value); }
        /// <summary>
        /// Checked against the active view on every read; section boxes need a 3D view.
        /// </summary>
        public override bool IsScopeBoxable => doc.ActiveView is View3D;
        public override bool RetainVisibilityGraphics { get => Get<bool>(); set => SetNotify(value); }
        public override bool IsZoomTo { get => Get<bool>(); set => SetNotify(value); }

        /// <summary>
        /// RetainVisibilityGraphics is passed on to the isolate each time.
        /// </summary>
        public override void IsolateSelection() { _viewController.VisibilityIsolate(selectedElements(), RetainVisibilityGraphics); IsIsolated = true; }
        public override void IsolateReset() { _viewController.ResetIsolate(); IsIsolated = false; }
        public override void GhostSelection() { _viewController.VisibilityGhost(selectedElements()); IsGhosted = true; }
        public override void GhostReset() { _viewController.ResetGhost(); IsGhosted = false; }
        public override void ScopeBoxSelection() { _viewController.SetSectionBox(selectedElements()); IsScopeBoxed = true; }
        public override void ScopeBoxReset() { _viewController.ResetSectionBox(); IsScopeBoxed = false; }
        public override void ZoomSelection() { _uiDoc.ShowElements(selectedElementIds()); IsZoomTo = true; }
        /// <summary>
        /// Shows every cached point and clears IsZoomTo, the opposite of ZoomSelection.
        /// </summary>
        public override void ZoomExtents() { _uiDoc.ShowElements(FieldPoints.Keys.Select(id => new ElementId(id)).ToList()); IsZoomTo = false; }
        public override void SelectInView() => _uiDoc.Selection.SetElementIds(selectedElementIds());
        public override void ClearSelection() => _uiDoc.Selection.SetElementIds(new List<ElementId>());

        /// <summary>
        /// RetainVisibilityGraphics is a user option, not an effect, so Reset leaves it as it is.
        /// </summary>
        public override void Reset()
        {
            _viewController.ResetAll();
            IsIsolated = IsGhosted = IsScopeBoxed = IsZoomTo = false;
        }
    }
}
