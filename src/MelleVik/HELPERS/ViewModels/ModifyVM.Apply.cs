/*
 * Validates the hanger or seismic-support components chosen in this view model and applies them to
 * Revit elements by switching each element to a matching family type. CompatibleSelections
 * resolves the chosen family type names through the shared HangerComponentCatalogManager and
 * checks that each piece is present and fits its neighbour. It reports the first problem through
 * an out string. The three Apply methods read the same view-model properties, find the matching
 * document elements through Standards, and read recess, elevation, radius and size values from
 * their parameters. Each then regenerates the document, asks Standards for a FamilySymbol built
 * from those ids and values, and calls ChangeTypeId on the element.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using Visibility = System.Windows.Visibility;
using Autodesk.Revit.DB;
using HangerWorks_OLD.ObroLix_Code;
using MelleVik.Common;
using MelleVik.HELPERS.Extensions;
using MelleVik.HELPERS.Reports.Models;
using MelleVik.MepSystems;

namespace MelleVik.HELPERS.ViewModels
{
    public partial class ModifyVM : INotifyPropertyChanged
    {
        /// <summary>
        /// Returns true with an empty sError unless a check fails, and stops at the first failure,
        /// leaving one of two fixed messages in sError. Hanger checks run only when
        /// ApplyHangerEnabled is set and at least one element is selected. Otherwise, for example
        /// with hangers enabled but Elements empty, the seismic branch is tried instead. If neither
        /// branch applies, the method returns true without checking anything.
        /// </summary>
        bool CompatibleSelections(out string sError)
        {
            sError = string.Empty;
            if (this.ApplyHangerEnabled && this.Elements.Count >= 1)
            {
                SystemType systemType;
                // Only the first selected element is passed to the filter, and the system type it
                // returns is not read later in this method.
                _ConnectableFilter.AllowElement(this.Elements[0], out systemType);

                // The single-rod layout is checked before the double-rod one. If neither panel is
                // Visible, the hanger branch performs no checks and the method returns true.
                if (this.SingleRodHangerVisibility == Visibility.Visible)
                {
                    HangerComponent upperAttachment1 = HangerComponentCatalogManager.Instance.GetHangerComponentByFamilyTypeName(this.UpperAttachment1);
                    HangerComponent middleAttachment1 = HangerComponentCatalogManager.Instance.GetHangerComponentByFamilyTypeName(this.MiddleAttachment1);
                    HangerComponent lowerAttachment1 = HangerComponentCatalogManager.Instance.GetHangerComponentByFamilyTypeName(this.LowerAttachment1);
                    // A name that the catalog cannot resolve comes back as null, so a blank or
                    // unknown selection is reported as "not specified" before any compatibility
                    // call is made on a null component.
                    if (upperAttachment1 == null || middleAttachment1 == null || lowerAttachment1 == null)
                    {
                        sError = "A required component is not specified.";
                        return false;
                    }
                    // Compatibility is checked along the chain: upper to middle, then middle to
                    // lower. The whole chain must pass before the lower piece is tested against
                    // its required type.
                    if (!upperAttachment1.IsCompatibleWith(middleAttachment1) ||
                        !middleAttachment1.IsCompatibleWith(lowerAttachment1))
                    {
                        sError = "A specified component is not compatible.";
                        return false;
                    }
                    // Even when the chain fits, the lower piece must also be compatible with the
                    // component type stored in LowerAttachment1ComponentType.
                    if (!lowerAttachment1.IsCompatibleWith(this.LowerAttachment1ComponentType))
                    {
                        sError = "A specified component is not compatible.";
                        return false;
                    }
                }
                else if (this.DoubleRodHangerVisibility == Visibility.Visible)
                {
                    HangerComponent upperAttachment1 = HangerComponentCatalogManager.Instance.GetHangerComponentByFamilyTypeName(this.UpperAttachment1);
                    HangerComponent upperAttachment2 = HangerComponentCatalogManager.Instance.GetHangerComponentByFamilyTypeName(this.UpperAttachment2);
                    HangerComponent middleAttachment1 = HangerComponentCatalogManager.Instance.GetHangerComponentByFamilyTypeName(this.MiddleAttachment1);
                    HangerComponent middleAttachment2 = HangerComponentCatalogManager.Instance.GetHangerComponentByFamilyTypeName(this.MiddleAttachment2);
                    HangerComponent lowerAttachment1 = HangerComponentCatalogManager.Instance.GetHangerComponentByFamilyTypeName(this.LowerAttachment1);
                    // Because && binds tighter than ||, upper 1, upper 2 and middle 1 are always
                    // required. Middle 2 and lower 1 are required only when middle 1 is not a
                    // Strap. For example, with a Strap as middle 1, a missing middle 2 still
                    // passes this check.
                    if (upperAttachment1 == null || upperAttachment2 == null || middleAttachment1 == null ||
                        middleAttachment1.ComponentType != HangerComponentType.Strap && (middleAttachment2 == null || lowerAttachment1 == null))
                    {
                        sError = "A required component is not specified.";
                        return false;
                    }
                    // Upper 1 must always fit middle 1. The second rod pair (upper 2 with middle
                    // 2) is checked only when middle 1 is not a Strap, which is the same condition
                    // under which those pieces were required above.
                    if (!upperAttachment1.IsCompatibleWith(middleAttachment1) ||
                        middleAttachment1.ComponentType != HangerComponentType.Strap && !upperAttachment2.IsCompatibleWith(middleAttachment2))
                    {
                        sError = "A specified component is not compatible.";
                        return false;
                    }
                    // With a Strap as middle 1, the lower piece is never paired against the rods.
                    // Otherwise a Strut lower piece is exempt and any other type must fit both
                    // middle rods.
                    if (middleAttachment1.ComponentType != HangerComponentType.Strap)
                    {
                        if (!lowerAttachment1.ComponentType.Equals(HangerComponentType.Strut))
                        {
                            if (!middleAttachment1.IsCompatibleWith(lowerAttachment1) ||
                                !middleAttachment2.IsCompatibleWith(lowerAttachment1))
                            {
                                sError = "A specified component is not compatible.";
                                return false;
                            }
                        }
                    }
                    // Lower slots 2 to 5 are optional. Each one is resolved and checked only when
                    // its slot is Visible, so hidden slots stay null and are ignored.
                    HangerComponent lowerAttachment2 = null;
                    HangerComponent lowerAttachment3 = null;
                    HangerComponent lowerAttachment4 = null;
                    HangerComponent lowerAttachment5 = null;
                    // Each visible extra slot follows the same rule as lower 1: it must resolve to
                    // a component, and unless it is a Strut it must be compatible with both middle
                    // rods.
                    if (this.LowerAttachment2Visibility == Visibility.Visible)
                    {
                        lowerAttachment2 = HangerComponentCatalogManager.Instance.GetHangerComponentByFamilyTypeName(this.LowerAttachment2);
                        if (lowerAttachment2 == null)
                        {
                            sError = "A required component is not specified.";
                            return false;
                        }
                        if (!lowerAttachment2.ComponentType.Equals(HangerComponentType.Strut))
                        {
                            if (!middleAttachment1.IsCompatibleWith(lowerAttachment2) ||
                                !middleAttachment2.IsCompatibleWith(lowerAttachment2))
                            {
                                sError = "A specified component is not compatible.";
                                return false;
                            }
                        }
                    }
                    if (this.LowerAttachment3Visibility == Visibility.Visible)
                    {
                        lowerAttachment3 = HangerComponentCatalogManager.Instance.GetHangerComponentByFamilyTypeName(this.LowerAttachment3);
                        if (lowerAttachment3 == null)
                        {
                            sError = "A required component is not specified.";
                            return false;
                        }
                        if (!lowerAttachment3.ComponentType.Equals(HangerComponentType.Strut))
                        {
                            if (!middleAttachment1.IsCompatibleWith(lowerAttachment3) ||
                                !middleAttachment2.IsCompatibleWith(lowerAttachment3))
                            {
                                sError = "A specified component is not compatible.";
                                return false;
                            }
                        }
                    }
                    if (this.LowerAttachment4Visibility == Visibility.Visible)
                    {
                        lowerAttachment4 = HangerComponentCatalogManager.Instance.GetHangerComponentByFamilyTypeName(this.LowerAttachment4);
                        if (lowerAttachment4 == null)
                        {
                            sError = "A required component is not specified.";
                            return false;
                        }
                        if (!lowerAttachment4.ComponentType.Equals(HangerComponentType.Strut))
                        {
                            if (!middleAttachment1.IsCompatibleWith(lowerAttachment4) ||
                                !middleAttachment2.IsCompatibleWith(lowerAttachment4))
                            {
                                sError = "A specified component is not compatible.";
                                return false;
                            }
                        }
                    }
                    if (this.LowerAttachment5Visibility == Visibility.Visible)
                    {
                        lowerAttachment5 = HangerComponentCatalogManager.Instance.GetHangerComponentByFamilyTypeName(this.LowerAttachment5);
                        if (lowerAttachment5 == null)
                        {
                            sError = "A required component is not specified.";
                            return false;
                        }
                        if (!lowerAttachment5.ComponentType.Equals(HangerComponentType.Strut))
                        {
                            if (!middleAttachment1.IsCompatibleWith(lowerAttachment5) ||
                                !middleAttachment2.IsCompatibleWith(lowerAttachment5))
                            {
                                sError = "A specified component is not compatible.";
                                return false;
                            }
                        }
                    }
                }
            }
            else if (this.ApplySeismicSupportEnabled)
            {
                HangerComponent upperAttachment1 = HangerComponentCatalogManager.Instance.GetHangerComponentByFamilyTypeName(this.SSUpperAttachment);
                HangerComponent brace = HangerComponentCatalogManager.Instance.GetHangerComponentByFamilyTypeName(this.SSBrace);
                if (upperAttachment1 == null || brace == null)
                {
                    sError = "A required component is not specified.";
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Converts one element into a single-rod hanger. It resolves the upper, middle and lower
        /// components, reads their dimension parameters, and switches the element's type to the
        /// symbol Standards returns. If any of the three component elements is missing from the
        /// document, or no symbol or FamilyInstance is available, the element is left unchanged.
        /// </summary>
        void ApplySingleRodHanger(Element element)
        {
            if (!string.IsNullOrEmpty(this.BaseLevel))
            {
                // The element's "Level" parameter is read as an element id. An invalid id, or an
                // id that does not point to a Level, ends this level block without changes.
                Parameter lparam = element.LookupParameter("Level");
                if (lparam != null)
                {
                    ElementId levelId = lparam.AsElementId();
                    if (!levelId.Equals(ElementId.InvalidElementId))
                    {
                        Element levelElement = element.Document.GetElement(levelId);
                        if (levelElement is Level)
                        {
                            Level currentLevel = (Level)levelElement;
                            if (this.BaseLevel != currentLevel.Name)
                            {
                                BradeLia.Revit.Utilities.LevelUtils.GetLevels(element.Document).Where(l => l.Name == this.BaseLevel).FirstOrDefault();
                            }
                        }
                    }
                }
            }

            HangerComponent upperAttachment1 = HangerComponentCatalogManager.Instance.GetHangerComponentByFamilyTypeName(this.UpperAttachment1);
            HangerComponent middleAttachment1 = HangerComponentCatalogManager.Instance.GetHangerComponentByFamilyTypeName(this.MiddleAttachment1);
            HangerComponent lowerAttachment1 = HangerComponentCatalogManager.Instance.GetHangerComponentByFamilyTypeName(this.LowerAttachment1);

            // Catalog components are mapped to the family elements loaded in this view model's
            // Document. All three must exist before any parameter is read.
            Element upperAttachment1Element = Standards.GetHangerComponentElement(this.Document, upperAttachment1);
            Element middleAttachment1Element = Standards.GetHangerComponentElement(this.Document, middleAttachment1);
            Element lowerAttachment1Element = Standards.GetHangerComponentElement(this.Document, lowerAttachment1);

            if (upperAttachment1Element != null && middleAttachment1Element != null && lowerAttachment1Element != null)
            {
                double anchor1RecessLength = 0, anchor2RecessLength = 0;
                double anchorElevation = 0, zoneRadius = 0;

                // Recess depth on the upper piece, recess into the clamp on the lower piece, and
                // the zone-of-influence radius on the upper piece are optional. Each stays 0 when
                // its parameter is absent.
                Parameter parameter = ParameterHelper.LookupParameter(upperAttachment1Element, ParameterName.AnchorSupportRecessDepth, false);
                if (parameter != null)
                {
                    anchor1RecessLength = parameter.AsDouble();
                }
                parameter = ParameterHelper.LookupParameter(lowerAttachment1Element, ParameterName.SupportRecessIntoClamp, false);
                if (parameter != null)
                {
                    anchor2RecessLength = parameter.AsDouble();
                }
                // The clamp-top elevation is read through the Assert lookup and used without a
                // null check, so the lower attachment family is expected to carry this parameter.
                anchorElevation = ParameterHelper.LookupParameterAssert(lowerAttachment1Element, ParameterName.AttachmentElevationToClampTop, false).AsDouble();

                parameter = ParameterHelper.LookupParameter(upperAttachment1Element, ParameterName.ZoneOfInfluenceRadius, false);
                if (parameter != null)
                {
                    zoneRadius = parameter.AsDouble();
                }

                // The document is regenerated so that the symbol lookup below works against an
                // up-to-date model.
                this.Document.Regenerate();

                // The lower piece's component type, the three element ids and the four measured
                // values together select or build the hanger type.
                FamilySymbol symbol = Standards.GetSingleHangerSymbol(this.Document, this.ProjectSettings,
                    lowerAttachment1.ComponentType, upperAttachment1Element.Id, middleAttachment1Element.Id, lowerAttachment1Element.Id,
                    anchor1RecessLength, anchor2RecessLength, anchorElevation, zoneRadius);
                // The type is changed only when a symbol was found and the element really is a
                // FamilyInstance. Otherwise the element keeps its current type.
                FamilyInstance instance = element as FamilyInstance;
                if (symbol != null && instance != null)
                {
                    instance.ChangeTypeId(symbol.Id);
                }
            }
        }

        /// <summary>
        /// Converts one element into a double-rod hanger, either a single hanger with a double
        /// support or a multiple-strut trapeze. It resolves up to nine components and collects the
        /// ids of the lower struts. It then chooses the two-piece-clamp path or the multiple-hanger
        /// path, computes anchor and strut values, and switches the element to the resulting
        /// symbol.
        /// </summary>
        void ApplyDoubleRodHanger(Element element)
        {
            // The ray tracer is used only by the two-piece-clamp path, to build the system graph
            // and locate what the hanger carries.
            RayTracer _RayTracer = new RayTracer(this.Document);

            if (!string.IsNullOrEmpty(this.BaseLevel))
            {
                Parameter lparam = element.LookupParameter("Level");
                if (lparam != null)
                {
                    ElementId levelId = lparam.AsElementId();
                    if (!levelId.Equals(ElementId.InvalidElementId))
                    {
                        Element levelElement = element.Document.GetElement(levelId);
                        if (levelElement is Level)
                        {
                            Level currentLevel = (Level)levelElement;
                            if (this.BaseLevel != currentLevel.Name)
                            {
                                BradeLia.Revit.Utilities.LevelUtils.GetLevels(element.Document).Where(l => l.Name == this.BaseLevel).FirstOrDefault();
                            }
                        }
                    }
                }
            }

            HangerComponent upperAttachment1 = HangerComponentCatalogManager.Instance.GetHangerComponentByFamilyTypeName(this.UpperAttachment1);
            HangerComponent upperAttachment2 = HangerComponentCatalogManager.Instance.GetHangerComponentByFamilyTypeName(this.UpperAttachment2);
            HangerComponent middleAttachment1 = HangerComponentCatalogManager.Instance.GetHangerComponentByFamilyTypeName(this.MiddleAttachment1);
            HangerComponent middleAttachment2 = HangerComponentCatalogManager.Instance.GetHangerComponentByFamilyTypeName(this.MiddleAttachment2);
            HangerComponent lowerAttachment1 = HangerComponentCatalogManager.Instance.GetHangerComponentByFamilyTypeName(this.LowerAttachment1);
            HangerComponent lowerAttachment2 = null;
            HangerComponent lowerAttachment3 = null;
            HangerComponent lowerAttachment4 = null;
            HangerComponent lowerAttachment5 = null;
            // Hidden lower slots are never resolved, so their component, and the element looked up
            // for it, start out as null.
            if (this.LowerAttachment2Visibility == Visibility.Visible)
            {
                lowerAttachment2 = HangerComponentCatalogManager.Instance.GetHangerComponentByFamilyTypeName(this.LowerAttachment2);
            }
            if (this.LowerAttachment3Visibility == Visibility.Visible)
            {
                lowerAttachment3 = HangerComponentCatalogManager.Instance.GetHangerComponentByFamilyTypeName(this.LowerAttachment3);
            }
            if (this.LowerAttachment4Visibility == Visibility.Visible)
            {
                lowerAttachment4 = HangerComponentCatalogManager.Instance.GetHangerComponentByFamilyTypeName(this.LowerAttachment4);
            }
            if (this.LowerAttachment5Visibility == Visibility.Visible)
            {
                lowerAttachment5 = HangerComponentCatalogManager.Instance.GetHangerComponentByFamilyTypeName(this.LowerAttachment5);
            }

            Element upperAttachment1Element = Standards.GetHangerComponentElement(this.Document, upperAttachment1);
            Element upperAttachment2Element = Standards.GetHangerComponentElement(this.Document, upperAttachment2);
            Element middleAttachment1Element = Standards.GetHangerComponentElement(this.Document, middleAttachment1);
            Element middleAttachment2Element = Standards.GetHangerComponentElement(this.Document, middleAttachment2);
            Element lowerAttachment1Element = Standards.GetHangerComponentElement(this.Document, lowerAttachment1);
            Element lowerAttachment2Element = Standards.GetHangerComponentElement(this.Document, lowerAttachment2);
            Element lowerAttachment3Element = Standards.GetHangerComponentElement(this.Document, lowerAttachment3);
            Element lowerAttachment4Element = Standards.GetHangerComponentElement(this.Document, lowerAttachment4);
            Element lowerAttachment5Element = Standards.GetHangerComponentElement(this.Document, lowerAttachment5);

            // Lower strut ids are gathered in slot order 1 to 5, skipping any slot whose element
            // was not found. For example, if only slots 1 and 3 resolve, the list holds two ids
            // and lowerStrutCount is 2.
            List<ElementId> lowerStrutElementIds = new List<ElementId>();
            if (lowerAttachment1Element != null)
            {
                lowerStrutElementIds.Add(lowerAttachment1Element.Id);
            }
            if (lowerAttachment2Element != null)
            {
                lowerStrutElementIds.Add(lowerAttachment2Element.Id);
            }
            if (lowerAttachment3Element != null)
            {
                lowerStrutElementIds.Add(lowerAttachment3Element.Id);
            }
            if (lowerAttachment4Element != null)
            {
                lowerStrutElementIds.Add(lowerAttachment4Element.Id);
            }
            if (lowerAttachment5Element != null)
            {
                lowerStrutElementIds.Add(lowerAttachment5Element.Id);
            }

            string sFamilyName = "";
            Dictionary<string, FamilySymbolData> hangerTypeDictData = null;
            int lowerStrutCount = lowerStrutElementIds.Count;
            // Because && binds tighter than ||, the two-piece path is taken either when lower 1 is
            // a TwoPieceClamp, or when no lower strut, no middle 2 element and no lower 1 element
            // were found at all.
            bool isTwoPieceClamp = lowerAttachment1 != null && lowerAttachment1.ComponentType == HangerComponentType.TwoPieceClamp ||
                lowerStrutCount == 0 && middleAttachment2Element == null && lowerAttachment1Element == null;
            ConnectableBase hangable = null;            
            if (isTwoPieceClamp)
            {
                // The graph starts empty. Elements whose bounding boxes meet this element's
                // bounding box and whose category is in the MEP traversable set are then added to
                // it as connectables.
                var graph = SystemGraphCollectionExtensions.Create(element.Document, _RayTracer, new List<Element>());
                var transitiveElementIds = BradeLia.Revit.Utilities.ElementSelections.GetElements(Document, element.get_BoundingBox(null), null)
                    .Where(p => p.Category != null && BradeLia.Revit.ElementDistillation.CategoryHelpers.MEPTraversableCategories.Contains((BuiltInCategory)p.Category.Id.IntegerValue))
                    .Select(p => p.Id).ToList();
                graph.AddConnectables(transitiveElementIds);

                // The hanger attachment search groups the connectables it finds by tier. The first
                // connectable enumerated across all tiers is taken as the thing being hung.
                var attachmentResults = element.GetHangerAttachment(graph, ProjectSettings.Instance(element.Document), _RayTracer);
                hangable = attachmentResults.ConnectablesByTierDict.Values.SelectMany(c => c).Cast<ConnectableBase>().FirstOrDefault();

                // If nothing hangable is found, the method returns before any parameter is read or
                // any type is changed.
                if (hangable == null) { return; }
                // The family name for the single-hanger double-support case is derived from the
                // hangable connectable. For multiple hangers, it comes together with type data
                // keyed by lower strut count.
                Standards.GetSingleHangerDoubleSupportFamilyInfo(ProjectSettings, hangable, out sFamilyName);
            }
            else
            {
                Standards.GetMultipleHangerFamilyInfo(this.Document, lowerStrutCount, out sFamilyName, out hangerTypeDictData);
            }

            double anchor1RecessLength = 0, anchor2RecessLength = 0;
            double anchorElevation = 0, zoneRadius1 = 0, zoneRadius2 = 0;

            // Each upper attachment supplies its own recess depth. A missing parameter leaves that
            // value at 0.
            Parameter parameter = ParameterHelper.LookupParameter(upperAttachment1Element, ParameterName.AnchorSupportRecessDepth, false);
            if (parameter != null)
            {
                anchor1RecessLength = parameter.AsDouble();
            }

            parameter = ParameterHelper.LookupParameter(upperAttachment2Element, ParameterName.AnchorSupportRecessDepth, false);
            if (parameter != null)
            {
                anchor2RecessLength = parameter.AsDouble();
            }

            double lowerStrutHeight = 0;
            Parameter lowerStrutHeightParameter = null;
            // The lower strut height comes from the ProfileHeight of lower 1 only. It stays 0 when
            // lower 1 has no element or no such parameter.
            if (lowerAttachment1Element != null)
            {
                lowerStrutHeightParameter = ParameterHelper.LookupParameter(lowerAttachment1Element, ParameterName.ProfileHeight, false);
            }
            if (lowerStrutHeightParameter != null)
            {
                lowerStrutHeight = lowerStrutHeightParameter.AsDouble();
                Parameter lowerStrutTypeParameter = ParameterHelper.LookupParameter(lowerAttachment1Element, ParameterName.DoubleStrut, false);

                // A DoubleStrut flag equal to 1 doubles the profile height. For example, a height
                // of 0.125 becomes 0.25.
                if (lowerStrutTypeParameter != null && lowerStrutTypeParameter.AsInteger() == 1)
                {
                    lowerStrutHeight *= 2;
                }
            }
            // The anchor elevation is the project's minimum rod extension plus the strut height.
            // For example, an extension of 0.5 with a doubled strut of 0.25 gives 0.75.
            anchorElevation = ProjectSettings.Instance(this.Document).MinimumRodExtension + lowerStrutHeight;

            // Each upper attachment supplies its own zone-of-influence radius, and both radii are
            // passed on to the symbol lookup.
            parameter = ParameterHelper.LookupParameter(upperAttachment1Element, ParameterName.ZoneOfInfluenceRadius, false);
            if (parameter != null)
            {
                zoneRadius1 = parameter.AsDouble();
            }

            parameter = ParameterHelper.LookupParameter(upperAttachment2Element, ParameterName.ZoneOfInfluenceRadius, false);
            if (parameter != null)
            {
                zoneRadius2 = parameter.AsDouble();
            }

            // The document is regenerated before the element's current type is read and a symbol
            // is chosen.
            this.Document.Regenerate();

            FamilyInstance instance = element as FamilyInstance;
            FamilySymbol lowerTrussPiece = instance.Symbol;
            double lowerStrutBufferDistance = 0;
            // The buffer is the larger of the two middle rod diameters divided by 12. For example,
            // diameters 0.375 and 0.5 give 0.5 / 12 ≈ 0.0417. It stays 0 unless both middle
            // components were resolved.
            if (middleAttachment1 != null && middleAttachment2 != null)
            {
                lowerStrutBufferDistance = Math.Max(middleAttachment1.GetPropertyAsDouble(PropertyNameType.Diameter),
                    middleAttachment2.GetPropertyAsDouble(PropertyNameType.Diameter)) / 12.0;
            }

            FamilySymbol symbol = null;
            if (isTwoPieceClamp)
            {
                // The support span is read from the element's current type, not from the instance,
                // and is 0 when that type has no SupportSpan parameter.
                Element elementType = element.Document.GetElement(element.GetTypeId());

                double supportSpan = 0;
                Parameter supportSpanParam = ParameterHelper.LookupParameter(elementType, ParameterName.SupportSpan, false);
                if (supportSpanParam != null)
                {
                    supportSpan = supportSpanParam.AsDouble();
                }
                // The trapeze height is the hangable's apparent trade size divided by 12. The size
                // is computed with insulation counted or not, depending on whether insulation is
                // enabled for this element as a connectable.
                double trapezeH = hangable.GetApparentTradeSize(this.ProjectSettings, HangerWorks_OLD.ObroLix_Code.HangerAttachmentExtensions.IsInsulationEnabled(GetAsConnectable(element))) / 12.0d;

                // In this path middle 2 and lower 1 may have no element, so their ids are passed
                // with ?. and may be null.
                symbol = Standards.GetSingleHangerDoubleSupportSymbol(Document, ProjectSettings,
                    upperAttachment1Element.Id, upperAttachment2Element.Id, middleAttachment1Element.Id, middleAttachment2Element?.Id, lowerAttachment1Element?.Id,
                    anchor1RecessLength,
                    anchor2RecessLength,
                    anchorElevation,
                    zoneRadius1,
                    zoneRadius2,
                    supportSpan,
                    trapezeH,
                    sFamilyName);
            }
            else
            {
                // The multiple-hanger symbol receives every lower strut id, the per-count type
                // data, and a strut clearance equal to the strut height plus the rod-diameter
                // buffer.
                symbol = Standards.GetMultipleHangerSymbol(Document, ProjectSettings,
                    upperAttachment1Element.Id, upperAttachment2Element.Id, middleAttachment1Element.Id, middleAttachment2Element.Id,
                    lowerStrutElementIds,
                    hangerTypeDictData,
                    sFamilyName,
                    anchor1RecessLength,
                    anchor2RecessLength,
                    anchorElevation,
                    zoneRadius1,
                    zoneRadius2,
                    lowerStrutHeight + lowerStrutBufferDistance);
            }

            // As in the single-rod case, the type is changed only when both a symbol and a
            // FamilyInstance are available.
            if (symbol != null && instance != null)
            {
                instance.ChangeTypeId(symbol.Id);
            }
        }

        /// <summary>
        /// Converts one element into a seismic support. It first optionally moves the anchor
        /// elevation to the chosen deck. It then resolves the upper attachment and brace, keeps the
        /// element's current upper and lower hardware ids, and switches it to a seismic or kit
        /// symbol built from those ids.
        /// </summary>
        void ApplySeismicSupport(Element element)
        {
            RayTracer _RayTracer = new RayTracer(this.Document);

            // The anchor-level step runs only when an anchor level name is chosen. The base
            // elevation defaults to 0 when the element has no valid Level.
            if (!string.IsNullOrEmpty(this.SSAnchorLevel))
            {
                double dBaseElevation = 0;
                Parameter levelParam = element.LookupParameter("Level");
                if (levelParam != null)
                {
                    ElementId levelId = levelParam.AsElementId();
                    if (!levelId.Equals(ElementId.InvalidElementId))
                    {
                        Element levelElement = element.Document.GetElement(levelId);
                        if (levelElement is Level)
                        {
                            Level currentLevel = (Level)levelElement;
                            dBaseElevation = currentLevel.ProjectElevation;
                        }
                    }
                }

                // Anchor1Elevation is stored relative to the element's level. The current deck is
                // the enabled one whose cutoff, minus the level elevation, lies within 0.01 of
                // that value. For example, level 10 with anchor 12 matches a deck cutoff of
                // 22.005.
                Parameter parameterAnchorElevation = element.LookupParameter(ParameterName.Anchor1Elevation);
                if (parameterAnchorElevation != null)
                {
                    string sCurrentLevel = "";
                    Deck deck = ProjectSettings.Instance(element.Document).Decks.Where(d => d.IsEnabled && Math.Abs(d.CutoffProjectElevation - dBaseElevation - parameterAnchorElevation.AsDouble()) < .01).FirstOrDefault();
                    if (deck != null)
                    {
                        sCurrentLevel = deck.LevelName;
                    }

                    // When no deck matches, sCurrentLevel stays empty. Since SSAnchorLevel is
                    // non-empty here, the enabled deck with that name is then always looked up.
                    if (this.SSAnchorLevel != sCurrentLevel)
                    {
                        Deck deckNew = ProjectSettings.Instance(element.Document).Decks.Where(d => d.IsEnabled && d.LevelName == this.SSAnchorLevel).FirstOrDefault();
                        if (deckNew != null)
                        {
                            // The new value is made relative to the level again. For example, a
                            // cutoff of 25 on level 10 sets the anchor to 15. The 4 is passed
                            // through to the retrying setter, and nothing is written when no
                            // enabled deck has the chosen name.
                            ParameterHelper.SetParameterValueWithRetry(parameterAnchorElevation, deckNew.CutoffProjectElevation - dBaseElevation, 4);
                        }
                    }
                }
            }

            // The element's "Level" parameter is read as an element id, and the block ends without
            // changes unless it points to a Level.
            if (!string.IsNullOrEmpty(this.SSBaseLevel))
            {
                Parameter lparam = element.LookupParameter("Level");
                if (lparam != null)
                {
                    ElementId levelId = lparam.AsElementId();
                    if (!levelId.Equals(ElementId.InvalidElementId))
                    {
                        Element levelElement = element.Document.GetElement(levelId);
                        if (levelElement is Level)
                        {
                            Level currentLevel = (Level)levelElement;
                            if (this.SSBaseLevel != currentLevel.Name)
                            {
                                BradeLia.Revit.Utilities.LevelUtils.GetLevels(element.Document).Where(l => l.Name == this.SSBaseLevel).FirstOrDefault();
                            }
                        }
                    }
                }
            }

            HangerComponent upperAttachment = HangerComponentCatalogManager.Instance.GetHangerComponentByFamilyTypeName(this.SSUpperAttachment);
            HangerComponent brace = HangerComponentCatalogManager.Instance.GetHangerComponentByFamilyTypeName(this.SSBrace);

            Element upperAttachmentElement = Standards.GetHangerComponentElement(this.Document, upperAttachment);
            Element braceElement = Standards.GetHangerComponentElement(this.Document, brace);

            // Nothing is changed unless both the upper attachment and the brace resolve to
            // elements in the document.
            if (upperAttachmentElement != null && braceElement != null)
            {
                FamilyInstance instance = element as FamilyInstance;
                // Hardware types are read from the element's current family type. If either
                // parameter is missing, the method returns without changing the element.
                Parameter upperHardwareParam = ParameterHelper.LookupParameter(instance.Symbol, ParameterName.UpperHardwareType, false);
                if (upperHardwareParam == null) { return; }
                Parameter lowerHardwareParam = ParameterHelper.LookupParameter(instance.Symbol, ParameterName.LowerHardwareType, false);
                if (lowerHardwareParam == null) { return; }

                // The current hardware ids are carried into the new symbol, so the upper and lower
                // hardware stay the same while the attachment and brace change.
                ElementId upperAttachmentId = upperHardwareParam.AsElementId();
                ElementId lowerAttachmentId = lowerHardwareParam.AsElementId();

                // Regeneration happens after any anchor elevation write above, so the symbol
                // lookup sees the updated model.
                this.Document.Regenerate();

                FamilySymbol symbol;
                // Elements of the kit family named in this literal take a separate path that also
                // needs the product code from the element's type. All other families use the
                // general seismic support lookup.
                if (element != null && ((FamilyInstance)element).Symbol.FamilyName == "Gripple Seismic Kit")
                {
                    string productCode;
                    ParameterHelper.LookupParameterValue(element.Document.GetElement(element.GetTypeId()), ParameterName.GrippleProductCode, false, out productCode);
                    symbol = Standards.GetGrippleSeismicKitSymbol(ProjectSettings, this.Document, upperAttachmentElement.Id, upperAttachmentId, braceElement.Id, lowerAttachmentId, productCode);
                }
                else
                {
                    symbol = Standards.GetSeismicSupportSymbol(ProjectSettings, this.Document, upperAttachmentElement.Id, upperAttachmentId, braceElement.Id, lowerAttachmentId);
                }
                // The element is cast again here, and the type is changed only when a symbol was
                // returned.
                FamilyInstance instanceFinal = element as FamilyInstance;
                if (symbol != null && instanceFinal != null)
                {
                    instanceFinal.ChangeTypeId(symbol.Id);
                }
            }
        }
    }
}
