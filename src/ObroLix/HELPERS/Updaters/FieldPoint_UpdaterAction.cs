/*
 * Keeps field-point marker families (Generic Model instances of one named family) positioned on
 * the elements they are tied to, and removes them when those elements are deleted. Each field
 * point stores its owner id or a comma-separated list of owner ids in a parameter, plus a point id
 * that selects a spot on the owner. performUpdate collects field points, maps owner ids to field
 * points, and groups them per parent element in instance dictionaries. It then deletes orphans and
 * moves field points: layout parents by indexed dimensionable reference, hangers by connector id,
 * and levels with grids by grid intersection at level elevation. The grouping step must run before
 * any move, because every move step reads the groups it builds.
 */
using Autodesk.Revit.DB;
using ObroLix.FieldPoints;
using ObroLix.HELPERS.Creation;
using ObroLix.HELPERS.Extensions;
using Dimensions_Revit;
using KeyDefs = BradeLia.Data.KeyDefs;
using BradeLia.Logging;
using BradeLia.Revit.ElementDistillation;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ObroLix.HELPERS.Updaters
{
    internal class FieldPoint_UpdaterAction : IBIMProUpdaterCommand
    {
        public override string Name { get { return "FieldPoint Updater"; } }
        /// <summary>
        /// Rebuilt on each performUpdate from ModifiedIds; only these parents have their field
        /// points moved.
        /// </summary>
        private List<Element> _modifiedFieldPointParents = new List<Element>();
        /// <summary>
        /// Parent element id to its group of field points. This dictionary is not cleared between
        /// performUpdate calls, so groups persist for the life of the instance.
        /// </summary>
        private Dictionary<int, FieldPointParentGroup> _fieldPointParentMaps = new Dictionary<int, FieldPointParentGroup>();
        /// <summary>
        /// Field point id to instance. It also acts as a "seen" set:
        /// getParentIdFieldPointIdMappings skips any field point already in it, so owner ids are
        /// read once per instance.
        /// </summary>
        private Dictionary<int, FamilyInstance> _fieldPointMaps = new Dictionary<int, FamilyInstance>();
        private List<FamilyInstance> _modelFieldPoints = new List<FamilyInstance>();
        private static HashSet<BuiltInCategory> _supportedControlParentCategories = new HashSet<BuiltInCategory>() {
                BuiltInCategory.OST_Levels,
                BuiltInCategory.OST_Grids,
            };
        private static HashSet<BuiltInCategory> _supportedLayoutParentCategories = new HashSet<BuiltInCategory>() {
                    BuiltInCategory.OST_FabricationDuctwork,
                    BuiltInCategory.OST_FabricationPipework,
                    BuiltInCategory.OST_PipeCurves,
                    BuiltInCategory.OST_PipeAccessory,
                    BuiltInCategory.OST_PipeFitting,
                    BuiltInCategory.OST_DuctCurves,
                    BuiltInCategory.OST_DuctAccessory,
                    BuiltInCategory.OST_DuctFitting,
                    BuiltInCategory.OST_Conduit,
                    BuiltInCategory.OST_ConduitFitting,
                    BuiltInCategory.OST_CableTray,
                    BuiltInCategory.OST_CableTrayFitting,
                };
        private static HashSet<BuiltInCategory> _supportedHangerParentCategories = new HashSet<BuiltInCategory>() {
            BuiltInCategory.OST_FabricationHangers,
        };
        /// <summary>
        /// Union of the three sets above. Static initializers run in textual order, so this must
        /// stay below them or it would read null sets.
        /// </summary>
        private static HashSet<BuiltInCategory> _supportedParentCategories = new HashSet<BuiltInCategory>(_supportedControlParentCategories.Concat(_supportedHangerParentCategories).Concat(_supportedLayoutParentCategories).Distinct());
        #region Constructor
        private FieldPoint_UpdaterAction(ICollection<ElementId> addedIds, ICollection<ElementId> deletedIds, ICollection<ElementId> modifiedIds)
        {
            AddedIds = addedIds;
            DeletedIds = deletedIds;
            ModifiedIds = modifiedIds;
        }

        /// <summary>
        /// Wraps the constructor so a failure is logged and null is returned instead of thrown;
        /// callers must check for null.
        /// </summary>
        public static FieldPoint_UpdaterAction Create(ICollection<ElementId> addedIds, ICollection<ElementId> deletedIds, ICollection<ElementId> modifiedIds)
        {
            FieldPoint_UpdaterAction _action = null;
            try
            {
                _action = new FieldPoint_UpdaterAction(addedIds, deletedIds, modifiedIds);
            }
            catch (Exception _ex)
            {
                Log.Instance.Error(_ex);
            }
            return _action;
        }
        #endregion

        /// <summary>
        /// Any deletion triggers an update, even one unrelated to field points, because a deleted
        /// element can no longer be fetched to test its category. Modifications count only when the
        /// element is in a supported parent category.
        /// </summary>
        public override bool isUpdateNeeded()
        {
            return ModifiedIds.Any(p => isValidParent(Doc.GetElement(p))) ||
                   DeletedIds.Any();
        }

        /// <summary>
        /// Element lookups go through Doc; the doc argument is used only to seed the element pool.
        /// </summary>
        public override void performUpdate(Document doc)
        {
            BIMProElementPool _elementPool = new ObroLix.HELPERS.Creation.BIMProElementPool(doc);

            _modifiedFieldPointParents = ModifiedIds.Select(p => Doc.GetElement(p)).Where(q => isValidParent(q)).ToList();
            _modelFieldPoints = new FilteredElementCollector(Doc).OfClass(typeof(FamilyInstance)).OfCategory(BuiltInCategory.OST_GenericModel).Cast<FamilyInstance>().Where(p => isValidFieldPoint(p)).ToList();

            Dictionary<int, List<int>> _currentParentIdFieldPointIdsMaps = getParentIdFieldPointIdMappings();          // [ParentElemId, (associatedFieldPointIds)]
            List<Element> _fieldPointParents = getFieldPointParentElementIds();

            // Must run before the delete and move steps, which read the groups it fills into
            // _fieldPointParentMaps.
            associateNewFieldPointParents(_currentParentIdFieldPointIdsMaps, _fieldPointParents);
            deleteFieldPoints();
            updateLayoutFieldPoints(_elementPool);
            updateHangerFieldPoints(_elementPool);
            updateControlFieldPoints();
        }

        #region Deletion
        /// <summary>
        /// Removes every field point whose owner id equals a deleted element id.
        /// </summary>
        private void deleteFieldPoints()
        {
            if (DeletedIds.Count > 0)
            {
                // Grouping fieldpoints
                var _deletedItemSets = _modelFieldPoints.GroupBy(x =>
                        {
                            Parameter param = KeyDefs.BIMPro.FpOwnerId.GetPotentiallyDepricatedFamilyParameter(x);
                            return int.TryParse(param?.GetParameterDisplayValue(), out int y) ? y : -1;
                        })
                       .ToDictionary(
                            x => x.Key,
                            x => x.Select(y => y.Id).ToList()
                       );

                // Flattens the matching groups. If deleted ids 12 and 40 both have groups, all
                // their field points are deleted in one pass.
                foreach (ElementId elemId in DeletedIds.Where(x => _deletedItemSets.ContainsKey(x.IntegerValue)).SelectMany(x => _deletedItemSets[x.IntegerValue]))
                {
                    Doc.Delete(elemId);
                }
            }
        }
        #endregion

        #region Move Hanger Field Points
        /// <summary>
        /// Hanger pass. Only parents that have a group with at least one field point and a live
        /// FabricationPart owner in the hanger category go on to the per-hanger overload.
        /// </summary>
        private void updateHangerFieldPoints(BIMProElementPool elementPool)
        {
            foreach (Element parentElem in _modifiedFieldPointParents)
            {
                // Check Hanger
                if (_fieldPointParentMaps.ContainsKey(parentElem.Id.IntegerValue))
                {
                    FieldPointParentGroup _fieldPointGroupMap = _fieldPointParentMaps[parentElem.Id.IntegerValue];
                    if (_fieldPointGroupMap.FieldPoints.Count == 0 ||
                        _fieldPointGroupMap.Owner == null ||
                        !_fieldPointGroupMap.Owner.IsValidObject)
                        continue;
                    if (_fieldPointGroupMap.Owner is FabricationPart _fabPart && _fabPart.Category != null)
                    {
                        BuiltInCategory buildInCategory = (BuiltInCategory)_fabPart.Category.Id.IntegerValue;
                        if (_supportedHangerParentCategories.Contains(buildInCategory))
                            updateHangerFieldPoints(_fabPart, _fieldPointGroupMap.FieldPoints, elementPool);
                    } 
                }
            }
        }

        /// <summary>
        /// Moves each field point to the origin of the hanger connector whose Id equals the field
        /// point's point id. Field points with a non-numeric point id, or an id that matches no
        /// connector, stay where they are. Nothing moves if the pool cannot build an element or the
        /// element is not a hanger.
        /// </summary>
        private void updateHangerFieldPoints(FabricationPart hanger, IEnumerable<FamilyInstance> fieldPoints, BIMProElementPool elementPool)
        {
            BIMProElement_Revit _element = BIMProElement_Revit.Create(hanger, elementPool);
            if (_element == null)
                return;

            if (_element.IsHanger)
            {
                List<Connector> _conns = _element.Element.GetConnectorsSortedById(true, false).OrderBy(p => p.Origin.Z).ToList();

                foreach (FamilyInstance _fp in fieldPoints)
                {
                    if (int.TryParse(_fp.get_Parameter(KeyDefs.BIMPro.FpPointId.GUID)?.AsString(), out int _pointIdValue))
                    {
                        Connector _conn = _conns.FirstOrDefault(p => p.Id == _pointIdValue);
                        if (_conn != null)
                            moveFieldPoint(_fp, _conn.Origin);
                    }
                }
            }
        }
        #endregion

        #region Move Layout Field Points
        /// <summary>
        /// Layout pass. Each step filters the modified parents down to those in layout categories
        /// with non-empty groups, wraps them as dimensionable elements, and pairs each with its
        /// group by element id. The indexer throws if a wrapped element's id is not a key of
        /// _fieldPointParentMaps.
        /// </summary>
        private void updateLayoutFieldPoints(BIMProElementPool elementPool)
        {
            _modifiedFieldPointParents.Where(x => isInCategorySet(x, _supportedLayoutParentCategories, _fieldPointParentMaps))
                                      .GetDimensionableBIMProElements(elementPool, false, false)
                                      .Select(x => (x, _fieldPointParentMaps[x.Element.Id.IntegerValue]))
                                      .ToList()
                                      .ForEach(x => updateLayoutFieldPoints(x.Item1, x.Item2.FieldPoints));
        }

        /// <summary>
        /// Numbers the element's DimensionableReference_4_4_2_2 references from 1 in enumeration
        /// order, and a field point's point id picks one by that number. For example, point id "3"
        /// moves the field point to the Coord of the third such reference. Ids of 0, ids above the
        /// count, and non-numeric ids are ignored.
        /// </summary>
        private void updateLayoutFieldPoints(BIMProElement_Revit _element, IEnumerable<FamilyInstance> fieldPoints)
        {
            Dictionary<int, Dimensions_Revit.DimensionableReference_4_4_2_2> _dimensionRefDict = new Dictionary<int, Dimensions_Revit.DimensionableReference_4_4_2_2>();
            int _refIndex = 1;

            foreach (Dimensions_Revit.DimensionableReference_4_4_2_2 _dimRef in _element.DimensionableReferences.OfType<Dimensions_Revit.DimensionableReference_4_4_2_2>())
            {
                _dimensionRefDict.Add(_refIndex, _dimRef);
                _refIndex++;
            }

            foreach (FamilyInstance _fp in fieldPoints)
            {
                string _pointIdValue = _fp.get_Parameter(KeyDefs.BIMPro.FpPointId.GUID)?.AsString();
                if (_pointIdValue != null)
                {
                    if (int.TryParse(_pointIdValue, out int _pointId))
                    {
                        if (_dimensionRefDict.ContainsKey(_pointId))
                        {
                            Dimensions_Revit.DimensionableReference_4_4_2_2 _dimRef = _dimensionRefDict[_pointId];
                            moveFieldPoint(_fp, _dimRef.Coord);
                        }
                    }
                }
            }
        }
        #endregion

        #region Move Control Field Points
        /// <summary>
        /// Control pass. It applies to parents in the level or grid categories whose group has
        /// field points and a live, categorized owner.
        /// </summary>
        private void updateControlFieldPoints()
        {
            foreach (Element parentElem in _modifiedFieldPointParents)
            {
                if (_fieldPointParentMaps.ContainsKey(parentElem.Id.IntegerValue))
                {
                    FieldPointParentGroup _fieldPointGroupMap = _fieldPointParentMaps[parentElem.Id.IntegerValue];
                    if (_fieldPointGroupMap.FieldPoints.Count == 0 ||
                        _fieldPointGroupMap.Owner == null ||
                        !_fieldPointGroupMap.Owner.IsValidObject ||
                        _fieldPointGroupMap.Owner.Category == null)
                        continue;
                    BuiltInCategory buildInCategory = (BuiltInCategory)_fieldPointGroupMap.Owner.Category.Id.IntegerValue;
                    if (_supportedControlParentCategories.Contains(buildInCategory))
                        updateControlFieldPoints(_fieldPointGroupMap.FieldPoints);
                }
            }
        }

        /// <summary>
        /// Each field point's owner list is resolved to elements, and the field point is moved to
        /// where the first and last listed grids cross at the listed level's elevation.
        /// </summary>
        private void updateControlFieldPoints(IEnumerable<FamilyInstance> fieldPoints)
        {
            foreach (FamilyInstance _fp in fieldPoints)
            {
                List<Element> linkElements = new List<Element>();
                // The owner list is read with AsString; ids that fail int.TryParse are skipped.
                // GetElement results are added as returned, and the type checks below pass over
                // nulls.
                string _associatedIds = KeyDefs.BIMPro.FpOwnerId.GetPotentiallyDepricatedFamilyParameter(_fp)?.AsString();
                if (!string.IsNullOrWhiteSpace(_associatedIds))
                {
                    string[] _parentIdsStr = _associatedIds.Split(',');
                    foreach (string parentId in _parentIdsStr)
                    {
                        if (int.TryParse(parentId, out int id))
                        {
                            ElementId idd = new ElementId(id);
                            // An id equal to InvalidElementId returns from the whole method, so
                            // the field points after this one in the loop are not processed
                            // either.
                            if (idd == ElementId.InvalidElementId)
                            {
                                return;
                            }
                            linkElements.Add(Doc.GetElement(idd));
                        }
                    }
                }
                // Levels
                Level _level = linkElements.FirstOrDefault(p => p is Level) as Level;
                // Without a level there is no elevation to project onto, so the field point is
                // left as is.
                if (_level == null)
                    continue;
                // Grids
                List<Line> _lines = new List<Line>();
                foreach (Element elem in linkElements)
                {
                    if (elem is Grid _grid)
                    {
                        XYZ _p1 = _grid.Curve.GetEndPoint(0);
                        XYZ _p2 = _grid.Curve.GetEndPoint(1);
                        // Each grid is flattened to the level's elevation so that the grid lines
                        // lie in one horizontal plane and can intersect. Grid ends are taken from
                        // Curve endpoints, so the bound line runs between them.
                        Line _line = Line.CreateBound(new XYZ(_p1.X, _p1.Y, _level.Elevation), new XYZ(_p2.X, _p2.Y, _level.Elevation));
                        _lines.Add(_line);
                    }
                }
                // Only the first and last grid lines are intersected, and grids listed between
                // them play no part. For example, owner "101,202,303", with 101 a level and 202
                // and 303 grids, moves the field point to where grids 202 and 303 cross at level
                // 101's elevation. With one grid, the first and last lines are the same line.
                if (_lines.Count > 0 && _lines.FirstOrDefault().Intersect(_lines.LastOrDefault(), out IntersectionResultArray results) == SetComparisonResult.Overlap)
                {
                    // A move happens only when there is exactly one intersection point.
                    if (results != null && results.Size == 1)
                    {
                        XYZ _p = results.get_Item(0).XYZPoint;
                        moveFieldPoint(_fp, _p);
                    }
                }
            }
        }
        #endregion

        #region Common Helpers
        /// <summary>
        /// Only point-based instances can be moved. The move is applied as a translation from the
        /// current point to the target rather than by setting the location. When the two are almost
        /// equal, no change is made, which avoids touching the document.
        /// </summary>
        private void moveFieldPoint(FamilyInstance fieldPoint, XYZ newCoord)
        {
            if (!(fieldPoint.Location is LocationPoint _locationPoint))
                return;
            XYZ _fpPoint = _locationPoint.Point;
            XYZ _moveVector = newCoord.Subtract(_fpPoint);
            if (!_moveVector.IsAlmostEqualTo(XYZ.Zero))
                fieldPoint.Location.Move(_moveVector);
        }

        /// <summary>
        /// Candidate parents are supported-category elements visible in the active view, or none
        /// when there is no active view. All levels and grids in the document are added as well,
        /// with duplicates removed by element id. Levels and grids are taken document-wide because
        /// they may not be visible in the view.
        /// </summary>
        private List<Element> getFieldPointParentElementIds()
        {
            List<Element> _parentElems = Doc.ActiveView != null ? new FilteredElementCollector(Doc, Doc.ActiveView.Id).WherePasses(GetFilter()).ToList() : new List<Element>();

            LogicalOrFilter _filter = new LogicalOrFilter(new List<ElementFilter>() { new ElementClassFilter(typeof(Level)), new ElementClassFilter(typeof(Grid)) });
            List<Element> _levelOrGrids = new FilteredElementCollector(Doc).WherePasses(_filter).ToList();

            var _itemIds = new HashSet<ElementId>(_parentElems.Select(p => p.Id).Distinct());
            foreach (Element lg in _levelOrGrids)
            {
                if (!_itemIds.Contains(lg.Id))
                {
                    _itemIds.Add(lg.Id);
                    _parentElems.Add(lg);
                }
            }

            return _parentElems;
        }

        /// <summary>
        /// Gives every candidate parent a group, creating it when missing, with the field points
        /// whose owner ids name that parent. Parents with no field points still get a group with an
        /// empty list, and the move passes skip those groups.
        /// </summary>
        private void associateNewFieldPointParents(Dictionary<int, List<int>> _currentParentIdFieldPointIdsMaps, List<Element> _fieldPointParents)
        {
            foreach (Element _fpParent in _fieldPointParents)
            {
                if (_fieldPointParentMaps.ContainsKey(_fpParent.Id.IntegerValue))
                {
                    FieldPointParentGroup _fieldPointGroupMap = _fieldPointParentMaps[_fpParent.Id.IntegerValue];
                    List<FamilyInstance> _associatedFPs = new List<FamilyInstance>();
                    // Only ids present in _fieldPointMaps resolve to instances; ids mapped in an
                    // earlier call are resolved the same way because that dictionary persists.
                    if (_currentParentIdFieldPointIdsMaps.ContainsKey(_fpParent.Id.IntegerValue))
                    {
                        foreach (int _fpId in _currentParentIdFieldPointIdsMaps[_fpParent.Id.IntegerValue])
                        {
                            if (_fieldPointMaps.ContainsKey(_fpId))
                            {
                                FamilyInstance _fp = _fieldPointMaps[_fpId];
                                if (_fp != null)
                                    _associatedFPs.Add(_fp);
                            }
                        }
                    }
                    // Existing groups receive the newly found field points through AddFieldPoints
                    // rather than being replaced.
                    _fieldPointGroupMap.AddFieldPoints(_associatedFPs);
                }
                else
                {
                    List<FamilyInstance> _associatedFPs = new List<FamilyInstance>();
                    if (_currentParentIdFieldPointIdsMaps.ContainsKey(_fpParent.Id.IntegerValue))
                    {
                        foreach (int _fpId in _currentParentIdFieldPointIdsMaps[_fpParent.Id.IntegerValue])
                        {
                            if (_fieldPointMaps.ContainsKey(_fpId))
                            {
                                FamilyInstance _fp = _fieldPointMaps[_fpId];
                                if (_fp != null)
                                    _associatedFPs.Add(_fp);
                            }
                        }
                    }
                    FieldPointParentGroup _fieldPointParent = new FieldPointParentGroup(_fpParent, _associatedFPs);
                    _fieldPointParentMaps.Add(_fpParent.Id.IntegerValue, _fieldPointParent);
                }
            }
        }

        /// <summary>
        /// Builds owner id to field point ids. For example, owner "57" gives {57: [fp]}, and owner
        /// "57,88" fails the whole-string parse, is split, and gives {57: [fp], 88: [fp]}. Field
        /// points already in _fieldPointMaps, and those whose owner parameter is missing or
        /// read-only, add nothing.
        /// </summary>
        private Dictionary<int, List<int>> getParentIdFieldPointIdMappings()
        {
            Dictionary<int, List<int>> _currentParentIdFieldPointIdsMaps = new Dictionary<int, List<int>>();

            foreach (FamilyInstance _fieldPoint in _modelFieldPoints)
            {
                if (!_fieldPointMaps.ContainsKey(_fieldPoint.Id.IntegerValue))
                {
                    _fieldPointMaps.Add(_fieldPoint.Id.IntegerValue, _fieldPoint);
                    Parameter _parameter = KeyDefs.BIMPro.FpOwnerId.GetPotentiallyDepricatedFamilyParameter(_fieldPoint);
                    if (_parameter != null && !_parameter.IsReadOnly)
                    {
                        string _strValue = _parameter.AsString();
                        if (int.TryParse(_strValue, out int _intValue))
                        {
                            if (_currentParentIdFieldPointIdsMaps.ContainsKey(_intValue))
                                _currentParentIdFieldPointIdsMaps[_intValue].Add(_fieldPoint.Id.IntegerValue);
                            else
                                _currentParentIdFieldPointIdsMaps.Add(_intValue, new List<int>() { _fieldPoint.Id.IntegerValue });
                        }
                        else
                        {
                            if (!string.IsNullOrWhiteSpace(_strValue))
                            {
                                // can have multiple elements attached to a field point
                                string[] _parentIdsStr = _strValue.Split(',');
                                foreach (string parentId in _parentIdsStr)
                                {
                                    if (int.TryParse(parentId, out int id))
                                    {
                                        ElementId idd = new ElementId(id);
                                        // Skips only the InvalidElementId value; other parsed ids
                                        // are recorded even if no element exists for them.
                                        if (idd == ElementId.InvalidElementId)
                                        {
                                            continue;
                                        }
                                        if (_currentParentIdFieldPointIdsMaps.ContainsKey(id))
                                        {
                                            _currentParentIdFieldPointIdsMaps[id].Add(_fieldPoint.Id.IntegerValue);
                                        }
                                        else
                                        {
                                            _currentParentIdFieldPointIdsMaps.Add(id, new List<int>() { _fieldPoint.Id.IntegerValue });
                                        }
                                    }

                                }
                            }
                        }
                    }
                }
            }

            return _currentParentIdFieldPointIdsMaps;
        }

        /// <summary>
        /// ORs one category filter per supported parent category, so an element passes if it is in
        /// any of them.
        /// </summary>
        private static ElementFilter GetFilter()
        {
            List<ElementFilter> _filters = new List<ElementFilter>();
            foreach (BuiltInCategory category in _supportedParentCategories)
            {
                ElementFilter _filter = new ElementCategoryFilter(category);
                _filters.Add(_filter);
            }
            return new LogicalOrFilter(_filters);
        }

        /// <summary>
        /// A parent must be a live element whose category is one of the supported parent
        /// categories. Null, invalid, and uncategorized elements are rejected before the category
        /// is cast.
        /// </summary>
        private bool isValidParent(Element element)
        {
            if (element == null || !element.IsValidObject || element.Category == null || !_supportedParentCategories.Contains((BuiltInCategory)element.Category.Id.IntegerValue))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// A field point is a live Generic Model instance with a symbol whose family name equals
        /// the literal here; any other family is ignored even in that category.
        /// </summary>
        private bool isValidFieldPoint(FamilyInstance familyInstance)
        {
            if (familyInstance == null || !familyInstance.IsValidObject || familyInstance.Symbol == null || familyInstance.Category == null || familyInstance.Category.Id.IntegerValue != (int)BuiltInCategory.OST_GenericModel || familyInstance.Symbol.FamilyName != "FabPro_FieldPoint")
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// True only when the element has a group with a live, categorized owner in the given
        /// category set and at least one field point. The category comes from the group's owner
        /// rather than from elem, although both share the same id.
        /// </summary>
        private static bool isInCategorySet(Element elem, HashSet<BuiltInCategory> categories, Dictionary<int, FieldPointParentGroup> fieldPointParentMaps)
        {
            if (fieldPointParentMaps.ContainsKey(elem.Id.IntegerValue))
            {
                FieldPointParentGroup fieldPointParent = fieldPointParentMaps[elem.Id.IntegerValue];
                if (fieldPointParent.Owner != null && fieldPointParent.Owner.IsValidObject && fieldPointParent.Owner.Category != null)
                {
                    Category elemCategory = fieldPointParent.Owner.Category;
                    if (elemCategory != null && categories.Contains((BuiltInCategory)elemCategory.Id.IntegerValue))
                    {
                        return fieldPointParent.FieldPoints.Count > 0;
                    }
                }
            }
            return false;
        }
        #endregion
    }
}
