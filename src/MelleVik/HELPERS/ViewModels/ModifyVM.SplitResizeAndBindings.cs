/*
 * Edits hanger family instances in a Revit document from a view model. SplitTier turns one tier of
 * a single selected hanger into two stacked tiers. ResizeHanger re-engineers every selected hanger
 * and swaps in the assembly type chosen by the standards. Both build a ray tracer and a system
 * graph around the selection, derive a hanger attachment per element, and make their model changes
 * inside a transaction. SplitTier reads the view model's attachment type-name properties and their
 * visibility flags to pick components, so those must be set before it is called. The file also
 * holds change notification and predicates that compare a binding definition's slot names with the
 * same-named view model properties.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.UI;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Utilities;
using SydeNor.Data;
using MelleVik.Common;
using MelleVik.HELPERS.Models;
using MelleVik.HELPERS.Reports.Models;
using MelleVik.MepSystems;
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB.Structure;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using MelleVik.Commands;
using BradeLia.Logging;
using Line = Autodesk.Revit.DB.Line;
using System.Windows;
using Visibility = System.Windows.Visibility;
using MelleVik.HELPERS.Extensions;
using SydeNor.Common.UI;
using SydeNor.MepSystems.Model;
using HangerWorks_OLD.ObroLix_Code;
using static MelleVik.HELPERS.MinimumCostSizingStrategy;
using static MelleVik.HELPERS.Reports.Models.Standards;
using ObroLix.HELPERS.Application;

namespace MelleVik.HELPERS.ViewModels
{
    public partial class ModifyVM : INotifyPropertyChanged
    {
        /// <summary>
        /// Needs exactly one selected element. Loads in tier tierID are divided by whether they sit
        /// above the hanger: those below stay in tierID and those above move to tierID + 1. Each of
        /// the two new struts is sized for its share, and the hanger is switched to a
        /// multiple-hanger type whose tier list is one longer. Elevations are then rewritten from
        /// tier 1 upward.
        /// </summary>
        public void SplitTier(int tierID)
        {
            if (Document == null || Elements.Count != 1 || Elements[0] == null)
            {
                return;
            }
            // The graph starts empty and is filled only with MEP-traversable elements found inside
            // the selected element's bounding box, so loads are gathered from what lies around
            // this one hanger.
            var tracer = new RayTracer(Document);
            var system = SystemGraphCollectionExtensions.Create(Document, tracer, new List<Element>());
            var elements = ElementSelections.GetElements(Document, Elements[0].get_BoundingBox(null)).Where(p => p.Category != null && CategoryHelpers.MEPTraversableCategories.Contains((BuiltInCategory)p.Category.Id.IntegerValue)).Select(p => p.Id).ToList();
            system.AddConnectables(elements);
            // Returns without changes when no hanger attachment can be built for the selected
            // element.
            var hAttachment = Elements[0].GetHangerAttachment(system, ProjectSettings, tracer);
            if (hAttachment == null)
            {
                return;
            }
            // Span is read from the hanger's support span parameter and is passed by ref to the
            // sizing strategy below.
            var span = ParameterHelper.LookupParameterAssert(hAttachment.Element, ParameterName.SupportSpan, false).AsDouble();
            var hangerLoadsByTier = HangerFamilyDetailsHelpers.CalculateHangerGravityLoads(hAttachment.Element, tracer, span);
            // Initialize empty load lists for missing tier so we don't encounter key not found errors
            if (!hangerLoadsByTier.ContainsKey(1))
            {
                hangerLoadsByTier.Add(1, new List<PointLoad>());
            }
            if (!hangerLoadsByTier.ContainsKey(2))
            {
                hangerLoadsByTier.Add(2, new List<PointLoad>());
            }
            if (!hangerLoadsByTier.ContainsKey(3))
            {
                hangerLoadsByTier.Add(3, new List<PointLoad>());
            }
            if (!hangerLoadsByTier.ContainsKey(4))
            {
                hangerLoadsByTier.Add(4, new List<PointLoad>());
            }
            if (!hangerLoadsByTier.ContainsKey(5))
            {
                hangerLoadsByTier.Add(5, new List<PointLoad>());
            }
            // Stays null unless tierID is a key. After the fill above that holds for tiers 1 to 5,
            // and for other values only if the load calculation returned that tier; otherwise the
            // method ends without changes.
            Dictionary<int, StrutSelectionCriteria> optimal = null;
            if (hangerLoadsByTier.ContainsKey(tierID))
            {
                // Need to split into two tier gravity loads based on whether or not the load is above or below the hanger
                var modifiedHangerLoads = new Dictionary<int, List<PointLoad>>();
                // Example: tierID 2 with load L1 below and L2, L3 above gives tier 2 = [L1] and
                // tier 3 = [L2, L3]. Only these two keys are sized here; other tiers are left out
                // of the dictionary.
                modifiedHangerLoads[tierID] = hangerLoadsByTier[tierID].Where(l => !l.IsAbove).ToList();
                modifiedHangerLoads[tierID + 1] = hangerLoadsByTier[tierID].Where(l => l.IsAbove).ToList();
                // The recalculation delegate ignores the span it receives and always hands back
                // the same split dictionary, so the sizing strategy works on these fixed loads for
                // any span it tries.
                Func<double, Dictionary<int, List<PointLoad>>> reCalc = (double span) =>
                {
                    return modifiedHangerLoads;
                };
                var rodSizes = Standards.GetAcceptableRodDiameterListForAllTiers(Document, ProjectSettings, hAttachment.ConnectablesByTierDict);
                var minCostSizing = new MinimumCostSizingStrategy(Document);
                // optimal is keyed by tier and must contain both tierID and tierID + 1, since both
                // entries' Strut values are read by index inside the transaction.
                optimal = minCostSizing.GetOptimalStrutCriteriaForHangerLoads(reCalc, ref modifiedHangerLoads, ref span, new Dictionary<int, bool> { { tierID, false }, { (tierID + 1), false } }, rodSizes);
                FamilySymbol outputFamilySymbol = null;
                var famInstance = hAttachment.Element as FamilyInstance;
                if (famInstance != null)
                {
                    // Looks up the Generic Model symbol with the same family and type name as the
                    // current hanger. If the element is not a family instance or no symbol is
                    // found, the method returns before any transaction starts, which also
                    // guarantees famInstance is non-null where its type is changed.
                    var sym = Document.GetFirstOrDefaultFamilySymbol(BuiltInCategory.OST_GenericModel, famInstance.Symbol.Family.Name, famInstance.Name);
                    if (sym != null)
                    {
                        outputFamilySymbol = sym as FamilySymbol;
                    }
                }
                if (outputFamilySymbol == null)
                {
                    return;
                }
                using (var trans = new Transaction(Document))
                {
                    trans.Start("BRATERIO HangerWorks - Split Tiers");
                    double strutProfileHeight = 0;
                    // Both calls write strutProfileHeight, so the value from the second strut
                    // (tierID + 1) is the one used for rod extension and structure thickness.
                    ElementId lowerAttachment1Id = GetMultipleHangerLowerAttachmentElementId(Document, optimal[tierID].Strut, out strutProfileHeight);
                    ElementId lowerAttachment2Id = GetMultipleHangerLowerAttachmentElementId(Document, optimal[tierID + 1].Strut, out strutProfileHeight);
                    HangerComponent hcUpperAttachment1 = HangerComponentCatalogManager.Instance.GetHangerComponentByFamilyTypeName(UpperAttachment1);
                    HangerComponent hcUpperAttachment2 = HangerComponentCatalogManager.Instance.GetHangerComponentByFamilyTypeName(UpperAttachment2);
                    HangerComponent hcMiddleAttachment1 = HangerComponentCatalogManager.Instance.GetHangerComponentByFamilyTypeName(MiddleAttachment1);
                    HangerComponent hcMiddleAttachment2 = HangerComponentCatalogManager.Instance.GetHangerComponentByFamilyTypeName(MiddleAttachment2);
                    HangerComponent hcLowerAttachment1 = HangerComponentCatalogManager.Instance.GetHangerComponentByFamilyTypeName(LowerAttachment1);
                    HangerComponent hcLowerAttachment2 = null;
                    HangerComponent hcLowerAttachment3 = null;
                    HangerComponent hcLowerAttachment4 = null;
                    HangerComponent hcLowerAttachment5 = null;
                    // Lower attachments 2 to 5 are read only when their view controls are visible;
                    // hidden slots stay null going into GetHangerComponentElement.
                    if (LowerAttachment2Visibility == Visibility.Visible)
                        hcLowerAttachment2 = HangerComponentCatalogManager.Instance.GetHangerComponentByFamilyTypeName(LowerAttachment2);
                    if (LowerAttachment3Visibility == Visibility.Visible)
                        hcLowerAttachment3 = HangerComponentCatalogManager.Instance.GetHangerComponentByFamilyTypeName(LowerAttachment3);
                    if (LowerAttachment4Visibility == Visibility.Visible)
                        hcLowerAttachment4 = HangerComponentCatalogManager.Instance.GetHangerComponentByFamilyTypeName(LowerAttachment4);
                    if (LowerAttachment5Visibility == Visibility.Visible)
                        hcLowerAttachment5 = HangerComponentCatalogManager.Instance.GetHangerComponentByFamilyTypeName(LowerAttachment5);
                    Element upperAttachment1Element = GetHangerComponentElement(Document, hcUpperAttachment1);
                    Element upperAttachment2Element = GetHangerComponentElement(Document, hcUpperAttachment2);
                    Element middleAttachment1Element = GetHangerComponentElement(Document, hcMiddleAttachment1);
                    Element middleAttachment2Element = GetHangerComponentElement(Document, hcMiddleAttachment2);
                    Element lowerAttachment1Element = GetHangerComponentElement(Document, hcLowerAttachment1);
                    Element lowerAttachment2Element = GetHangerComponentElement(Document, hcLowerAttachment2);
                    Element lowerAttachment3Element = GetHangerComponentElement(Document, hcLowerAttachment3);
                    Element lowerAttachment4Element = GetHangerComponentElement(Document, hcLowerAttachment4);
                    Element lowerAttachment5Element = GetHangerComponentElement(Document, hcLowerAttachment5);
                    var newCalculatedComponentIDs = new List<ElementId>();
                    var newCalculatedComponentElevations = new List<double>();
                    // Builds parallel lists holding one ID and one elevation per lower attachment
                    // element found. Each elevation comes from the hanger's attachment elevation
                    // parameter of the same slot number. Slots whose element is null are skipped,
                    // so list positions follow only the slots that were found.
                    if (lowerAttachment1Element != null)
                    {
                        newCalculatedComponentIDs.Add(lowerAttachment1Element.Id);
                        newCalculatedComponentElevations.Add(hAttachment.Element.GetParameters(ParameterName.GetAttachmentElevationParameterName(1)).First().AsDouble());
                    }
                    if (lowerAttachment2Element != null)
                    {
                        newCalculatedComponentIDs.Add(lowerAttachment2Element.Id);
                        newCalculatedComponentElevations.Add(hAttachment.Element.GetParameters(ParameterName.GetAttachmentElevationParameterName(2)).First().AsDouble());
                    }
                    if (lowerAttachment3Element != null)
                    {
                        newCalculatedComponentIDs.Add(lowerAttachment3Element.Id);
                        newCalculatedComponentElevations.Add(hAttachment.Element.GetParameters(ParameterName.GetAttachmentElevationParameterName(3)).First().AsDouble());
                    }
                    if (lowerAttachment4Element != null)
                    {
                        newCalculatedComponentIDs.Add(lowerAttachment4Element.Id);
                        newCalculatedComponentElevations.Add(hAttachment.Element.GetParameters(ParameterName.GetAttachmentElevationParameterName(4)).First().AsDouble());
                    }
                    if (lowerAttachment5Element != null)
                    {
                        newCalculatedComponentIDs.Add(lowerAttachment5Element.Id);
                        newCalculatedComponentElevations.Add(hAttachment.Element.GetParameters(ParameterName.GetAttachmentElevationParameterName(5)).First().AsDouble());
                    }
                    // Lower attachment
                    var originalTierElevation = hAttachment.Element.GetParameters(ParameterName.GetAttachmentElevationParameterName(tierID)).First().AsDouble();
                    // Below-hanger connectables of the tier, ordered by their bottom face (Offset
                    // - Height / 2 - WrapThickness), lowest first. For example, offset 10, height
                    // 1 and wrap 0.1 give 9.4. This is a deferred query, evaluated again by
                    // FirstOrDefault and by the proximity loop.
                    var connectables = hAttachment.ConnectablesByTierDict[tierID].Where(c => c is ConnectableBase).Cast<ConnectableBase>().Where(c => !c.CalculateIsAboveHangerAttachment(hAttachment, c.IsInsulationEnabled())).OrderBy(c => c.Offset - c.Height / 2 - c.WrapThickness);
                    var lowestConnectable = connectables.FirstOrDefault();
                    // The lowest connectable left in the lower tier sets the new elevation for the
                    // split tier. If every load in that tier is above the hanger, connectables is
                    // empty, lowestConnectable is null and the split is abandoned.
                    if (lowestConnectable == null)
                    {
                        trans.RollBack();
                        return;
                    }
                    // Worked case for tierID 1 with lists [A1, A2] and elevations [e1, e2]. Slot 0
                    // becomes the first sized strut at the lowest connectable's bottom, then the
                    // second strut is inserted at index 1 with e1. The result is [S1, S2, A2] with
                    // elevations [bottom, e1, e2]. This indexing needs index tierID - 1 to exist
                    // in the lists.
                    newCalculatedComponentIDs[tierID - 1] = lowerAttachment1Id;
                    newCalculatedComponentElevations[tierID - 1] = lowestConnectable.Offset - lowestConnectable.Height / 2 - lowestConnectable.WrapThickness;
                    newCalculatedComponentIDs.Insert(tierID, lowerAttachment2Id);
                    newCalculatedComponentElevations.Insert(tierID, originalTierElevation);
                    string detailNumber = "";
                    Dictionary<string, FamilySymbolData> existingSymbolData;
                    // The family info is fetched for the new, longer tier count.
                    GetMultipleHangerFamilyInfo(Document, newCalculatedComponentIDs.Count, out detailNumber, out existingSymbolData);
                    double anchor1RecessDepth = 0;
                    double anchor2RecessDepth = 0;
                    double rodExt = 0;
                    double zoneRadius1 = 0;
                    double zoneRadius2 = 0;
                    // Recess depth and zone of influence radius come from each upper attachment
                    // element and default to 0 when the parameter is missing.
                    var param = ParameterHelper.LookupParameter(upperAttachment1Element, ParameterName.AnchorSupportRecessDepth, false);
                    if(param != null)
                    {
                        anchor1RecessDepth = param.AsDouble();
                    }
                    param = ParameterHelper.LookupParameter(upperAttachment2Element, ParameterName.AnchorSupportRecessDepth, false);
                    if (param != null)
                    {
                        anchor2RecessDepth = param.AsDouble();
                    }
                    // Rod extension adds the project's minimum rod extension to the strut profile
                    // height left by the second strut lookup.
                    rodExt = ProjectSettings.Instance(Document).MinimumRodExtension + strutProfileHeight;
                    param = ParameterHelper.LookupParameter(upperAttachment1Element, ParameterName.ZoneOfInfluenceRadius, false);
                    if (param != null)
                    {
                        zoneRadius1 = param.AsDouble();
                    }
                    param = ParameterHelper.LookupParameter(upperAttachment2Element, ParameterName.ZoneOfInfluenceRadius, false);
                    if (param != null)
                    {
                        zoneRadius2 = param.AsDouble();
                    }
                    double structureThickness = 0;
                    // Structure thickness is the larger middle attachment diameter divided by
                    // 12.0. It stays 0 unless both middle components were found, and it is added
                    // to the strut profile height passed for the symbol.
                    if(hcMiddleAttachment1 != null && hcMiddleAttachment2 != null)
                    {
                        structureThickness = Math.Max(hcMiddleAttachment1.GetPropertyAsDouble(PropertyNameType.Diameter), hcMiddleAttachment2.GetPropertyAsDouble(PropertyNameType.Diameter)) / 12.0;
                    }
                    // Replaces the looked-up symbol with the multiple-hanger symbol built from the
                    // upper and middle attachments plus the new tier ID list. The earlier lookup's
                    // value is used only for the null check that gates continuing.
                    outputFamilySymbol = GetMultipleHangerSymbol(Document, ProjectSettings, upperAttachment1Element.Id, upperAttachment2Element.Id, middleAttachment1Element.Id, middleAttachment2Element.Id, newCalculatedComponentIDs, existingSymbolData, detailNumber, anchor1RecessDepth, anchor2RecessDepth, rodExt, zoneRadius1, zoneRadius2, strutProfileHeight + structureThickness);
                    bool outOfPosition = false;
                    // Example: with the lower strut at 9.4 and proximity 0.25, a connectable whose
                    // bottom is 9.9 differs by 0.5 and sets outOfPosition. The lowest connectable
                    // always matches exactly, so only the others can set the flag.
                    var lowerStrutElevation = newCalculatedComponentElevations[tierID - 1];
                    foreach (var connectable in connectables)
                    {
                        if (Math.Abs(connectable.Offset - connectable.Height / 2 - connectable.WrapThickness - lowerStrutElevation) > ProjectSettings.HangerVerticalProximity)
                        {
                            outOfPosition = true;
                            break;
                        }
                    }
                    // The type change comes before the elevation writes. Elevation parameters are
                    // then written for slots 1 to Count, which is one more than before the split
                    // because of the insert.
                    famInstance.ChangeTypeId(outputFamilySymbol.Id);
                    for (int i=0;i<newCalculatedComponentElevations.Count;i++)
                    {
                        var parameter = hAttachment.Element.GetParameters(ParameterName.GetAttachmentElevationParameterName(i + 1)).First();
                        var value = newCalculatedComponentElevations[i];
                        ParameterHelper.SetParameterValueWithRetry(parameter, value);
                    }
                    trans.CommitAndLog();
                    // The warning is shown only after the transaction commits, so the split itself
                    // is kept whatever the user answers.
                    if (outOfPosition)
                    {
                        FabPro1.MessageBoxShow("The items originally hung from the bottom of the double strut need to be manually aligned with the new lower strut.", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                }
            }
        }
        /// <summary>
        /// Re-engineers every selected hanger in two passes. The first builds a hanger definition
        /// for each one. The second resolves each to an assembly against the full set of
        /// definitions, sets its parameters by hanger type and switches its family type if it
        /// differs.
        /// </summary>
        public void ResizeHanger()
        {
            // Calculation is forced on while resizing. The finally block restores the caller's
            // setting; the Document null and empty-selection returns exit before it is changed.
            var calcEnabled = GlobalSettings.Instance.IsCalculationEnabled;
            if (Document == null)
            {
                return;
            }
            if(!Elements.Any())
            {
                return;
            }
            try
            {
                GlobalSettings.Instance.IsCalculationEnabled = true;
                var tracer = new RayTracer(Document);
                var connectableFilter = new ConnectableFilter(true, true);
                var hangerFilter = new HangerFilter(true, true);
                var mepSystem = SystemGraphCollectionExtensions.Create(Document, tracer, Elements);
                var connectableHelper = new ConnectableHelper(Document, mepSystem);
                var standards = Standards.Instance(Document);
                var projectSettings = ProjectSettings.Instance(Document);
                using (var trans = new Transaction(Document))
                {
                    trans.Start("BRATERIO HangerWorks - Re-engineer Hangers");
                    // Elements not accepted by the hanger filter are dropped here, and the
                    // progress total counts only the remaining ones.
                    var filteredElements = (from p in this.Elements
                                            where hangerFilter.AllowElement(p)
                                            select p)
                                            .ToList();
                    var progress = new ProgressDialog("BRATERIO HangerWorks - Re-engineer Hangers", filteredElements.Count);
                    progress.Show();
                    try
                    {
                        // hanger_Definitions pairs each attachment with its definition for the
                        // second pass. redundentHangerDefinitions holds the same definitions alone
                        // and is passed whole to every assembly lookup.
                        var hanger_Definitions = new List<(HangerAttachment, HangerDefinition)>();
                        var redundentHangerDefinitions = new List<HangerDefinition>();

                        // Clear the attachment dict and reset it to values passed to ResizeHanger
                        // This ensures that there aren't multiple entries for a given point location
                        // from previous engineering attempts (like from GenericModelPlacement extension)
                        mepSystem.AttachmentDict.Clear();

                        foreach (var element in filteredElements)
                        {
                            if (element == null || !hangerFilter.AllowElement(element))
                            {
                                progress.Increment();
                                continue;
                            }
                            var hAttachment = element.GetHangerAttachment(mepSystem, projectSettings, tracer);

                            if (hAttachment == null || hAttachment.Element == null)
                            {
                                progress.Increment();
                                continue;
                            }
                            // Connectables from all tiers are flattened into one list. Exactly one
                            // connectable uses the single-item overload of GetHangerDefinition;
                            // any other count uses the list overload.
                            var connectables = hAttachment.ConnectablesByTierDict.Values.SelectMany(x => x).OfType<ConnectableBase>().ToList();
                            var instance = hAttachment.Element as FamilyInstance;
                            var familyFacing = instance?.FacingOrientation;
                            // The punch point is derived from the connectables and the instance's
                            // location point. That point is null when the element is not a family
                            // instance with a point location.
                            var punchPoint = PlaceHanger.GetCoordForHanger(connectables, ((instance?.Location as LocationPoint)?.Point), Document);
                            var hangerDefinition = connectables.Count == 1 ?
                                PlaceHanger.GetHangerDefinition(connectableHelper, connectables.FirstOrDefault(), familyFacing, punchPoint) :
                                PlaceHanger.GetHangerDefinition(connectableHelper, connectables, familyFacing, punchPoint);
                            hanger_Definitions.Add((hAttachment, hangerDefinition));
                            redundentHangerDefinitions.Add(hangerDefinition);
                        }

                        foreach (var item in hanger_Definitions)
                        {
                            var instance = item.Item1.Element as FamilyInstance;
                            string message = string.Empty;
                            var hangerFamilyDetails = default(HangerFamilyDetails);
                            // The assembly lookup fills hangerFamilyDetails and may add to
                            // message. An invalid assembly, or no level below the definition's Z,
                            // skips the hanger without changing it.
                            var assembly = standards?.GetHangerAssembly(item.Item2, redundentHangerDefinitions, mepSystem, tracer, out hangerFamilyDetails, ref message);
                            if (!IsHangerAssemblyValid(assembly, hangerFamilyDetails, ref message)) continue;
                            var level = new LevelHelper(Document, projectSettings)?.GetLevelBelow(item.Item2.Location.Z);
                            if (!IsLevelBelowValid(level, ref message)) continue;
                            // The details type picks the interface cast for SetHangerParameters.
                            // None and any other value set no parameters but still allow the type
                            // swap below.
                            switch (hangerFamilyDetails.Type)
                            {
                                case HangerFamilyDetailsType.SingleHanger:
                                    standards.SetHangerParameters(item.Item2, level, (ISingleHanger)hangerFamilyDetails, instance);
                                    break;
                                case HangerFamilyDetailsType.SingleHangerDoubleSupport:
                                    standards.SetHangerParameters(item.Item2, level, (ISingleHangerDoubleSupport)hangerFamilyDetails, instance);
                                    break;
                                case HangerFamilyDetailsType.TrapezeHanger:
                                    standards.SetHangerParameters(item.Item2, level, (ITrapezeHanger)hangerFamilyDetails, instance);
                                    break;
                                case HangerFamilyDetailsType.None:
                                default:
                                    break;
                            }
                            // The type is changed only when the assembly's symbol differs from the
                            // element's current type.
                            if (item.Item1.Element.GetTypeId() != (assembly.HangerSymbol as FamilySymbol).Id)
                            {
                                item.Item1.Element.ChangeTypeId((assembly.HangerSymbol as FamilySymbol).Id);
                            }
                            progress.Increment();
                        }
                        // The dialog is closed and released before the commit.
                        progress.Close();
                        progress = null;
                        trans.CommitAndLog();
                    }
                    catch (Exception ex)
                    {
                        // A failure in either pass rolls back all hangers together, since every
                        // change shares this one transaction.
                        trans.RollBack();
                        progress.Close();
                        Log.Instance.Error(ex);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }
            finally
            {
                // Restores the calculation flag saved before the try, whether the run succeeded or
                // failed.
                GlobalSettings.Instance.IsCalculationEnabled = calcEnabled;
            }
        }

        #region INPC Members

        /// <summary>
        /// Raised through OnPropertyChanged so bound views refresh.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills the name with the calling member, so a property setter can call
        /// this with no argument. A null or empty name, or having no subscribers, raises nothing.
        /// </summary>
        private void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            if (PropertyChanged != null && !string.IsNullOrEmpty(propertyName))
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion INPC Members

        #region Binding Matching

        /// <summary>
        /// Holds one string per hanger slot, mirroring the view model's slot properties, so each
        /// can be compared one-to-one by the Matches predicates below.
        /// </summary>
        private class BindingDefinition
        {
            #region Properties

            public string BaseLevel { get; internal set; }

            public string LowerAttachment1 { get; internal set; }
            public string LowerAttachment2 { get; internal set; }
            public string LowerAttachment3 { get; internal set; }
            public string LowerAttachment4 { get; internal set; }
            public string LowerAttachment5 { get; internal set; }

            public string MiddleAttachment1 { get; internal set; }
            public string MiddleAttachment2 { get; internal set; }

            public string UpperAttachment1 { get; internal set; }
            public string UpperAttachment2 { get; internal set; }

            #endregion Properties
        }

        /// <summary>
        /// Each Matches predicate compares one slot of a binding definition with the view model
        /// property of the same name using ordinal string equality; two nulls count as a match.
        /// </summary>
        private bool MatchesUpperAttachment1(BindingDefinition bd)
        {
            return bd.UpperAttachment1 == UpperAttachment1;
        }

        private bool MatchesUpperAttachment2(BindingDefinition bd)
        {
            return bd.UpperAttachment2 == UpperAttachment2;
        }

        private bool MatchesLowerAttachment1(BindingDefinition bd)
        {
            return bd.LowerAttachment1 == LowerAttachment1;
        }

        private bool MatchesLowerAttachment2(BindingDefinition bd)
        {
            return bd.LowerAttachment2 == LowerAttachment2;
        }

        private bool MatchesLowerAttachment3(BindingDefinition bd)
        {
            return bd.LowerAttachment3 == LowerAttachment3;
        }

        private bool MatchesLowerAttachment4(BindingDefinition bd)
        {
            return bd.LowerAttachment4 == LowerAttachment4;
        }

        private bool MatchesLowerAttachment5(BindingDefinition bd)
        {
            return bd.LowerAttachment5 == LowerAttachment5;
        }

        private bool MatchesMiddleAttachment1(BindingDefinition bd)
        {
            return bd.MiddleAttachment1 == MiddleAttachment1;
        }

        private bool MatchesMiddleAttachment2(BindingDefinition bd)
        {
            return bd.MiddleAttachment2 == MiddleAttachment2;
        }

        private bool MatchesBaseLevel(BindingDefinition bd)
        {
            return bd.BaseLevel == BaseLevel;
        }

        /// <summary>
        /// True when the level's name equals the BaseLevel property exactly; a null level throws.
        /// </summary>
        private bool IsBaseLevel(Level l)
        {
            return l.Name == BaseLevel;
        }

        #endregion Binding Matching
    }
}
