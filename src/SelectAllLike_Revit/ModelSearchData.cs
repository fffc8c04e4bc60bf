/*
 * Builds, for a Revit document and an optional set of element ids, the lookup tables a
 * select-all-like search offers: used categories and trades, fabrication dimension names, levels,
 * grids, scope boxes, and maps from properties to element ids. The constructor loads the elements
 * once and builds an ElementDataPool from them. It sets up most tables as Lazy values, so each is
 * computed on first read. Level and scope-box tables run spatial queries through
 * GetElementsAbove/Below/Between and GetElements. These build a Revit filter with GetFilter, pick
 * a collector with GetCollector, then narrow the results to ElementIdsToFilter, with
 * ElementsBoundingBox supplying X/Y extents and any missing bounds.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Creation;
using BradeLia.Common;
using BradeLia.Common.Enumerations;
using BradeLia.Data;
using BradeLia.Net.Extensions.System_Classes;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Utilities;
using static BradeLia.Data.KeyDefs.Class;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelectAllLike_Revit
{
    /// <summary>
    /// Holds one snapshot of search data per document and id set; nothing here reloads Elements, so
    /// a changed model needs a new instance.
    /// </summary>
    internal class ModelSearchData
    {
        #region Constructor(s)
        public ModelSearchData(Document doc, IEnumerable<ElementId> elementIdsToFilter = null)
        {
            Doc = doc;

            // A null id set becomes an empty list, so later code can call Count and Contains
            // without null checks.
            ElementIdsToFilter = elementIdsToFilter?.AsList() ?? new();

            Elements = ElementSelections.GetElements(Doc, ElementIdsToFilter);

            // poolTypesToInclude is a field initializer, so it is already set when the constructor
            // body runs and the pool is built with all four data kinds.
            ElementPool = new(doc, poolTypesToInclude, Elements);

            FabricationElements = Elements.Where(x => x is FabricationPart).ToList();

            // Only the factory is stored here; the model box is computed the first time a range
            // query or property reads it.
            _elementsBoundingBox = new(() => GeometryUtils.GetModelBBox(Doc));

            // Runs eagerly, before the mapping Lazies below; initializeCustomDataMappings reads
            // CategoryNameIds, so this call has to come first.
            initializeCategoriesAndTrades();

            // Each of these factories runs at most once, on first access of its property, and may
            // itself trigger ElementsBoundingBox or other Lazies.
            _levelMappings = new(() => initializeLevelMappings());
            _gridMappings = new(() => getGridMappings());
            _scopeBoxMappings = new(() => getScopeBoxMappings());
            _paramItemPropertyToElementIdsMappings = new(() => initializeParameterElementIdMappings());
            _customDataMappings = new(() => initializeCustomDataMappings());
            _fabPartPropertyDataMappings = new(() => initializeFabPartMappings());
            _hangerDataMappings = new(() => initializeHangerDataElementIdMappings());
        }
        #endregion

        #region Properties (Public)
        internal Document Doc { get; private set; }
        internal List<ElementId> ElementIdsToFilter { get; private set; }
        internal List<Element> Elements { get; private set; }
        internal List<Element> FabricationElements { get; private set; }

        internal ElementDataPool ElementPool { get; }

        /// <summary>
        /// The shared X/Y extents and the default Z bounds for every range query in this class.
        /// </summary>
        internal BoundingBoxXYZ ElementsBoundingBox => _elementsBoundingBox.Value;

        internal Dictionary<BuiltInCategory, List<Trade>> CategoryTradeMappings => _categoryTradeMappings.Value;
        internal Dictionary<Trade, List<BuiltInCategory>> TradeCategoryMappings => _tradeCategoryMappings.Value;

        internal List<string> ITMDimensionsNameIds => _itmDimensionNames.Value;

        /// <summary>
        /// Maps a category's display name to its BuiltInCategory and that enum's integer value,
        /// holding only categories used by Elements.
        /// </summary>
        internal Dictionary<string, Tuple<BuiltInCategory, int>> CategoryNameIds => _categoryNameIds.Value;

        /// <summary>
        /// Keyed by grid name; unlike levels and scope boxes, grids are not narrowed to
        /// ElementIdsToFilter.
        /// </summary>
        internal Dictionary<string, Tuple<Grid, int>> GridMappings => _gridMappings.Value;
        internal Dictionary<string, Tuple<Element, int>> ScopeBoxMappings => _scopeBoxMappings.Value;

        /// <summary>
        /// Keys are level names, plus at most one "Below | &lt;level name&gt;" entry for the range
        /// under a level.
        /// </summary>
        internal Dictionary<string, Tuple<Level, int>> LevelMappings => _levelMappings.Value;

        /// <summary>
        /// Each key is a Revit parameter; its set holds the ids of pool elements that carry it.
        /// </summary>
        internal Dictionary<ItemProperty_Settings, HashSet<ElementId>> ParamItemPropertyToElementIdsMappings => _paramItemPropertyToElementIdsMappings.Value;
        internal Dictionary<ItemProperty_Settings, HashSet<ElementId>> CustomDataMappings => _customDataMappings.Value;
        internal Dictionary<ItemProperty_Settings, HashSet<ElementId>> FabPartPropertyMappings => _fabPartPropertyDataMappings.Value;
        internal Dictionary<ItemProperty_Settings, HashSet<ElementId>> HangerDataMappings => _hangerDataMappings.Value;
        #endregion

        #region Class Fields (Private)
        private Lazy<BoundingBoxXYZ> _elementsBoundingBox;
        private Lazy<Dictionary<BuiltInCategory, List<Trade>>> _categoryTradeMappings;
        private Lazy<Dictionary<Trade, List<BuiltInCategory>>> _tradeCategoryMappings;
        private Lazy<Dictionary<string, Tuple<BuiltInCategory, int>>> _categoryNameIds;
        private Lazy<List<string>> _itmDimensionNames;

        private Lazy<Dictionary<string, Tuple<Autodesk.Revit.DB.Grid, int>>> _gridMappings;
        private Lazy<Dictionary<string, Tuple<Element, int>>> _scopeBoxMappings;
        private Lazy<Dictionary<string, Tuple<Level, int>>> _levelMappings;

        private Lazy<Dictionary<ItemProperty_Settings, HashSet<ElementId>>> _paramItemPropertyToElementIdsMappings;
        private Lazy<Dictionary<ItemProperty_Settings, HashSet<ElementId>>> _customDataMappings;
        private Lazy<Dictionary<ItemProperty_Settings, HashSet<ElementId>>> _fabPartPropertyDataMappings;
        private Lazy<Dictionary<ItemProperty_Settings, HashSet<ElementId>>> _hangerDataMappings;

        /// <summary>
        /// Chooses which kinds of data the ElementDataPool collects; the four mapping builders
        /// below read only these kinds.
        /// </summary>
        private ElementDataPool.Include poolTypesToInclude = ElementDataPool.Include.ClassProperties | ElementDataPool.Include.FabCustomData | ElementDataPool.Include.HangerCalculatedProperties | ElementDataPool.Include.Parameters;
        /// <summary>
        /// Maps each tracked fabrication property key to the label used for it in
        /// ItemProperty_Settings.PropertyName.
        /// </summary>
        internal Dictionary<KeyDefinition, string> fabPartPropertiesToTrack { get; } = new Dictionary<KeyDefinition, string>()
        {
            { FabPart.ItemCustomId, "Item Custom Id"},
            { FabPart.MaterialThickness, "Material Thickness" },
            { FabPart.PartStatus, "Part Status" },
            { FabPart.ProductInstallType, "Product Install Type" },
            { FabPart.ValidationStatus, "Validation Status" },
            { FabPart.Vendor, "Vendor" },
            { FabPart.VendorCode, "Vendor Code" },
            { FabPart.Weight, "Weight" },
        };
        #endregion

        #region Private Functions
        /// <summary>
        /// Collects the names and integer ids of the categories used by Elements, skipping elements
        /// with no category. It then loads the full category/trade tables eagerly and stores Lazies
        /// whose closures filter those tables by the collected sets. The filtering runs on first
        /// access, not here.
        /// </summary>
        private void initializeCategoriesAndTrades()
        {
            HashSet<string> _usedCategoryNames = new();
            HashSet<int> _usedCategoryIds = new();

            //revit
            foreach (var element in Elements)
            {
                if (element.Category is not null)
                {
                    if (!_usedCategoryNames.Contains(element.Category.Name))
                        _usedCategoryNames.Add(element.Category.Name);

                    if (!_usedCategoryIds.Contains(element.Category.Id.IntegerValue))
                        _usedCategoryIds.Add(element.Category.Id.IntegerValue);
                }
            }

            //main
            var allCategoryTradeMappings = CategoryHelpers.GetCategoryTradeMappings();
            // Loaded alongside the category-to-trade table; both are filtered later against the
            // same used-id set.
            var allTradeCategoryMappings = CategoryHelpers.GetTradeCategoryMappings();
            // Calls Category.GetCategory for every BuiltInCategory in the trade table, so this
            // cost is paid up front.
            var allCategoryNameIds = getAllCategoryNameIds(allCategoryTradeMappings);

            // Read from the document's ITM parts, not from Elements, so the list is not limited to
            // the filtered selection.
            List<string> allITMDimensionNames = getAllDimensionNames();

            // Matches on category name, so a table entry is kept when its name equals the name of
            // any category among Elements.
            _categoryNameIds = new(() => allCategoryNameIds.Where(p => _usedCategoryNames.Contains(p.Key)).ToDictionary(p => p.Key, p => p.Value));
            _itmDimensionNames = new(() => allITMDimensionNames);
            // Matches on the enum's integer value against Category.Id.IntegerValue, the id Revit
            // gives built-in categories.
            _categoryTradeMappings = new(() => allCategoryTradeMappings.Where(p => _usedCategoryIds.Contains((int)p.Key)).ToDictionary(p => p.Key, p => p.Value));
            // A trade is kept if any of its categories is used, but its whole category list is
            // kept. For example, a trade with categories A and B survives with both when only A
            // occurs in Elements.
            _tradeCategoryMappings = new(() => allTradeCategoryMappings.Where(p => p.Value.Any(q => _usedCategoryIds.Contains((int)q))).ToDictionary(p => p.Key, p => p.Value));
        }
        /// <summary>
        /// Turns each BuiltInCategory into its document display name, skipping categories the
        /// document does not define. If two enums share a name, the first one met keeps it. The
        /// result is then rebuilt sorted by name.
        /// </summary>
        private Dictionary<string, Tuple<BuiltInCategory, int>> getAllCategoryNameIds(Dictionary<BuiltInCategory, List<Trade>> categoryTradeMappings)
        {
            Dictionary<string, Tuple<BuiltInCategory, int>> categoryNamesIds = new();
            foreach (BuiltInCategory bic in categoryTradeMappings.Keys)
            {
                Category category = Category.GetCategory(Doc, bic);
                if (category is not null)
                {
                    if (!categoryNamesIds.ContainsKey(category.Name))
                        categoryNamesIds.Add(category.Name, new(bic, (int)bic));
                }
            }

            // Rebuilding from the sorted sequence is what orders the dictionary by category name.
            categoryNamesIds = categoryNamesIds.OrderBy(p => p.Key).ToDictionary(p => p.Key, p => p.Value);
            return categoryNamesIds;
        }
        /// <summary>
        /// Flattens the dimension names of every ITM part and removes repeats across parts.
        /// </summary>
        private List<string> getAllDimensionNames()
        {
            return FabPartUtils.GetITMParts(Doc)
                .SelectMany(fp => GetDimensions(fp))
                .Distinct()
                .ToList();
        }
        /// <summary>
        /// Returns the part's dimension names in the order Revit reports them; repeats within one
        /// part are kept here and removed by the caller.
        /// </summary>
        public static List<string> GetDimensions(FabricationPart fp)
        {
            List<string> dims = new();

            IList<FabricationDimensionDefinition> fabDimensions = fp.GetDimensions();
            foreach (FabricationDimensionDefinition fabDim in fabDimensions)
            {
                dims.Add(fabDim.Name);
            }

            return dims;
        }

        /// <summary>
        /// Sorts levels by Elevation and tests, for each level, the band from it up to the next
        /// level. The topmost level's band runs up to the top of the model box. A level gets an
        /// entry only if its band holds an id from ElementIdsToFilter, so an empty filter list
        /// yields an empty table. For example, with L1 at 0, L2 at 10 and L3 at 20, the bands are
        /// 0–10, 10–20 and 20 to the model top.
        /// </summary>
        private Dictionary<string, Tuple<Level, int>> initializeLevelMappings()
        {
            Dictionary<string, Tuple<Level, int>> levelMappings = new Dictionary<string, Tuple<Level, int>>();

            //Get Levels
            var allLevels = ElementSelections.GetElements(Doc, typeof(Level)).OfType<Level>().OrderBy(p => p.Elevation).ToList();
            var levelIds = allLevels.Select(p => p.Id).ToList();
            for (int i = 0; i < allLevels.Count(); i++)
            {
                Level currentLevel = allLevels[i];

                // This holds until the first entry is added, so the below-range test repeats for
                // each level until some level matches something.
                if (levelMappings.Count == 0)
                {
                    //Get the range below the current level
                    if (GetElementsBelow(currentLevel, SelectionType.Model).Any(p => ElementIdsToFilter.Contains(p.Id)))
                    {
                        if (!levelMappings.ContainsKey("Below | " + currentLevel.Name))
                            levelMappings.Add("Below | " + currentLevel.Name, new(currentLevel, currentLevel.Id.IntegerValue));
                    }
                }

                //Get the range above the current level
                int nextIndex = levelIds.IndexOf(currentLevel.Id) + 1;
                Level nextLevel = null;
                if (nextIndex <= allLevels.Count - 1)
                {
                    nextLevel = allLevels[nextIndex];
                }

                List<Element> elementsBetweenLevels = new();
                if (currentLevel is not null && nextLevel is not null)
                {
                    elementsBetweenLevels = GetElementsBetween(currentLevel, nextLevel, SelectionType.Model);
                }
                else if (currentLevel is null && nextLevel is not null)
                {
                    elementsBetweenLevels = GetElementsBelow(nextLevel, SelectionType.Model);
                }
                else if (currentLevel is not null && nextLevel is null)
                {
                    elementsBetweenLevels = GetElementsAbove(currentLevel, SelectionType.Model);
                }
                else
                {
                    elementsBetweenLevels = new();
                }

                // The range helpers already narrow to ElementIdsToFilter when it is non-empty;
                // this check makes an empty filter list produce no entries.
                if (elementsBetweenLevels.Any(p => ElementIdsToFilter.Contains(p.Id)))
                {
                    if (!levelMappings.ContainsKey(currentLevel.Name))
                        levelMappings.Add(currentLevel.Name, new(currentLevel, currentLevel.Id.IntegerValue));
                }
            }

            return levelMappings;
        }

        /// <summary>
        /// Spans from the level's ProjectElevation up to the top of the model box, across the box's
        /// full X/Y extent. If the level is above the model top, the outline is empty and the
        /// result is empty.
        /// </summary>
        internal List<Element> GetElementsAbove(Level levelToFilterBy, SelectionType selectionType)
        {
            double minX = ElementsBoundingBox.Min.X;
            double minY = ElementsBoundingBox.Min.Y;
            double minZ = levelToFilterBy.ProjectElevation;

            double maxX = ElementsBoundingBox.Max.X;
            double maxY = ElementsBoundingBox.Max.Y;
            double maxZ = ElementsBoundingBox.Max.Z;

            XYZ min = new(minX, minY, minZ);
            XYZ max = new(maxX, maxY, maxZ);

            return GetElementsBetween(selectionType, minX: min.X, minY: min.Y, minZ: min.Z, maxX: max.X, maxY: max.Y, maxZ: max.Z);
        }
        /// <summary>
        /// Spans from the bottom of the model box up to the level's ProjectElevation, across the
        /// box's full X/Y extent.
        /// </summary>
        internal List<Element> GetElementsBelow(Level levelToFilterBy, SelectionType selectionType)
        {
            double minX = ElementsBoundingBox.Min.X;
            double minY = ElementsBoundingBox.Min.Y;
            double minZ = ElementsBoundingBox.Min.Z;

            double maxX = ElementsBoundingBox.Max.X;
            double maxY = ElementsBoundingBox.Max.Y;
            double maxZ = levelToFilterBy.ProjectElevation;

            XYZ min = new(minX, minY, minZ);
            XYZ max = new(maxX, maxY, maxZ);

            return GetElementsBetween(selectionType, minX: min.X, minY: min.Y, minZ: min.Z, maxX: max.X, maxY: max.Y, maxZ: max.Z);
        }
        /// <summary>
        /// Uses the first level as the bottom and the second as the top. If the first is higher,
        /// the outline is empty and nothing is returned.
        /// </summary>
        internal List<Element> GetElementsBetween(Level levelToFilterBy0, Level levelToFilterBy1, SelectionType selectionType)
        {
            double minX = ElementsBoundingBox.Min.X;
            double minY = ElementsBoundingBox.Min.Y;
            double minZ = levelToFilterBy0.ProjectElevation;

            double maxX = ElementsBoundingBox.Max.X;
            double maxY = ElementsBoundingBox.Max.Y;
            double maxZ = levelToFilterBy1.ProjectElevation;

            XYZ min = new(minX, minY, minZ);
            XYZ max = new(maxX, maxY, maxZ);

            return GetElementsBetween(selectionType, minX: min.X, minY: min.Y, minZ: min.Z, maxX: max.X, maxY: max.Y, maxZ: max.Z);
        }
        /// <summary>
        /// Returns empty when all three minimums or all three maximums are null. Otherwise each
        /// missing coordinate falls back to ElementsBoundingBox. For example, minZ 10 with maxZ 20
        /// and nothing else gives the model's X/Y extents with Z from 10 to 20. Matching uses
        /// intersection, so an element crossing a boundary appears in both adjoining ranges.
        /// </summary>
        internal List<Element> GetElementsBetween(SelectionType selectionType, double? minX = null, double? minY = null, double? minZ = null, double? maxX = null, double? maxY = null, double? maxZ = null)
        {
            bool areMinNulls = minX is null && minY is null && minZ is null;
            bool areMaxNulls = maxX is null && maxY is null && maxZ is null;

            if (areMinNulls || areMaxNulls) { return new(); }
            double _minX = minX is not null ? minX.Value : ElementsBoundingBox.Min.X;
            double _minY = minY is not null ? minY.Value : ElementsBoundingBox.Min.Y;
            double _minZ = minZ is not null ? minZ.Value : ElementsBoundingBox.Min.Z;

            double _maxX = maxX is not null ? maxX.Value : ElementsBoundingBox.Max.X;
            double _maxY = maxY is not null ? maxY.Value : ElementsBoundingBox.Max.Y;
            double _maxZ = maxZ is not null ? maxZ.Value : ElementsBoundingBox.Max.Z;

            XYZ min = new(_minX, _minY, _minZ);
            XYZ max = new(_maxX, _maxY, _maxZ);

            BoundingBoxXYZ bb = new BoundingBoxXYZ()
            {
                Min = min,
                Max = max
            };

            ElementFilter ef = GetFilter(bb);
            FilteredElementCollector collector = GetCollector(selectionType);
            // SelectionType.None yields no collector, which is treated as an empty result.
            if (collector is null) { return new(); }

            List<Element> els;
            // GetFilter returns null for a degenerate outline, and then the range is empty, so
            // no elements are returned.
            if (ef is null)
            {
                return new();
            }
            else
            {
                // Element types and view-specific elements are excluded, so only placed model
                // elements are returned.
                els = collector.WhereElementIsNotElementType().WhereElementIsViewIndependent().WherePasses(ef).ToList();
            }

            // With a non-empty filter list, results are narrowed to those ids through a HashSet
            // for fast lookups; with an empty list, all matches are returned.
            if (ElementIdsToFilter is not null && ElementIdsToFilter.Count() > 0)
            {
                HashSet<ElementId> _elementIdsToFilterLookup = new HashSet<ElementId>(ElementIdsToFilter);
                return els.Where(p => _elementIdsToFilterLookup.Contains(p.Id)).ToList();
            }
            else
            {
                return els;
            }
        }

        /// <summary>
        /// Builds one filter per non-null object that GetFilter supports and combines them with OR,
        /// so an element matching any one of them passes.
        /// </summary>
        internal ElementFilter GetFilter(IEnumerable<object> objectsToFilterBy)
        {
            List<ElementFilter> filters = new();
            foreach (var obj in objectsToFilterBy)
            {
                if (obj is not null)
                {
                    ElementFilter ef = GetFilter(obj);
                    if (ef is not null)
                    {
                        filters.Add(ef);
                    }
                }
            }

            return new LogicalOrFilter(filters);
        }
        /// <summary>
        /// Chooses the Revit filter by the object's runtime type: box, category enum, Category,
        /// Solid or System.Type. Any other type, or an empty box, returns null.
        /// </summary>
        internal ElementFilter GetFilter(object objectToFilterBy)
        {
            if (objectToFilterBy is null) { return null; }
            ElementFilter ef = null;
            if (objectToFilterBy is BoundingBoxXYZ)
            {
                BoundingBoxXYZ bbox = (BoundingBoxXYZ)objectToFilterBy;
                Outline outline = new(bbox.Min, bbox.Max);
                // An empty outline, where min exceeds max on some axis, produces no filter.
                if (!outline.IsEmpty)
                {
                    // This filter tests intersection, not containment, so elements that cross the
                    // outline are included.
                    ef = new BoundingBoxIntersectsFilter(outline);
                }
            }
            else if (objectToFilterBy is BuiltInCategory)
            {
                BuiltInCategory bic = (BuiltInCategory)objectToFilterBy;
                ef = new ElementCategoryFilter(bic);
            }
            else if (objectToFilterBy is Category)
            {
                Category cat = (Category)objectToFilterBy;
                ef = new ElementCategoryFilter(cat.Id);
            }
            else if (objectToFilterBy is Solid)
            {
                Solid solid = (Solid)objectToFilterBy;
                ef = new ElementIntersectsSolidFilter(solid);
            }
            else if(objectToFilterBy is Type)
            {
                ef = new ElementClassFilter(objectToFilterBy as Type);
            }

            return ef;
        }

        /// <summary>
        /// Model collects from the whole document and View only from the active view.
        /// SpecificElements collects only from ElementIdsToFilter. None returns null, which every
        /// caller turns into an empty list.
        /// </summary>
        internal FilteredElementCollector GetCollector(SelectionType selectionType)
        {
            FilteredElementCollector collector = null;
            switch (selectionType)
            {
                case SelectionType.Model:
                    collector = new FilteredElementCollector(Doc);
                    break;

                case SelectionType.View:
                    collector = new FilteredElementCollector(Doc, Doc.ActiveView.Id);
                    break;

                case SelectionType.SpecificElements:
                    collector = new FilteredElementCollector(Doc, ElementIdsToFilter.ToList());
                    break;

                case SelectionType.None:
                    break;
            }

            return collector;
        }

        /// <summary>
        /// Groups grids by name and keeps the first grid in each group with its integer id,
        /// ordering the groups by name.
        /// </summary>
        private Dictionary<string, Tuple<Grid, int>> getGridMappings()
        {
            Dictionary<string, Tuple<Grid, int>> gridMappings = ElementSelections.GetElements(Doc, typeof(Grid))
                .OfType<Grid>()
                .GroupBy(p => p.Name)
                .OrderBy(p => p.Key)
                .ToDictionary(p => p.Key, p => new Tuple<Grid, int>(p.First(), p.First().Id.IntegerValue));

            return gridMappings;
        }

        /// <summary>
        /// Scans scope boxes in name order and keeps those whose view-independent bounding box
        /// intersects at least one id in ElementIdsToFilter. Keys are "name (id)", so scope boxes
        /// that share a name still get separate entries.
        /// </summary>
        private Dictionary<string, Tuple<Element, int>> getScopeBoxMappings()
        {
            Dictionary<string, Tuple<Element, int>> scopeBoxMappings = new();

            foreach (Element el in ElementSelections.GetElements(Doc, BuiltInCategory.OST_VolumeOfInterest).OrderBy(p => p.Name).ToList())
            {
                BoundingBoxXYZ bb = el.get_BoundingBox(null);
                if (GetElements(bb, SelectionType.Model).Any(p => ElementIdsToFilter.Contains(p.Id)))
                {
                    if (!scopeBoxMappings.ContainsKey(el.Name))
                        scopeBoxMappings.Add(el.Name + " (" + el.Id.IntegerValue.ToString() + ")", new(el, el.Id.IntegerValue));
                }
            }

            return scopeBoxMappings;
        }

        /// <summary>
        /// Like the coordinate overload, but the filter comes from a set of objects combined with
        /// OR, and a null filter gives an empty list.
        /// </summary>
        internal List<Element> GetElements(IEnumerable<object> objectsToFilterBy, SelectionType selectionType)
        {
            ElementFilter ef = GetFilter(objectsToFilterBy);
            if (ef is null) { return new(); }

            FilteredElementCollector collector = GetCollector(selectionType);
            if (collector is null) { return new(); }

            List<Element> els = collector.WhereElementIsNotElementType().WhereElementIsViewIndependent().WherePasses(ef).ToList();
            if (ElementIdsToFilter is not null && ElementIdsToFilter.Count() > 0)
            {
                HashSet<ElementId> _elementIdsToFilterLookup = new HashSet<ElementId>(ElementIdsToFilter);
                return els.Where(p => _elementIdsToFilterLookup.Contains(p.Id)).ToList();
            }
            else
            {
                return els;
            }
        }
        /// <summary>
        /// Single-object form: builds one filter from the object, then applies the same collector
        /// choice and id narrowing as the overloads above.
        /// </summary>
        internal List<Element> GetElements(object objectToFilterBy, SelectionType selectionType)
        {
            ElementFilter ef = GetFilter(objectToFilterBy);
            FilteredElementCollector collector = GetCollector(selectionType);
            if (collector is null) { return new(); }

            List<Element> els = collector.WhereElementIsNotElementType().WhereElementIsViewIndependent().WherePasses(ef).ToList();

            if (ElementIdsToFilter is not null && ElementIdsToFilter.Count() > 0)
            {
                HashSet<ElementId> _elementIdsToFilterLookup = new HashSet<ElementId>(ElementIdsToFilter);
                return els.Where(p => _elementIdsToFilterLookup.Contains(p.Id)).ToList();
            }
            else
            {
                return els;
            }
        }

        #region Parameters (Instance/Type)
        /// <summary>
        /// Spreads every pool item into (property, item) pairs and keeps only Revit parameters. It
        /// groups them by property object, so grouping depends on how that type defines equality.
        /// Each group becomes the set of distinct element ids carrying the property.
        /// </summary>
        private Dictionary<ItemProperty_Settings, HashSet<ElementId>> initializeParameterElementIdMappings()
        {
            return ElementPool.Objects                                                                                      //get all all element data
                .SelectMany(itemDataSet => itemDataSet.ItemProperties                                                       //get all item properties
                    .Select(itemProperty => new { itemProperty, itemDataSet }))                                             //create anon type to spread everything out
                .Where(x => x.itemProperty.IsRevitParameter)                                                                //get property support type that is parameters we're only getting revit parameters not calculated, not classed, and not customData
                .GroupBy(x => x.itemProperty)                                                                               //group by the item property
                .ToDictionary(x => new ItemProperty_Settings(x.Key), x => x.Select(y => (y.itemDataSet.Item as Element).Id).Distinct().ToHashSet());   //now lets create our mappings of itemid back to element id to be returned
        }
        /// <summary>
        /// Builds the map only when a fabrication containment, ductwork, hanger or pipework
        /// category is among the used categories; otherwise it returns an empty map.
        /// </summary>
        private Dictionary<ItemProperty_Settings, HashSet<ElementId>> initializeCustomDataMappings()
        {
            Dictionary<ItemProperty_Settings, HashSet<ElementId>> customCategoryParameterMappings = new();
            if (CategoryNameIds.Values.Any(p => p.Item1 == BuiltInCategory.OST_FabricationContainment || p.Item1 == BuiltInCategory.OST_FabricationDuctwork || p.Item1 == BuiltInCategory.OST_FabricationHangers || p.Item1 == BuiltInCategory.OST_FabricationPipework))
            {
                customCategoryParameterMappings = ElementPool.Objects
                    .SelectMany(itemDataSet => itemDataSet.ItemProperties.Select(itemProperty => new { itemProperty, itemDataSet }))
                    .Where(x => x.itemProperty.PropertySource == PropertySource.RevitCustomData)
                    .GroupBy(x => x.itemProperty)
                    .ToDictionary(x => new ItemProperty_Settings()
                    {
                        Key = x.Key.Key,
                        PropertyName = string.Format("{0}({1})", x.Key.PropertyName, (x.Key as ItemProperty_FabCustomData).CustomPartId),
                    }, x => x.Select(y => (y.itemDataSet.Item as Element).Id).Distinct().ToHashSet());   //now lets create our mappings of itemid back to element id to be returned
            }

            return customCategoryParameterMappings;
        }
        /// <summary>
        /// Reads each tracked property from the first fabrication element's data set and labels it
        /// with the name from fabPartPropertiesToTrack. Every key maps to the same HashSet object,
        /// which holds all fabrication element ids, instead of to a per-value subset.
        /// </summary>
        private Dictionary<ItemProperty_Settings, HashSet<ElementId>> initializeFabPartMappings()
        {
            Dictionary<ItemProperty_Settings, HashSet<ElementId>> fabDataMappings = new();
            if (FabricationElements.Count > 0)
            {
                ItemDataSet itemData = ElementPool.GetElementDataSet(FabricationElements.First());
                var fabElementIds = FabricationElements.Select(x => x.Id).ToHashSet();
                fabDataMappings = fabPartPropertiesToTrack
                    .Select(x => (itemData.GetProperty(x.Key), x.Value))                                    //get a bunch of anon data set so we can see that key and what it should be called in the ui
                    .ToDictionary(x => new ItemProperty_Settings() { Key = x.Item1.Key, PropertyName = x.Item2}, x => fabElementIds);      //create mappings so each key can have unique value but holds collection of elements they are a part of, in this case id's
            }

            return fabDataMappings;
        }
        /// <summary>
        /// Keeps properties whose source is BIMProHangerProperty. Null properties are skipped by
        /// the null-conditional check, and groups with a blank name are dropped. Each remaining
        /// property maps to the distinct ids of the elements that carry it.
        /// </summary>
        private Dictionary<ItemProperty_Settings, HashSet<ElementId>> initializeHangerDataElementIdMappings()
        {
            return ElementPool.Objects
                .SelectMany(itemDataSet => itemDataSet.ItemProperties.Select(itemProperty => new { itemProperty, itemDataSet }))
                .Where(x => x.itemProperty?.PropertySource == PropertySource.BIMProHangerProperty)
                .GroupBy(x => x.itemProperty)                                                                               //group by the item property
                .Where(x => !string.IsNullOrWhiteSpace(x.Key?.PropertyName))
                .ToDictionary(x => new ItemProperty_Settings(x.Key), x => x.Select(y => (y.itemDataSet.Item as Element).Id).Distinct().ToHashSet());   //now lets create our mappings of itemid back to element id to be returned
        }
        #endregion
        #endregion
    }
}
