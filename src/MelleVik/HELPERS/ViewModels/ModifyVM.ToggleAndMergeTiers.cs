/*
 * Provides the model-editing actions for one selected hanger: flipping a tier's transverse seismic
 * support, toggling a tier's strut orientation, and merging two tiers onto one double strut. There
 * are also helpers that wrap a single element as a connectable and refresh its shared parameters.
 * Each public action first needs a document and exactly one non-null selected element, then
 * resolves that element's hanger attachment. Each makes its model changes inside one named
 * Transaction committed through CommitAndLog. Strut toggling and merging first fill a connectable
 * graph from the MEP elements inside the hanger's bounding box, and any warning that asks the user
 * to realign items appears only after the commit.
 */
using Autodesk.Revit.DB;
using ObroLix.HELPERS.Application;
using HangerWorks_OLD.ObroLix_Code;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Utilities;
using SydeNor.MepSystems.Model;
using MelleVik.Common;
using MelleVik.HELPERS.Extensions;
using MelleVik.HELPERS.Models;
using MelleVik.HELPERS.Reports.Models;
using MelleVik.HELPERS.Reports.ParameterDefinitions;
using MelleVik.MepSystems;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Visibility = System.Windows.Visibility;

namespace MelleVik.HELPERS.ViewModels
{
    public partial class ModifyVM : INotifyPropertyChanged
    {
        /// <summary>
        /// Wraps one element as a connectable, using the factory that matches the system type
        /// reported by _ConnectableFilter. It returns the factory's first result, or else the first
        /// entry of the graph's dictionary, or null when the filter rejects the element or neither
        /// source yields anything.
        /// </summary>
        private ConnectableBase GetAsConnectable(Element element)
        {
            var rayTracer = new RayTracer(Document);

            SystemType systemType;
            // AllowElement both decides whether the element qualifies and reports the system type
            // used to pick a factory below.
            if (_ConnectableFilter.AllowElement(element, out systemType))
            {
                var elements = new List<Element>() { element };

                // The graph is created from an empty element list, so its dictionary holds only
                // what the factory call adds to it.
                var connectablesDict = SystemGraphCollectionExtensions.Create(Document, rayTracer, new List<Element>());

                List<ConnectableBase> connectables = null;
                // A system type without a case here leaves connectables null, so the result then
                // comes from the dictionary fallback.
                switch (systemType)
                {
                    case SystemType.CableTray:
                        connectables = _CableTrayConnectableFactory.CreateConnectables(elements, connectablesDict,
                                                                                        SystemMappingManager.Instance(Document), ProjectSettings.Instance(Document));
                        break;
                    case SystemType.Conduit:
                        connectables = _ConduitConnectableFactory.CreateConnectables(elements, connectablesDict,
                                                                                        SystemMappingManager.Instance(Document), ProjectSettings.Instance(Document));
                        break;
                    case SystemType.Duct:
                        connectables = _DuctConnectableFactory.CreateConnectables(elements, connectablesDict,
                                                                                      SystemMappingManager.Instance(Document), ProjectSettings.Instance(Document));
                        break;
                    case SystemType.Pipe:
                        connectables = _PipeConnectableFactory.CreateConnectables(elements, connectablesDict,
                                                                                                                    SystemMappingManager.Instance(Document), ProjectSettings.Instance(Document));
                        break;
                }


                // The factory's own list is preferred; the dictionary's first entry is used only
                // when that list is null or empty.
                if (connectables != null && connectables.Count > 0)
                {
                    return connectables[0];
                }
                else if (connectablesDict.ConnectableDict.Count > 0)
                {
                    return connectablesDict.ConnectableDict.ElementAt(0).Value;
                }
            }

            return null;
        }

        /// <summary>
        /// A null connectable is ignored, so a null result from GetAsConnectable can be passed
        /// straight in.
        /// </summary>
        private void RecalculateWeights(ConnectableBase connectable)
        {
            if (connectable != null)
            {
                SystemParameterDefinition.SetAllSharedParameters(connectable);
            }
        }

        public void ToggleTransverseSupportSide(int tierID)
        {
            // Each action works on exactly one selected element; with no document, no selection or
            // several selected elements it does nothing.
            if (Document == null || Elements.Count != 1 || Elements[0] == null)
            {
                return;
            }

            var rayTracer = new RayTracer(Document);

            // No connectable graph is built for this action; null is passed in its place.
            var hangerAttachment = Elements[0].GetHangerAttachment(null, ProjectSettings.Instance(Elements[0].Document), rayTracer);
            if (hangerAttachment == null)
            {
                return;
            }

            // Only the first support whose TierID matches is toggled. A missing, null or no longer
            // valid support element ends the action before any transaction is opened.
            var seismicSupport = hangerAttachment.TransverseSeismicSupports.FirstOrDefault(s => s.TierID.Equals(tierID));
            if (seismicSupport == null ||
                seismicSupport.Element == null ||
                !seismicSupport.Element.IsValidObject)
            {
                return;
            }

            using (var t = new Transaction(Document))
            {
                t.Start("BRATERIO HangerWorks - Toggle Transverse Seismic Support Side");

                // ToggleSide changes the model, so it runs between Start and the commit.
                seismicSupport.ToggleSide();

                t.CommitAndLog();
            }
        }

        public void ToggleStrutOrientation(int tierID)
        {
            if (Document == null || Elements.Count != 1 || Elements[0] == null)
            {
                return;
            }

            var rayTracer = new RayTracer(Document);

            // The graph starts empty and is filled from the ids collected below, so the attachment
            // is resolved against the MEP items around the hanger.
            var connectablesDict = SystemGraphCollectionExtensions.Create(Document, rayTracer, new List<Element>());

            // Only elements inside the hanger's bounding box whose category is MEP traversable are
            // kept; elements with no category are dropped before the cast to BuiltInCategory.
            List<ElementId> connectableIds = ElementSelections.GetElements(Document, Elements[0].get_BoundingBox(null))
                                                            .Where(p => p.Category != null && CategoryHelpers.MEPTraversableCategories.Contains((BuiltInCategory)p.Category.Id.IntegerValue))
                                                            .Select(p => p.Id)
                                                            .ToList();

            connectablesDict.AddConnectables(connectableIds);

            var hangerAttachment = Elements[0].GetHangerAttachment(connectablesDict, ProjectSettings.Instance(Elements[0].Document), rayTracer);
            if (hangerAttachment == null)
            {
                return;
            }

            using (var t = new Transaction(Document))
            {
                t.Start("BRATERIO HangerWorks - Toggle Strut Orientation");

                bool alignStrutWarning = false;
                // HangerVerticalProximity is the tolerance passed in, and alignStrutWarning comes
                // back true when hung items must be realigned by hand.
                hangerAttachment.ToggleStrutOrientation(tierID, ProjectSettings.HangerVerticalProximity, out alignStrutWarning);

                t.CommitAndLog();

                // The warning is shown after the commit, so the re-oriented strut stays in the
                // model while the user fixes the alignment.
                if (alignStrutWarning)
                {
                    FabPro1.MessageBoxShow("The items hung from the strut need to be manually aligned with the re-oriented strut.",
                                           MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }

        /// <summary>
        /// Replaces tiers firstTierID and secondTierID with one double strut sized for their
        /// combined gravity loads. It rewrites the remaining tier elevations, clears the first
        /// tier's flag and swaps the hanger to a multiple-hanger type with one fewer lower
        /// attachment, all in one transaction. Tier ids are 1-based.
        /// </summary>
        public void MergeTiers(int firstTierID, int secondTierID)
        {
            if (Document == null || Elements.Count != 1 || Elements[0] == null)
            {
                return;
            }

            var rayTracer = new RayTracer(Document);

            var connectablesDict = SystemGraphCollectionExtensions.Create(Document, rayTracer, new List<Element>());

            List<ElementId> connectableIds = ElementSelections.GetElements(Document, Elements[0].get_BoundingBox(null))
                                                            .Where(p => p.Category != null && CategoryHelpers.MEPTraversableCategories.Contains((BuiltInCategory)p.Category.Id.IntegerValue))
                                                            .Select(p => p.Id)
                                                            .ToList();

            connectablesDict.AddConnectables(connectableIds);

            var hangerAttachment = Elements[0].GetHangerAttachment(connectablesDict, ProjectSettings.Instance(Elements[0].Document), rayTracer);
            if (hangerAttachment == null)
            {
                return;
            }

            // Gravity loads come back grouped by tier number.
            var loads = HangerFamilyDetailsHelpers.CalculateHangerGravityLoads(hangerAttachment.Element, rayTracer, 0);
            // Tiers 1 to 5 each get a list even when they carry no load, so the lookups by
            // firstTierID and secondTierID below find a key for any id in that range.
            if (!loads.ContainsKey(1))
            {
                loads.Add(1, new List<PointLoad>());
            }
            if (!loads.ContainsKey(2))
            {
                loads.Add(2, new List<PointLoad>());
            }
            if (!loads.ContainsKey(3))
            {
                loads.Add(3, new List<PointLoad>());
            }
            if (!loads.ContainsKey(4))
            {
                loads.Add(4, new List<PointLoad>());
            }
            if (!loads.ContainsKey(5))
            {
                loads.Add(5, new List<PointLoad>());
            }

            double heightRemoval = 0.0;
            // Only when nothing on the second tier is loaded from above is its tallest item's
            // height taken off the merged elevation. OrderByDescending picks the largest Height.
            if (loads[secondTierID].All(l => !l.IsAbove))
            {
                // For example, second-tier items of Height 0.3 and 0.5 give heightRemoval 0.5; an
                // empty tier leaves it at 0.
                var tallestConnectable = hangerAttachment.ConnectablesByTierDict[secondTierID].OrderByDescending(c => c.Height).FirstOrDefault();
                if (tallestConnectable != null)
                {
                    heightRemoval = tallestConnectable.Height;
                }
            }

            // All returns true for an empty list, so a first tier with no loads also counts as
            // above-only; this flag later raises each first-tier item's expected elevation.
            bool aboveOnlyTier = loads[firstTierID].All(l => l.IsAbove);
            var items = new Dictionary<int, MinimumCostSizingStrategy.StrutSelectionCriteria>();
            // Because keys 1 to 5 were added above, this holds for any tier id in that range.
            if (loads.ContainsKey(firstTierID) && loads.ContainsKey(secondTierID))
            {
                var gravityLoads = new Dictionary<int, List<PointLoad>>();
                // gravityLoads holds the same list object as loads[firstTierID]. Appending the
                // second tier's loads therefore also grows that entry of loads, and the merged
                // list is what the optimizer sizes against.
                gravityLoads[firstTierID] = loads[firstTierID];
                gravityLoads[firstTierID].AddRange(loads[secondTierID]);

                // The delegate ignores the span it receives and always returns the merged loads.
                Func<double, Dictionary<int, List<PointLoad>>> getHangerGravityLoadsInFunc = (double span) => { return gravityLoads; };

                double supportSpan = hangerAttachment.Element.LookupParameterAssert(ParameterName.SupportSpan, false).AsDouble();
                var rodDiameters = Standards.GetAcceptableRodDiameterListForAllTiers(Document, ProjectSettings,
                                                                                     hangerAttachment.ConnectablesByTierDict);
                var optimizer = new MinimumCostSizingStrategy(Document);

                // Only firstTierID is flagged, and items[firstTierID].Strut is the strut later
                // turned into the double strut.
                items = optimizer.GetOptimalStrutCriteriaForHangerLoads(getHangerGravityLoadsInFunc, ref gravityLoads, ref supportSpan,
                                                                        new Dictionary<int, bool>() { { firstTierID, true } },
                                                                        rodDiameters);

                // Find the family symbol to get properties from
                FamilySymbol anchorFamilyType = null;
                // The current anchor symbol is looked up by the hanger's family name and type name
                // among generic model symbols.
                FamilyInstance hangerFamilyInstance = hangerAttachment.Element as FamilyInstance;
                if (hangerFamilyInstance != null)
                {
                    var anchorElement = Document.GetFirstOrDefaultFamilySymbol(BuiltInCategory.OST_GenericModel, hangerFamilyInstance.Symbol.Family.Name,
                                                                               hangerFamilyInstance.Name);
                    if (anchorElement != null)
                    {
                        anchorFamilyType = anchorElement as FamilySymbol;
                    }
                }

                // With no matching symbol the merge stops here, before any transaction starts; the
                // variable is reassigned to the new anchor later.
                if (anchorFamilyType == null)
                {
                    return;
                }

                using (var t = new Transaction(Document))
                {
                    t.Start("BRATERIO HangerWorks - Merge Tiers");

                    // Double strut that replaces the two merged tiers
                    double lowerAttachmentOffset = 0;
                    // Besides the double strut's element id, this reports lowerAttachmentOffset,
                    // which lowers the merged elevation and is added to the rod extension and the
                    // anchor's separation offset.
                    ElementId doubleStrutId = Standards.GetMultipleHangerLowerAttachmentElementId(Document, items[firstTierID].Strut, out lowerAttachmentOffset);

                    var catalog = HangerComponentCatalogManager.Instance;
                    HangerComponent upperComponent1 = catalog.GetHangerComponentByFamilyTypeName(UpperAttachment1);
                    HangerComponent upperComponent2 = catalog.GetHangerComponentByFamilyTypeName(UpperAttachment2);
                    HangerComponent middleComponent1 = catalog.GetHangerComponentByFamilyTypeName(MiddleAttachment1);
                    HangerComponent middleComponent2 = catalog.GetHangerComponentByFamilyTypeName(MiddleAttachment2);
                    HangerComponent lowerComponent1 = catalog.GetHangerComponentByFamilyTypeName(LowerAttachment1);
                    // Lower attachments 2 to 5 are looked up only when their visibility is
                    // Visible; otherwise they stay null and are skipped in the loop below.
                    HangerComponent lowerComponent2 = LowerAttachment2Visibility == Visibility.Visible ? catalog.GetHangerComponentByFamilyTypeName(LowerAttachment2) : null;
                    HangerComponent lowerComponent3 = LowerAttachment3Visibility == Visibility.Visible ? catalog.GetHangerComponentByFamilyTypeName(LowerAttachment3) : null;
                    HangerComponent lowerComponent4 = LowerAttachment4Visibility == Visibility.Visible ? catalog.GetHangerComponentByFamilyTypeName(LowerAttachment4) : null;
                    HangerComponent lowerComponent5 = LowerAttachment5Visibility == Visibility.Visible ? catalog.GetHangerComponentByFamilyTypeName(LowerAttachment5) : null;

                    Element upperElement1 = Standards.GetHangerComponentElement(Document, upperComponent1);
                    Element upperElement2 = Standards.GetHangerComponentElement(Document, upperComponent2);
                    Element middleElement1 = Standards.GetHangerComponentElement(Document, middleComponent1);
                    Element middleElement2 = Standards.GetHangerComponentElement(Document, middleComponent2);
                    var lowerElements = new[]
                    {
                        Standards.GetHangerComponentElement(Document, lowerComponent1),
                        Standards.GetHangerComponentElement(Document, lowerComponent2),
                        Standards.GetHangerComponentElement(Document, lowerComponent3),
                        Standards.GetHangerComponentElement(Document, lowerComponent4),
                        Standards.GetHangerComponentElement(Document, lowerComponent5)
                    };

                    // Collect the lower attachments with the elevation of their tier
                    var attachmentIds = new List<ElementId>();
                    var attachmentElevations = new List<double>();
                    // Array index i maps to tier i + 1, whose elevation parameter is read; null
                    // entries are skipped, so both lists keep the remaining tiers in order.
                    for (int tierIndex = 0; tierIndex < lowerElements.Length; tierIndex++)
                    {
                        if (lowerElements[tierIndex] == null)
                        {
                            continue;
                        }

                        attachmentIds.Add(lowerElements[tierIndex].Id);
                        attachmentElevations.Add(hangerAttachment.Element.LookupParameterAssert(ParameterName.GetAttachmentElevationParameterName(tierIndex + 1), false).AsDouble());
                    }

                    // Check whether the items of the first tier still line up with the double strut
                    bool manualAlignmentNeeded = false;
                    // Example: a second-tier elevation of 10.0, an offset of 0.25 and a
                    // heightRemoval of 0.5 give a merged elevation of 9.25.
                    double mergedElevation = attachmentElevations[secondTierID - 1] - lowerAttachmentOffset - heightRemoval;
                    foreach (IConnectable connectable in hangerAttachment.ConnectablesByTierDict[firstTierID])
                    {
                        double connectableElevation = attachmentElevations[firstTierID - 1];
                        if (aboveOnlyTier)
                        {
                            // Example: from a first-tier elevation of 9.0, an item of Height 0.2
                            // with WrapThickness 0.025 rises by 0.2 + 0.05 = 0.25 to 9.25,
                            // matching the merged elevation above.
                            connectableElevation += connectable.Height + connectable.WrapThickness * 2.0;
                        }

                        // One first-tier item outside HangerVerticalProximity is enough to require
                        // the warning, so the scan stops there.
                        if (Math.Abs(connectableElevation - mergedElevation) > ProjectSettings.HangerVerticalProximity)
                        {
                            manualAlignmentNeeded = true;
                            break;
                        }
                    }

                    // Example with four tiers, merging first 2 and second 3: ids [a1, a2, a3, a4]
                    // become [a1, a2, DS, a4] and then [a1, DS, a4], while elevations [e1, e2, e3,
                    // e4] become [e1, e3, e4].
                    attachmentIds[secondTierID - 1] = doubleStrutId;
                    attachmentIds.RemoveAt(firstTierID - 1);
                    attachmentElevations.RemoveAt(firstTierID - 1);

                    // Update the elevations of the remaining tiers
                    for (int tierIndex = 0; tierIndex < attachmentElevations.Count; tierIndex++)
                    {
                        // Elevations are written back from tier 1 up, to as many tiers as remain,
                        // so the example writes e1, e3 - heightRemoval and e4 to tiers 1, 2 and 3.
                        var elevationParameter = hangerAttachment.Element.LookupParameterAssert(ParameterName.GetAttachmentElevationParameterName(tierIndex + 1), false);
                        double elevation = attachmentElevations[tierIndex];
                        if (firstTierID.Equals(tierIndex + 1))
                        {
                            elevation -= heightRemoval;
                        }

                        elevationParameter.SetParameterValueWithRetry(elevation);
                    }

                    // Turn off merge tier flag
                    var mergeTierParameter = hangerAttachment.Element.LookupParameterAssert(ParameterName.GetAttachmentFacingDownParameterName(firstTierID), false);
                    // Setting the first tier's facing-down parameter to 0 turns its merge flag
                    // off.
                    mergeTierParameter.SetParameterValueWithRetry(0);

                    // Get family names
                    string familyTypeName = string.Empty;
                    Dictionary<string, FamilySymbolData> hangerComponentFamilySymbolDataDict = null;
                    // The remaining attachment count, one fewer than before the merge, selects the
                    // multiple-hanger family type name and its component symbol data.
                    Standards.GetMultipleHangerFamilyInfo(Document, attachmentIds.Count, out familyTypeName, out hangerComponentFamilySymbolDataDict);
                    double anchorRecessDepth1 = 0;
                    double anchorRecessDepth2 = 0;
                    double minimumRodExtension = 0;
                    double zoneRadius1 = 0;
                    double zoneRadius2 = 0;

                    // A missing recess depth parameter on either upper attachment leaves that
                    // depth at zero.
                    var anchorRecessDepth1Parameter = upperElement1.LookupParameter(ParameterName.AnchorSupportRecessDepth, false);
                    if (anchorRecessDepth1Parameter != null)
                    {
                        anchorRecessDepth1 = anchorRecessDepth1Parameter.AsDouble();
                    }
                    
                    var anchorRecessDepth2Parameter = upperElement2.LookupParameter(ParameterName.AnchorSupportRecessDepth, false);
                    if (anchorRecessDepth2Parameter != null)
                    {
                        anchorRecessDepth2 = anchorRecessDepth2Parameter.AsDouble();
                    }

                    // The rod extension is the project minimum plus the double strut's lower
                    // attachment offset.
                    minimumRodExtension = (ProjectSettings.Instance(Document).MinimumRodExtension + lowerAttachmentOffset);

                    // The zone of influence radii are read from the two upper attachments; a
                    // missing parameter leaves them at zero.
                    var zoneRadius1Parameter = upperElement1.LookupParameter(ParameterName.ZoneOfInfluenceRadius, false);
                    if (zoneRadius1Parameter != null)
                    {
                        zoneRadius1 = zoneRadius1Parameter.AsDouble();
                    }

                    var zoneRadius2Parameter = upperElement2.LookupParameter(ParameterName.ZoneOfInfluenceRadius, false);
                    if (zoneRadius2Parameter != null)
                    {
                        zoneRadius2 = zoneRadius2Parameter.AsDouble();
                    }

                    double multiTierSeparationHeight = 0;
                    if (middleComponent1 != null && middleComponent2 != null)
                    {
                        // The larger middle-component diameter is divided by 12.0; for example,
                        // diameters 0.375 and 0.5 give 0.5 / 12.0, about 0.0417.
                        multiTierSeparationHeight = Math.Max(middleComponent1.GetPropertyAsDouble(PropertyNameType.Diameter),
                                                                middleComponent2.GetPropertyAsDouble(PropertyNameType.Diameter)) / 12.0;
                    }

                    // Find new anchor
                    anchorFamilyType = Standards.GetMultipleHangerSymbol(Document, ProjectSettings, upperElement1.Id, upperElement2.Id,
                                                                        middleElement1.Id, middleElement2.Id, attachmentIds, hangerComponentFamilySymbolDataDict,
                                                                        familyTypeName, anchorRecessDepth1, anchorRecessDepth2, minimumRodExtension,
                                                                        zoneRadius1, zoneRadius2, lowerAttachmentOffset + multiTierSeparationHeight);


                    // Update Anchor Block
                    hangerAttachment.Element.ChangeTypeId(anchorFamilyType.Id);

                    // The new anchor symbol is built from both upper, both middle and the
                    // remaining lower attachments, with the offset plus separation height as its
                    // last argument. Changing the hanger to that symbol is the final model change
                    // before this commit.
                    t.CommitAndLog();

                    if (manualAlignmentNeeded)
                    {
                        // As with strut toggling, the alignment warning follows the commit, so the
                        // merge is kept in the model.
                        FabPro1.MessageBoxShow("The items originally hung on the lower tier need to be manually aligned with the new double strut.",
                                               MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                }
            }
        }
    }
}
