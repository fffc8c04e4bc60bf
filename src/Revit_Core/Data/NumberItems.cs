/*
 * Assigns sequential item numbers (a prefix plus a zero-padded counter) to Revit elements chosen
 * through a numbering dialog, and can then place annotation tags on them. GetResult runs
 * numberItems inside a warning-suppression scope. numberItems repeats the dialog until the user
 * confirms a numbering run, picks elements, or cancels; an optional click-by-click mode sets the
 * numbering order. When group-similar is on, elements whose chosen field values match share a
 * number. Numbers are written in one transaction to a named parameter, or to the FpTagNumber GUID
 * parameter as a fallback, and to FabricationPart.ItemNumber. Tagging then goes through
 * SetAnnotationTag or SetDefaultTag into SetTagsBySelectionTagName, which lays tags out on a grid
 * from BuildGridFromDataModel. The lazily created ElementPool is shared by every
 * BIMProElement_Revit.Create call and selection filter.
 */
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media.TextFormatting;
using Autodesk.Revit.DB;
using Revit_Core.Commands;
using ViewFrames_Revit.Views;
using Dimensions_Revit;
using BradeLia.Revit.Utilities;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI.Selection;
using BradeLia.Revit.Application;
using Autodesk.Revit.DB.Electrical;
using static BradeLia.Data.KeyDefs.BIMPro;
using BradeLia.Logging;
using BradeLia.Revit.Controllers;
using BradeLia.Common.Enumerations;
using ObroLix.HELPERS;
using BradeLia.Common.Interfaces;
using ObroLix.HELPERS.Annotations;
using static ObroLix.HELPERS.Selections;
using System.Windows;
using ObroLix.HELPERS.Families;
using ObroLix.HELPERS.Creation;
using ObroLix.DrawingAndProductivity.DataModel;
using ObroLix.DrawingAndProductivity.UI;
using Autodesk.Revit.DB.Fabrication;
using Autodesk.Revit.DB.Structure;
using Tags.Model;

namespace Revit_Core.Data
{
    internal partial class NumberItems : IGetsRevitResult
    {
        /// <summary>
        /// Backing store for ElementPool; it stays null until the property is first read while Doc
        /// is non-null.
        /// </summary>
        private BIMProElementPool _elementPool;

        private UIApplication UIApp { get; }
        private UIDocument UIDoc { get; }
        private Document Doc { get; }
        /// <summary>
        /// Sentinel field name. When it is one of the chosen identity fields, a FabricationPart
        /// contributes all of its fabrication dimensions as "Name: Value" strings instead of a
        /// parameter lookup. Other elements fall through to a parameter lookup under this literal
        /// name.
        /// </summary>
        internal static string FabricationDimensions
        {
            get
            {
                return "(All Fabrication Part Dimensions)";
            }
        }

        /// <summary>
        /// Sentinel field name. When chosen, an element contributes the connector positions and
        /// areas built by GetDynamicHolesProperties instead of a parameter value.
        /// </summary>
        internal static string DynamicHoles
        {
            get
            {
                return "Dynamic Holes";
            }
        }

        /// <summary>
        /// Gets the element pool, creating it on first use.
        /// </summary>
        /// <value>The element pool.</value>
        internal BIMProElementPool ElementPool
        {
            // Created on first read and reused afterwards, so every BIMProElement_Revit.Create
            // call and filter in a session works against the same pool. If Doc is null, this
            // returns null and creates nothing.
            get
            {
                if(_elementPool == null && Doc != null)
                {
                    _elementPool = new BIMProElementPool(Doc, null);
                }
                return _elementPool;
            }
        }

        /// <summary>
        /// Entry point for IGetsRevitResult. It reports Succeeded whenever numberItems returns,
        /// including when the user closes the dialog or the numbering transaction is rolled back.
        /// </summary>
        public Result GetResult()
        {
            return runItemNumber();
        }
        public NumberItems(UIApplication uiApp, UIDocument uiDoc)
        {
            UIApp = uiApp;
            UIDoc = uiDoc;
            // Doc is taken from uiDoc, so uiDoc must not be null. UIApp, UIDoc and Doc are fixed
            // for the life of the instance.
            Doc = UIDoc.Document;
        }

        private Result runItemNumber()
        {

            // The disposable returned here spans the whole session: dialogs, picking, the
            // numbering transaction and the tagging transactions. It is disposed when numberItems
            // returns or throws.
            using (WarningSuppressions.SuppressDuplicateValueWarning(UIApp))
            {
                numberItems(UIDoc);
            }

            return Result.Succeeded;
        }


        /// <summary>
        /// Utility method to extract the geometry from an element.
        /// </summary>
        /// <param name="element">The element to examine.</param>
        /// <returns>The geometry object.</returns>
        internal static GeometryElement ExtractGeometry(Element element)
        {
            // No View is set on these options, so the geometry is the element's model geometry at
            // fine detail, including objects that are not visible.
            var o = new Options();
            o.IncludeNonVisibleObjects = true;
            o.DetailLevel = ViewDetailLevel.Fine; // Just being explicit
            return element.get_Geometry(o);
        }

        /// <summary>
        /// Returns the first geometry instance in the geometry element, or null if there is none.
        /// </summary>
        /// <param name="geometryElement">The geometry element to search.</param>
        /// <returns>The first geometry instance or null if it doesn't exist.</returns>
        internal static GeometryInstance ExtractGeometryInstance(GeometryElement geometryElement)
        {
            return extractFirst<GeometryInstance>(geometryElement);
        }

        /// <summary>
        /// Builds a flat string list with four entries per curve connector: the local X, Y and Z
        /// (rounded to 5 decimals) and then the connector area. Entries are sorted by X, then Y, so
        /// two parts with the same hole layout produce equal lists wherever they are placed.
        /// Hangers, elements without a GeometryInstance and elements without curve connectors all
        /// yield an empty list.
        /// </summary>
        private static List<string> GetDynamicHolesProperties(BIMProElement_Revit bimProObject, Document doc)
        {
            if(bimProObject.FormType == FormType.Hanger)
            {
                return new List<string>();
            }

            // The wrapper's Id is a string and must parse as an Int32. Convert.ToInt32 throws on
            // anything else.
            var element = doc.GetElement(new ElementId(Convert.ToInt32(bimProObject.Id)));

            // Need to get the instance transform
            var geometryElement = ExtractGeometry(element);
            var geometryInstance = ExtractGeometryInstance(geometryElement);
            // Without an instance there is no transform to localise the points, so the element
            // contributes no hole data.
            if(geometryInstance == null)
            {
                return new List<string>();
            }
            var instanceTransform = geometryInstance.Transform;
            var instanceOrigin = instanceTransform.Origin;

            Dictionary<XYZ, double> points = new Dictionary<XYZ, double>();

            foreach(var connector in bimProObject.ConnectorDatas)
            {
                if(connector.RevitConnectorType == RevitConnectorType.Curve)
                {
                    var p = new XYZ((double)connector.VectorCoordinate.X, (double)connector.VectorCoordinate.Y, (double)connector.VectorCoordinate.Z);
                    // Maps the world point into the instance's local frame. Example: with no
                    // rotation and origin (10,0,0), a connector at (12,3,0) becomes (2,3,0).
                    var localP = instanceTransform.Inverse.OfPoint(p);
                    // Applying the inverse transform to the instance's own origin gives the local
                    // origin (0,0,0). The subtraction therefore leaves the local point itself,
                    // which stays the same however the instance is moved.
                    var localO = instanceTransform.Inverse.OfPoint(instanceOrigin);
                    var deltaP = localP - localO;

                    // Rounding to 5 decimals (2.1234567 becomes 2.12346) removes floating-point
                    // noise, so matching layouts yield matching keys and strings.
                    points.Add(new XYZ(Math.Round(deltaP.X, 5), Math.Round(deltaP.Y, 5), Math.Round(deltaP.Z, 5)), connector.Area);
                }
            }

            if(points.Count == 0)
            {
                return new List<string>();
            }
            
            // Sorting makes the output independent of connector enumeration order. Z is not a sort
            // key, so points that share X and Y keep their prior relative order.
            points = points.OrderBy(obj => obj.Key.X).ThenBy(obj => obj.Key.Y).ToDictionary(obj => obj.Key, obj => obj.Value);

            List<string> props = new List<string>();

            foreach(var p in points)
            {
                // The values are formatted with the current culture's ToString, so the decimal
                // separator follows the session culture.
                props.Add(p.Key.X.ToString());
                props.Add(p.Key.Y.ToString());
                props.Add(p.Key.Z.ToString());
                props.Add(p.Value.ToString());
            }

            return props;
        }

        /// <summary>
        /// Resolves the dialog's item ids, in the given order, to Revit elements through the local
        /// storage map. An id missing from storage throws KeyNotFoundException. Null entries and
        /// items that are not Elements are skipped.
        /// </summary>
        private List<Element> GetFilteredSelectionList(List<string> Ids, Dictionary<string, ItemTagPropInfo> storage)
        {
            var filteredSelectionList = new List<Element>();
            foreach(var id in Ids)
            {
                var dataItem = storage[id];
                if(dataItem != null)
                {
                    if(dataItem.Item != null)
                    {
                        if(dataItem.Item is Element)
                        {
                            filteredSelectionList.Add(dataItem.Item as Element);
                        }
                    }
                }
            }

            return filteredSelectionList;
        }

        /// <summary>
        /// Builds a list of field values for every candidate, in fieldNames order. It then takes
        /// out the entry whose Id equals the picked id and returns the ids of all remaining
        /// candidates whose values form the same set. The comparison ignores order and repeats:
        /// ["A","2"] matches ["2","A","2"]. If Id matches no candidate, the target set is empty, so
        /// only candidates that contributed no values match.
        /// </summary>
        private List<ElementId> FindSame(string Id, List<BIMProElement_Revit> initialFabProObjects, List<string> fieldNames)
        {
            //tieup param with element
            var interimList = new Dictionary<BIMProElement_Revit, List<string>>();
            foreach(var bimProObject in initialFabProObjects)
            {
                List<string> praramsValue = new List<string>();
                foreach(var fieldName in fieldNames)
                {
                    // Hole data replaces the parameter lookup for this field, and continue skips
                    // the lookup under the sentinel name.
                    if(fieldName == DynamicHoles)
                    {
                        var holesProps = GetDynamicHolesProperties(bimProObject, this.Doc);
                        if(holesProps.Count != 0)
                        {
                            praramsValue.AddRange(holesProps);
                        }
                        continue;
                    }

                    // For a non-fabrication element the cast fails and control falls through to a
                    // parameter lookup under the sentinel name.
                    if(fieldName == FabricationDimensions)
                    {
                        var fabPart = bimProObject.Element as FabricationPart;
                        if(fabPart != null)
                        {
                            var dimValues = new List<string>();
                            foreach(var dim in fabPart.GetDimensions())
                            {
                                var dimModel = DimensionModel_Revit.Create(fabPart, dim);
                                if(dimModel != null)
                                {
                                    dimValues.Add(dimModel.Name + ": " + dimModel.Value?.ToString());
                                }
                            }
                            praramsValue.AddRange(dimValues);
                            continue;
                        }
                    }

                    // LookupParameter matches by name. A missing parameter, or one without a
                    // value, adds nothing instead of a placeholder, so two elements that lack a
                    // field still compare equal on it.
                    var rvtParamField = bimProObject?.Element?.LookupParameter(fieldName);
                    if(rvtParamField != null && rvtParamField.HasValue)
                    {
                        //Is this a string or a value
                        switch(rvtParamField.StorageType)
                        {
                            case StorageType.ElementId:
                                var elementId = rvtParamField.AsElementId();
                                praramsValue.Add(elementId.ToString());
                                break;
                            case StorageType.String:
                                string stringValue = rvtParamField.AsString();
                                praramsValue.Add(stringValue);
                                break;
                            case StorageType.Double:
                                double doubleValue = rvtParamField.AsDouble();
                                praramsValue.Add(doubleValue.ToString());
                                break;
                            case StorageType.Integer:
                                int integerValue = rvtParamField.AsInteger();
                                praramsValue.Add(integerValue.ToString());
                                break;
                        }
                    }

                }
                // If the same wrapper is met again, its values are appended to the existing entry
                // instead of Add throwing on a duplicate key.
                if(interimList.ContainsKey(bimProObject))
                {
                    interimList[bimProObject].AddRange(praramsValue);
                }
                else
                {
                    interimList.Add(bimProObject, praramsValue);
                }
            }

            var targetParamValues = new List<string>();
            // The target's own entry is removed so it is never returned as its own match. The
            // break right after the Remove stops enumerating the dictionary once it has been
            // changed.
            foreach(var pair in interimList)
            {
                if(pair.Key.Id == Id)
                {
                    targetParamValues = pair.Value;
                    interimList.Remove(pair.Key);
                    break;
                }
            }

            var targetList = new List<ElementId>();
            foreach(var pair in interimList)
            {
                var set1 = new HashSet<string>(targetParamValues);
                if(set1.SetEquals(pair.Value))
                {
                    // Candidate Ids must parse as Int32 to build the ElementId.
                    int id = Convert.ToInt32(pair.Key.Id);
                    targetList.Add(new ElementId(id));
                }

            }
            return targetList;
        }

        /// <summary>
        /// Wraps a multi-pick with the given filter and returns a status code. 2 means the user
        /// finished (with an empty list if nothing was picked), 1 means the user cancelled, and 0
        /// means any other failure. selectionElements is assigned on every path and is empty on
        /// every path except a successful finish.
        /// </summary>
        private int SelectionMode(BIMProElementFilter _filter, out List<Element> selectionElements)
        {
            
            var previouseSelectionIds = UIDoc.Selection.GetElementIds();
            try
            {
                // Pick objects using the ISelectionFilter
                var items = UIDoc.Selection.PickObjects(Autodesk.Revit.UI.Selection.ObjectType.Element, _filter, "Select items and click Finish.");
                if(!items.Any())
                {
                    selectionElements = new List<Element>();
                    return 2;
                }

                selectionElements = items.Select(i => Doc.GetElement(i)).ToList();
                return 2;
            }
            catch(Autodesk.Revit.Exceptions.OperationCanceledException)
            {
                selectionElements = new List<Element>();
                return 1;
            }
            catch(Exception ex)
            {
                selectionElements = new List<Element>();
                return 0;
            }
        }

        /// <summary>
        /// Sizes the tag layout grid. The cell width and height are the largest scaled width and
        /// height, at the view scale, among family symbols whose full name is in tagNames, each
        /// padded by 0.05. The grid is centred on the merged bounding box of the elements. Example:
        /// a tag that scales to 0.30 wide and 0.10 high gives cells of 0.35 by 0.15. If no symbol
        /// matches, both sizes stay at 0.05.
        /// </summary>
        private BIMProViewGrid BuildGridFromDataModel(List<Element> elements, string tagName, View ActiveView)
        {
            // get_BoundingBox(null) gives the model-space box of each element, independent of any
            // view.
            var extents = GeometryUtils.MergeBBoxes(elements.Select(x => x.get_BoundingBox(null)));
            var tagNames = new HashSet<string>();
            tagNames.Add(tagName);

            List<FamilySymbolSize> tags = new FilteredElementCollector(Doc).OfClass(typeof(FamilySymbol))
                .Cast<FamilySymbol>()
                .Where(p => tagNames.Contains(BIMProFamilyName.GetFullName(p.FamilyName, p.Name)))
                .Select(p => new FamilySymbolSize(p)).ToList();


            double maxTagHeight = 0;
            double maxTagWidth = 0;
            foreach(var fs in tags)
            {
                var testHeight = fs.GetScaledHeight(ActiveView.Scale);
                if(testHeight > maxTagHeight)
                {
                    maxTagHeight = testHeight;
                }
                var testWidth = fs.GetScaledWidth(ActiveView.Scale);
                if(testWidth > maxTagWidth)
                {
                    maxTagWidth = testWidth;
                }
            }

            maxTagHeight = maxTagHeight + 0.05;
            maxTagWidth = maxTagWidth + 0.05;

            var grid = new BIMProViewGrid(ActiveView, GeometryUtils.GetBBoxCenter(extents), maxTagWidth, maxTagHeight);

            // Elements for which Create returns null are dropped, so the grid holds only elements
            // the pool can wrap.
            var bimProElements = elements.Select(x => BIMProElement_Revit.Create(x, ElementPool)).Where(p => p != null).ToList();

            grid.AssignContents(bimProElements);

            return grid;
        }

        /// <summary>
        /// Places tags of the given symbol on the elements in the active view, in its own
        /// transaction. The layout is a grid with leaders, elbows, gaps and overlap avoidance. An
        /// unlocked 3D view is first renamed when GetNextValidViewName returns a different name,
        /// then orientation-locked, and the document is regenerated before the grid is built. Any
        /// exception leaves without committing; disposing the started transaction then rolls back
        /// the view lock and the tags together.
        /// </summary>
        public void SetTagsBySelectionTagName(List<Element> elements, FamilySymbol tagSymbol)
        {
            var view = UIApp?.ActiveUIDocument?.ActiveView;
            var uiDoc = UIApp?.ActiveUIDocument;

            var bimProElements = elements.Select(x => BIMProElement_Revit.Create(x, ElementPool)).Where(p => p != null).ToList();

            var locked = (view is View3D || view is ViewSection || view is ViewPlan);

            using(var tx = new Transaction(Doc, "Seting Tags after numbering"))
            {
                tx.Start();
                try
                {
                    if(view is View3D View3D && !View3D.IsLocked)
                    {
                        string safeName = ViewUtils.GetNextValidViewName(
                    uiDoc.Document,
                    View3D.Name);

                        if(!safeName.Equals(View3D.Name))
                        {
                            View3D.Name = safeName;
                        }

                        View3D.SaveOrientationAndLock();
                        uiDoc.Document.Regenerate();
                    }

                    // The actual grid only has to be as big as required (and no.
                    // of elements will always be the same).
                    var grid = BuildGridFromDataModel(elements, tagSymbol.FamilyName + ": " + tagSymbol.Name, view);
                    // Tags are placed only when the grid exists and at least one element wrapped
                    // successfully; otherwise the transaction commits with only the view changes.
                    if(grid != null)
                    {
                        if(bimProElements.Count > 0)
                        {
                            QuickTagRule quickTagRule = new QuickTagRule()
                            {
                                AddLeader = true,
                                AddLeaderElbow = true,
                                AddLeaderGap = true,
                                TagName = tagSymbol.Name,
                                AnnotationPlacementType = AnnotationPlacementType.AvoidOverlaps
                            };

                            TagUtils.AddQuickTagNodeTags(bimProElements, grid, tagSymbol, quickTagRule);
                        }
                    }

                    tx.Commit();
                }
                catch(Exception)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// a method to be used to set users selected annotation tag to the selected elements
        /// </summary>
        /// <param name="elements">List of Selected Elements</param>
        /// <param name="targetAnnotationTagName">Target Annotation tag getting used for adding with the selected elements</param>
        private void SetAnnotationTag(List<Element> elements, string targetAnnotationTagName)
        {
            // Maps each element's category to its tag category through ElementTagCategoryMappings,
            // and collects every tag type in those categories. It picks the first whose FamilyName
            // equals the requested name, maps that tag's category back to an element category, and
            // tags only the elements in it. The value -1 cast to BuiltInCategory marks "no
            // matching tag type", and in that case nothing is tagged.
            var uniqueBuiltInCategories = new HashSet<BuiltInCategory>(
            elements.Where(x => x.Category != null)

             .Select(x => (BuiltInCategory)x?.Category?.Id?.IntegerValue)
            .Where(x => TagUtils.ElementTagCategoryMappings.ContainsKey(x))
            .Select(x => TagUtils.ElementTagCategoryMappings[x])
            );

            var famSymbols = new List<FamilySymbol>();

            foreach(var item in uniqueBuiltInCategories)
            {
                var ss = new FilteredElementCollector(Doc).
                        OfClass(typeof(FamilySymbol)).OfCategory(item)
                        .Cast<FamilySymbol>().ToList();
                famSymbols.AddRange(ss);
            }


            // Matching is on the family name only. When a family has several types, the first one
            // in collector order is used.
            var targetFamilySymbolForAnnoTag = famSymbols.Where(item => item.FamilyName == targetAnnotationTagName)
                    .Select(pair => pair).FirstOrDefault();


            // The reverse lookup in TagElementCategoryMappings throws KeyNotFoundException if the
            // tag's category has no entry there.
            BuiltInCategory builtInCategoryTag =
                targetFamilySymbolForAnnoTag is null ||
                targetFamilySymbolForAnnoTag.Category is null ||
                targetFamilySymbolForAnnoTag.Category.Id is null
                ? (BuiltInCategory)(-1)
                : (BuiltInCategory)TagUtils.TagElementCategoryMappings[(BuiltInCategory)targetFamilySymbolForAnnoTag.Category.Id.IntegerValue];
            var elementsFount = builtInCategoryTag == (BuiltInCategory)(-1) ? new List<Element>() : elements.Where(x => x.Category != null && builtInCategoryTag == (BuiltInCategory)x.Category.Id.IntegerValue).Select(x => x).ToList();

            if(elementsFount.Count > 0 && builtInCategoryTag != (BuiltInCategory)(-1))
            {
                SetTagsBySelectionTagName(elementsFount, targetFamilySymbolForAnnoTag);
            }
        }

        /// <summary>
        /// a method to be used to set default tag to the selected elements
        /// </summary>
        /// <param name="elements">List of Selected Elements</param>
        private void SetDefaultTag(List<Element> elements)
        {
            // For each tag category derived from the elements' categories, uses the document's
            // default tag type, if one is set. Each such tag is placed on the elements of the
            // matching element category, one SetTagsBySelectionTagName transaction per category.
            // Categories whose default id is -1, or whose default is not among the collected
            // symbols, are skipped.
            var uniqueBuiltInCategories = new HashSet<BuiltInCategory>(
                                    elements.Where(x => x.Category != null)
                                    .Select(x => (BuiltInCategory)x?.Category?.Id?.IntegerValue)
                    .Where(x => TagUtils.ElementTagCategoryMappings.ContainsKey(x))
                    .Select(x => TagUtils.ElementTagCategoryMappings[x])
                );

            var famSymbols = new List<FamilySymbol>();

            foreach(var item in uniqueBuiltInCategories)
            {
                var ss = new FilteredElementCollector(Doc).
                        OfClass(typeof(FamilySymbol)).OfCategory(item)
                        .Cast<FamilySymbol>().ToList();
                famSymbols.AddRange(ss);
            }

            foreach(var categoryIndex in uniqueBuiltInCategories)
            {
                // GetDefaultFamilyTypeId returns an id with IntegerValue -1 when the category has
                // no default type, and the next check relies on that.
                var defaultCategoryId = Doc.GetDefaultFamilyTypeId(new ElementId(categoryIndex));
                if(defaultCategoryId.IntegerValue != -1)
                {
                    var symbol = famSymbols.FirstOrDefault(x => x.Id == defaultCategoryId);
                    if(symbol != null)
                    {
                        BuiltInCategory elementsCategory = TagUtils.TagElementCategoryMappings[(BuiltInCategory)symbol.Category.Id.IntegerValue];

                        // IsValidObject drops elements whose managed handle is no longer valid,
                        // for example after an earlier transaction in this method changed the
                        // document.
                        var elementsFount = elements.Where(x => x.Category != null && x.IsValidObject && x.Category.Id.IntegerValue == (int)elementsCategory).Select(x => x).ToList();
                        if(elementsFount.Count > 0)
                        {
                            SetTagsBySelectionTagName(elementsFount, symbol);
                        }
                    }
                }

            }
        }


        /// <summary>
        /// Runs the whole session. The outer loop shows the dialog until the user confirms,
        /// cancels, or aborts from the option bar. An optional ordered-pick phase then runs.
        /// Finally one transaction writes the numbers and tagging follows. State carried between
        /// dialog passes (localStorage, filter fields and the two structures) is read back from the
        /// dialog's model after each pass and fed into the next model.
        /// </summary>
        private void numberItems(UIDocument uiDoc)
        {
            // isRepeat reopens the dialog. isCanceled is toggled when option-bar choice 1 ends
            // ordered picking. isCanceledByUser keeps the current data model for the next pass
            // instead of rebuilding it. flagItemListUpdate (option-bar choice 2) ends the session
            // without numbering anything.
            var isRepeat = false;
            var isCanceled = false;
            var isCanceledByUser = false;
            var flagItemListUpdate = false;

            var itemList = new List<BIMProElement_Revit>();
            var myOptionBar = new SelectionOrderOptionBar(
                        "Use this if you want to number the remaining items automatically",
                        "Cancel Numbering functionality without numbering items");

            List<Element> focusedElmasList = null;
            List<Element> previouslySelectedItems = uiDoc.Selection.GetElementIds().Select(id => uiDoc.Document.GetElement(id)).ToList();
            // Every element visible to a collector on the active view is captured once, before the
            // loop, and passed to each rebuilt data model.
            List<Element> allItems = new FilteredElementCollector(uiDoc.Document, uiDoc.Document.ActiveView.Id).Cast<Element>().ToList();

            NumberItemsDataModel_Revit nItemsRvt_DataModel = new NumberItemsDataModel_Revit();

            Dictionary<string, ItemTagPropInfo> localStorage = new Dictionary<string, ItemTagPropInfo>();
            List<FilterFieldWithSource> currentViewFilterFields = new List<FilterFieldWithSource>();
            List<ItemStructure> itemListStructure = null;
            List<ItemStructure> activeViewListStructure = null;

            do
            {
                //create repeat usage variables
                isRepeat = false;
                //Initialize NumberItemsDataModelRVT the first run through Otherwise update it.
                if(!isCanceledByUser)
                {
                    // The model is rebuilt from the carried-over state on each pass, except right
                    // after a cancelled pick, when the previous model is reused as it stands.
                    nItemsRvt_DataModel = new NumberItemsDataModel_Revit(uiDoc.Document, previouslySelectedItems, allItems, localStorage, currentViewFilterFields, itemListStructure, activeViewListStructure);
                }

                // init data
                RunItemNumberingDlg numberItemsDlg = new RunItemNumberingDlg(nItemsRvt_DataModel);
                numberItemsDlg.ShowDialog();
                isCanceledByUser = false;
                //return out if not good dialog
                if(numberItemsDlg.DialogResult != true || numberItemsDlg.NumberItemsDataModel.Settings == null)
                    return;

                //pull items that may have been added out of dialog or setting it if it's the first run through.
                localStorage = ((NumberItemsDataModel_Revit)numberItemsDlg.NumberItemsDataModel).ActiveViewLocalStorage;
                currentViewFilterFields = ((NumberItemsDataModel_Revit)numberItemsDlg.NumberItemsDataModel).ActiveViewFilterFields;
                itemListStructure = ((NumberItemsDataModel_Revit)numberItemsDlg.NumberItemsDataModel).SelectionViewStructure;
                activeViewListStructure = ((NumberItemsDataModel_Revit)numberItemsDlg.NumberItemsDataModel).ActiveViewStructure;

                //check to see if tags are to be addded.
                bool tagType = false;
                //verify if annotated tag selected
                if(numberItemsDlg.NumberItemsDataModel.AnnotateTagsFlag && numberItemsDlg.NumberItemsDataModel.AnnotateTags_Bool)
                {
                    tagType = !(nItemsRvt_DataModel.TargetAnnotationTag is null);
                }

                //go to selection mode
                if(numberItemsDlg.FlagSelectionIcon)
                {
                    uiDoc.Selection.SetElementIds(new List<ElementId>());//clear selection


                    var filter = new BIMProElementFilter(ElementPool);
                    List<Element> Items;
                    var status = SelectionMode(filter, out Items);
                    //check to see if selction mode is to be continued
                    switch(status)
                    {
                        case 0:
                            {
                                return;
                            }
                        case 1:
                            // setting back last selection if userinput is cancelled
                            uiDoc.Selection.SetElementIds(previouslySelectedItems.Select(x => x.Id).ToList());
                            // setting flag to check if selection mode is to be repeated
                            isCanceledByUser = true;
                            break;
                        case 2:
                            previouslySelectedItems = Items;
                            // set the selections to the selected items
                            uiDoc.Selection.SetElementIds(Items.Select(x => x.Id).ToList());
                            break;

                    }
                    isRepeat = true;
                    flagItemListUpdate = false;
                }
                else
                {
                    //use the previously selected items and apply settings.
                    focusedElmasList = GetFilteredSelectionList(nItemsRvt_DataModel.GetIds(nItemsRvt_DataModel.ItemsListStructure), nItemsRvt_DataModel.LocalStorage);

                    itemList = focusedElmasList
                        .Select(e => BIMProElement_Revit.Create(e, ElementPool))
                        .ToList();

                    //checking if multiple selection order is used or not
                    if(nItemsRvt_DataModel.Settings.SelectionOrder)
                    {

                        RibbonController.ShowOptionsBar(myOptionBar);

                        List<ElementId> selectedItemsIds = new List<ElementId>();

                        //--------------------------visiblility isolate all elements and multiselect function ------------------------------

                        //checking for similar pieces before going to multiple selection mode
                        ViewController viewCtrl = new ViewController(UIDoc);
                        viewCtrl.VisibilityIsolate(focusedElmasList, true);

                        BIMProElementFilter _filter = new BIMProElementFilter(ElementPool);
                        do
                        {
                            try
                            {
                                // With group-similar on and at least one field, a click also pulls
                                // in every element whose field-value set matches the clicked one
                                // (via FindSame), and clicking an already picked element removes
                                // that whole group.
                                if(nItemsRvt_DataModel.Settings.GroupSimilar && nItemsRvt_DataModel.Settings.Fields.Count > 0)
                                {
                                    var pickedSameItems = uiDoc.Selection.PickObject(Autodesk.Revit.UI.Selection.ObjectType.Element, _filter);

                                    if(selectedItemsIds.Contains(pickedSameItems.ElementId))
                                    {
                                        var sameItems = FindSame(pickedSameItems.ElementId.ToString(), itemList,
                                       numberItemsDlg.NumberItemsDataModel.Settings.Fields.Select(x => x.Name).ToList());

                                        sameItems.Add(pickedSameItems.ElementId);

                                        selectedItemsIds = selectedItemsIds.Except(sameItems).ToList();

                                        foreach(var groupItemId in sameItems)
                                        {
                                            viewCtrl.ResetVisibilityGhostElement(groupItemId);
                                        }
                                    }
                                    else
                                    {
                                        var sameItems = FindSame(pickedSameItems.ElementId.ToString(), itemList, numberItemsDlg.NumberItemsDataModel.Settings.Fields.Select(x => x.Name).ToList());
                                        // The clicked element goes first, so it precedes its
                                        // matches in the numbering order.
                                        sameItems.Insert(0, pickedSameItems.ElementId);
                                        selectedItemsIds.AddRange(sameItems);
                                        // Distinct keeps the first occurrence of each id, so the
                                        // existing order is kept when a group overlaps earlier
                                        // picks.
                                        selectedItemsIds = selectedItemsIds.Distinct().ToList();
                                        viewCtrl.VisibilityGhostElement(sameItems);
                                    }

                                }
                                else
                                {
                                    var pickedItems = uiDoc.Selection.PickObject(Autodesk.Revit.UI.Selection.ObjectType.Element, _filter).ElementId;
                                    if(selectedItemsIds.Contains(pickedItems))
                                    {
                                        selectedItemsIds.Remove(pickedItems);
                                        viewCtrl.ResetVisibilityGhostElement(pickedItems);
                                    }
                                    else
                                    {
                                        selectedItemsIds.Add(pickedItems);
                                        viewCtrl.VisibilityGhostElement(new List<ElementId> { pickedItems });
                                    }
                                }
                            }
                            catch(Autodesk.Revit.Exceptions.OperationCanceledException)
                            {
                                // Esc ends picking and marks a repeat. The code below then hides
                                // the option bar, restores the selection and reopens the dialog
                                // with the current model.
                                isRepeat = true;
                                break;
                            }
                            catch(Exception)
                            {
                                // Any other exception from picking is read through the option
                                // bar's flag. Choice 1 appends every focused element not yet
                                // picked, in focused-list order, and ends the loop. Choice 2 ends
                                // both loops and skips numbering. Other values keep picking.
                                var cancelorder = myOptionBar.flag;
                                switch(cancelorder)
                                {
                                    case 1:
                                        foreach(var item in focusedElmasList)
                                        {
                                            if(!selectedItemsIds.Contains(item.Id))
                                                selectedItemsIds.Add(item.Id);
                                        }
                                        isCanceled = !isCanceled;
                                        break;
                                    case 2:
                                        flagItemListUpdate = true;
                                        break;
                                }
                            }
                        } while(selectedItemsIds.Count != focusedElmasList.Count && !isCanceled && !flagItemListUpdate);

                        // Isolation and ghosting are cleared on every exit path before anything
                        // else runs.
                        viewCtrl.ResetAll();

                        if(!flagItemListUpdate)
                        {
                            // The numbering list is replaced by the picks, in click order.
                            if(!isRepeat)
                                itemList = selectedItemsIds.Select(x => uiDoc.Document.GetElement(x)).Select(e => BIMProElement_Revit.Create(e, ElementPool)).ToList();
                            else
                            {
                                RibbonController.HideOptionsBar();
                                uiDoc.Selection.SetElementIds(focusedElmasList.Select(e => e.Id).ToList());//set back the last used selection
                                isCanceledByUser = true;
                            }
                        }
                    }
                }

            //check repeat condition;
            } while(isRepeat == true && flagItemListUpdate == false);

            RibbonController.HideOptionsBar();

            // An option-bar abort skips numbering and tagging entirely.
            if(!flagItemListUpdate)
            {
                // go ahead and number items
                ObroLix.BRADELIA.WPF.ProgressForm PF;
                int extraIterations = 0;
                // The progress form is created with 3 instead of 2 exactly when the same three
                // flags later enable the tagging step.
                if(nItemsRvt_DataModel.NumberOfSelectedItems_Bool && nItemsRvt_DataModel.AnnotateTagsFlag && nItemsRvt_DataModel.AnnotateTags_Bool)
                {
                    PF = new ObroLix.BRADELIA.WPF.ProgressForm("BIMPro Items Numbering", "Preparing objects for numbering" + Environment.NewLine, 3, false, true, true);
                }
                else
                {
                    PF = new ObroLix.BRADELIA.WPF.ProgressForm("BIMPro Items Numbering", "Preparing objects for numbering" + Environment.NewLine, 2, false, true, true);
                }

                using(PF)
                {
                    using(Transaction trans = new Transaction(uiDoc.Document, "Number Items"))
                    {
                        trans.Start();
                        try
                        {
                            string inputPrefix = nItemsRvt_DataModel.Settings.Prefix;
                            string startingValue = nItemsRvt_DataModel.Settings.StartingNumber;
                            // The starting number must parse as an int; if not, the exception is
                            // caught below and the transaction is rolled back. Its length sets the
                            // zero padding: "007" with prefix "P-" gives P-007, P-008, and so on.
                            // A number that outgrows the width simply gets longer, so 999 is
                            // followed by 1000.
                            int runningNum = int.Parse(startingValue);
                            int lengthVal = startingValue.Length;

                            List<string> identityFields = new List<string>();

                            List<string> commonFields;

                            Dictionary<BIMProElement_Revit, List<string>> interimList = new Dictionary<BIMProElement_Revit, List<string>>();

                            foreach(var item in nItemsRvt_DataModel.Settings.Fields)
                            {
                                identityFields.Add(item.Name);
                            }



                            // Builds each element's identity values in the order of the chosen
                            // fields. The group-similar step compares these lists as ordered
                            // sequences.
                            foreach(BIMProElement_Revit bimProObject in itemList)
                            {
                                commonFields = new List<string>();
                                foreach(var identityField in identityFields)
                                {
                                    if(identityField == FabricationDimensions)
                                    {
                                        var fabPart = bimProObject.Element as FabricationPart;
                                        if(fabPart != null)
                                        {
                                            var dimValues = new List<string>();
                                            var dims = fabPart.GetDimensions();
                                            foreach(var dim in dims)
                                            {
                                                var dimModel = DimensionModel_Revit.Create(fabPart, dim);
                                                if(dimModel != null)
                                                {
                                                    dimValues.Add(dimModel.Name + ": " + dimModel.Value);
                                                }
                                            }
                                            commonFields.AddRange(dimValues);
                                            continue;
                                        }
                                    }

                                    if(identityField == DynamicHoles)
                                    {
                                        var holesProps = GetDynamicHolesProperties(bimProObject, this.Doc);
                                        if(holesProps.Count != 0)
                                        {
                                            commonFields.AddRange(holesProps);
                                        }
                                    }

                                    var rvtParamField = bimProObject?.Element?.LookupParameter(identityField);
                                    if(rvtParamField != null && rvtParamField.HasValue)
                                    {
                                        //Is this a string or a value
                                        switch(rvtParamField.StorageType)
                                        {
                                            case StorageType.ElementId:
                                                var elementId = rvtParamField.AsElementId();
                                                commonFields.Add(elementId.ToString());
                                                break;
                                            case StorageType.String:
                                                string stringValue = rvtParamField.AsString();
                                                commonFields.Add(stringValue);
                                                break;
                                            case StorageType.Double:
                                                double doubleValue = rvtParamField.AsDouble();
                                                commonFields.Add(doubleValue.ToString());
                                                break;
                                            case StorageType.Integer:
                                                int integerValue = rvtParamField.AsInteger();
                                                commonFields.Add(integerValue.ToString());
                                                break;

                                        }
                                    }
                                }
                                if(interimList.ContainsKey(bimProObject))
                                {
                                    interimList[bimProObject].AddRange(commonFields);
                                }
                                else
                                {
                                    interimList.Add(bimProObject, commonFields);
                                }

                            }

                            PF.SetMessage("Numbering of elements");
                            PF.Increment();

                            Parameter targetParam = null;
                            // Each new distinct value sequence, in interimList enumeration order,
                            // gets the next number, and every not-yet-numbered entry with that
                            // exact sequence shares it. Example: values A, B, A get 001, 002, 001.
                            // An entry already numbered as part of an earlier group finds nothing
                            // left to number, so the counter does not advance for it.
                            if(nItemsRvt_DataModel.Settings.GroupSimilar && identityFields.Count > 0)
                            {
                                var _numbered = new List<BIMProElement_Revit>();
                                foreach(var _pair in interimList)
                                {
                                    var similarItems = interimList.Where(p => !_numbered.Contains(p.Key) && _pair.Value.SequenceEqual(p.Value)).Select(p => p.Key).ToList();
                                    if(similarItems.Count > 0)
                                    {
                                        foreach(var item in similarItems)
                                        {
                                            // The first parameter with the target name wins. If
                                            // there is none, the FpTagNumber shared parameter is
                                            // used. Read-only or missing parameters are skipped
                                            // silently, while a FabricationPart always gets its
                                            // ItemNumber set.
                                            var itemParams = item.Element.GetParameters(nItemsRvt_DataModel.TargetParameter.Name);
                                            if(itemParams == null || itemParams.Count == 0)
                                            {
                                                targetParam = item.Element?.get_Parameter(FpTagNumber.GUID);

                                            }
                                            else
                                            {
                                                targetParam = itemParams[0];
                                            }

                                            var fabProElement = item.Element as FabricationPart;
                                            if(fabProElement != null)
                                            {
                                                fabProElement.ItemNumber = inputPrefix + runningNum.ToString($"D{lengthVal}");
                                            }

                                            if(targetParam != null)
                                            {
                                                if(!targetParam.IsReadOnly)
                                                    targetParam.Set(inputPrefix + runningNum.ToString($"D{lengthVal}"));
                                            }

                                            _numbered.Add(item);
                                        }
                                        runningNum++;
                                    }
                                }
                            }
                            else
                            {
                                // Without grouping, each element gets its own number in
                                // numbering-list order.
                                foreach(var item in itemList)
                                {
                                    var itemParam = item.Element.GetParameters(nItemsRvt_DataModel.TargetParameter.Name);
                                    if(itemParam == null || itemParam.Count == 0)
                                    {
                                        targetParam = item.Element?.get_Parameter(FpTagNumber.GUID);
                                    }
                                    else
                                    {
                                        targetParam = itemParam[0];
                                    }

                                    var fabProElement = item.Element as FabricationPart;
                                    if(fabProElement != null)
                                    {
                                        fabProElement.ItemNumber = inputPrefix + runningNum.ToString($"D{lengthVal}");
                                    }

                                    if(targetParam != null)
                                    {
                                        if(!targetParam.IsReadOnly)
                                            targetParam.Set(inputPrefix + runningNum.ToString($"D{lengthVal}"));
                                    }

                                    runningNum++;
                                }
                            }
                            trans.Commit();
                        }
                        catch(Exception ex)
                        {
                            trans.RollBack();
                            PF.Close();
                            Log.Instance.Error(ex);
                        }
                    }
                    // Tags are applied to the focused elements, which are always assigned by this
                    // point because the loop only exits towards numbering through the branch that
                    // sets them. A named tag is used when DefaultTag is false, and the document's
                    // default tag types when it is true.
                    if(nItemsRvt_DataModel.NumberOfSelectedItems_Bool && nItemsRvt_DataModel.AnnotateTagsFlag && nItemsRvt_DataModel.AnnotateTags_Bool)
                    {
                        if(nItemsRvt_DataModel.DefaultTag == false)
                        {
                            if(nItemsRvt_DataModel.TargetAnnotationTag != null)
                            {
                                PF.SetMessage("Setting tags");
                                PF.Increment();
                                SetAnnotationTag(focusedElmasList, nItemsRvt_DataModel.TargetAnnotationTag);
                            }
                        }
                        else if(nItemsRvt_DataModel.DefaultTag == true)
                        {
                            PF.SetMessage("Setting tags");
                            PF.Increment();
                            SetDefaultTag(focusedElmasList);
                        }
                    }
                }
            }
        }
    }
}
