/*
 * Fills the modify window's attachment and material specification lists from the hanger component
 * catalog, and writes the window's edits back to the selected Revit elements. The populate methods
 * only append ComboBoxItemWithTooltip entries to LowerAttachments, MiddleAttachments,
 * UpperAttachments and MaterialSpecifications, so whatever clears those collections has to run
 * before them. getLowerAttachmentSize has to run before the lower-attachment populate methods: it
 * sets LowerAttachment1ComponentType, which they read to decide whether to add anything, and the
 * size it returns is the dSize filter they take. SaveChanges checks the selection first. It then
 * opens one transaction and applies system weights, hanger attachments or seismic support, in that
 * priority. Finally it clears all three apply flags.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Visibility = System.Windows.Visibility;

using Autodesk.Revit.DB;

using Calrerel.BRATERIO.Revit.UserControls;

using MelleVik.Common;
using MelleVik.MepSystems;
using MelleVik.HELPERS.Extensions;
using MelleVik.HELPERS.Reports.Models;

namespace MelleVik.HELPERS.ViewModels
{
    /// <summary>
    /// Modify Window View Model.
    /// </summary>
    public partial class ModifyVM : INotifyPropertyChanged
    {
        /// <summary>
        /// Get the lower attachment size.
        /// </summary>
        /// <param name="lowerComponentName"></param>
        /// <returns>Size.</returns>
        private double getLowerAttachmentSize(string lowerComponentName)
        {
            // Stays 0 when the component is not found or is a type with no size rule here, such as
            // a strut; the populate methods read a size of 0 as no size filter at all.
            double size = 0;
            // The catalog is searched by the family type name shown in the lower attachment combo
            // box, so a name typed or renamed outside the catalog ends in the Unknown branch
            // below.
            HangerComponent hangerComponent = HangerComponentCatalogManager.Instance.GetHangerComponentByFamilyTypeName(lowerComponentName);
            if (hangerComponent != null)
            {
                // Recorded as a side effect because the lower-attachment populate methods read it
                // to decide which component families may be offered.
                LowerAttachment1ComponentType = hangerComponent.ComponentType;
                if (LowerAttachment1ComponentType == HangerComponentType.Clamp)
                {
                    // Clamps are sized by the SizeEMT property, while the clevis-like types below
                    // use TradeSize. populateLowerAttachmentClamps filters on the same SizeEMT
                    // property, so the two reads must stay in step.
                    size = hangerComponent.GetPropertyAsDouble(PropertyNameType.SizeEMT);
                }
                else if (LowerAttachment1ComponentType == HangerComponentType.Clevis ||
                            LowerAttachment1ComponentType == HangerComponentType.RollerClevis ||
                            LowerAttachment1ComponentType == HangerComponentType.Teardrop ||
                            LowerAttachment1ComponentType == HangerComponentType.RoundHangerStrap)
                {
                    // Clevis, roller clevis, teardrop and round hanger strap all share TradeSize,
                    // which is the property their populate methods compare dSize against.
                    size = hangerComponent.GetPropertyAsDouble(PropertyNameType.TradeSize);
                }
            }
            else
            {
                // An unknown name resets the type to Unknown. The teardrop, clevis and clamp
                // populate methods accept Unknown and still fill their lists, but the round hanger
                // strap one does not.
                LowerAttachment1ComponentType = HangerComponentType.Unknown;
            }

            return size;
        }

        /// <summary>
        /// Populate lower attachments with Struts or two piece clamps.
        /// </summary>
        /// <param name="document"></param>
        /// <param name="hangerAttachment"></param>
        private void populateLowerAttachmentStrutOrTwoPieceClamps(Document document, HangerAttachment hangerAttachment)
        {
            // A double-rod single hanger offers two piece clamps and anything else offers struts.
            // Neither list is filtered by size or by the type recorded in
            // LowerAttachment1ComponentType.
            HangerComponentType hangerComponentType = hangerAttachment.IsDoubleRodSingleHanger ? HangerComponentType.TwoPieceClamp : HangerComponentType.Strut;
            List<HangerComponent> hangerComponents = HangerComponentCatalogManager.Instance
                                                            .GetEnabledComponentsWithOverridesAppliedOfType(document, hangerComponentType);
            // Every enabled component of the chosen type, with overrides applied, is appended.
            // Each entry shows its family type name, with the description as its tooltip.
            foreach (HangerComponent hangerComponent in hangerComponents)
            {
                LowerAttachments.Add(new ComboBoxItemWithTooltip(hangerComponent.FamilyTypeName, hangerComponent.Description));
            }
        }

        /// <summary>
        /// Populate lower attachments with Teardrops.
        /// </summary>
        /// <param name="document"></param>
        /// <param name="iNumberOfHangerElements"></param>
        /// <param name="iNumberOfTeardropElements"></param>
        /// <param name="dSize"></param>
        private void populateLowerAttachmentTeardrops(Document document, int iNumberOfHangerElements, int iNumberOfTeardropElements, double dSize)
        {
            // Teardrops are offered only when every selected hanger is a teardrop. For example, 4
            // hangers with 4 teardrops passes, while 4 with 3 adds nothing. Two zero counts are
            // also equal and pass.
            if (iNumberOfTeardropElements == iNumberOfHangerElements)
            {
                // Unknown is accepted alongside Teardrop, so an unrecognized first attachment
                // still gets the teardrop list.
                if (LowerAttachment1ComponentType == HangerComponentType.Unknown || LowerAttachment1ComponentType == HangerComponentType.Teardrop)
                {
                    List<HangerComponent> hangerComponents = HangerComponentCatalogManager.Instance
                                                                .GetEnabledComponentsWithOverridesAppliedOfType(document, HangerComponentType.Teardrop);
                    foreach (HangerComponent hangerComponent in hangerComponents)
                    {
                        // A size of 0 keeps every component; otherwise only an exact match on
                        // TradeSize is kept. For example, dSize 0.75 keeps a 0.75 teardrop and
                        // drops a 1.0 one.
                        if (dSize == 0 || (dSize == hangerComponent.GetPropertyAsDouble(PropertyNameType.TradeSize)))
                        {
                            LowerAttachments.Add(new ComboBoxItemWithTooltip(hangerComponent.FamilyTypeName, hangerComponent.Description));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Populate lower attachments with Round Hanger Straps.
        /// </summary>
        /// <param name="document"></param>
        /// <param name="iNumberOfHangerElements"></param>
        /// <param name="iNumberOfRoundHangerStrapElements"></param>
        /// <param name="dSize"></param>
        private void populateLowerAttachmentRoundHangerStraps(Document document, int iNumberOfHangerElements, int iNumberOfRoundHangerStrapElements, double dSize)
        {
            // As with teardrops, straps are offered only when the strap count equals the hanger
            // count, e.g. 2 and 2, and not 2 and 1.
            if (iNumberOfRoundHangerStrapElements == iNumberOfHangerElements)
            {
                // This list is filled only when the first lower attachment is already known to be
                // a round hanger strap; an Unknown type adds nothing here.
                if (LowerAttachment1ComponentType == HangerComponentType.RoundHangerStrap)
                {
                    List<HangerComponent> hangerComponents = HangerComponentCatalogManager.Instance
                                                                .GetEnabledComponentsWithOverridesAppliedOfType(document, HangerComponentType.RoundHangerStrap);
                    foreach (HangerComponent hangerComponent in hangerComponents)
                    {
                        // Same size rule as the other trade-sized lists: 0 keeps all, and any
                        // other value keeps only exact TradeSize matches.
                        if (dSize == 0 || (dSize == hangerComponent.GetPropertyAsDouble(PropertyNameType.TradeSize)))
                        {
                            LowerAttachments.Add(new ComboBoxItemWithTooltip(hangerComponent.FamilyTypeName, hangerComponent.Description));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Populate lower attachments with Clevises or Rollers.
        /// </summary>
        /// <param name="document"></param>
        /// <param name="iNumberOfHangerElements"></param>
        /// <param name="iNumberOfClevisOrRollerClevisElements"></param>
        /// <param name="dSize"></param>
        private void populateLowerAttachmentClevisOrRollers(Document document, int iNumberOfHangerElements, int iNumberOfClevisOrRollerClevisElements, double dSize)
        {
            // The count passed in covers clevises and roller clevises together, so a mix such as 2
            // clevises and 1 roller clevis among 3 hangers still passes.
            if (iNumberOfClevisOrRollerClevisElements == iNumberOfHangerElements)
            {
                // Either clevis kind, or an Unknown type, opens both lists, so a selection of
                // clevises is also offered roller clevises of the same size.
                if (LowerAttachment1ComponentType == HangerComponentType.Unknown ||
                        LowerAttachment1ComponentType == HangerComponentType.Clevis ||
                        LowerAttachment1ComponentType == HangerComponentType.RollerClevis)
                {
                    // Clevises are appended before roller clevises, so the combo box lists them in
                    // that order.
                    List<HangerComponent> hangerComponentsClevis = HangerComponentCatalogManager.Instance
                                                            .GetEnabledComponentsWithOverridesAppliedOfType(document, HangerComponentType.Clevis);
                    foreach (HangerComponent hangerComponent in hangerComponentsClevis)
                    {
                        if (dSize == 0 ||
                            (dSize == hangerComponent.GetPropertyAsDouble(PropertyNameType.TradeSize)))
                        {
                            LowerAttachments.Add(new ComboBoxItemWithTooltip(hangerComponent.FamilyTypeName, hangerComponent.Description));
                        }
                    }

                    // Roller clevises go through the same TradeSize filter, using the same dSize
                    // as the clevises above.
                    List<HangerComponent> hangerComponentsRollerClevis = HangerComponentCatalogManager.Instance
                                                            .GetEnabledComponentsWithOverridesAppliedOfType(document, HangerComponentType.RollerClevis);
                    foreach (HangerComponent hangerComponent in hangerComponentsRollerClevis)
                    {
                        if (dSize == 0 ||
                            (dSize == hangerComponent.GetPropertyAsDouble(PropertyNameType.TradeSize)))
                        {
                            LowerAttachments.Add(new ComboBoxItemWithTooltip(hangerComponent.FamilyTypeName, hangerComponent.Description));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Populate lower attachments with Clamps.
        /// </summary>
        /// <param name="document"></param>
        /// <param name="iNumberOfHangerElements"></param>
        /// <param name="iNumberOfClampElements"></param>
        /// <param name="dSize"></param>
        private void populateLowerAttachmentClamps(Document document, int iNumberOfHangerElements, int iNumberOfClampElements, double dSize)
        {
            // Clamps are offered only when every selected hanger is a clamp, under the same count
            // rule as the other lower attachment lists.
            if (iNumberOfClampElements == iNumberOfHangerElements)
            {
                // Unknown or Clamp opens the list; any other recorded type, such as a clevis,
                // keeps clamps out.
                if (LowerAttachment1ComponentType == HangerComponentType.Unknown || LowerAttachment1ComponentType == HangerComponentType.Clamp)
                {
                    List<HangerComponent> hangerComponents = HangerComponentCatalogManager.Instance
                                                                .GetEnabledComponentsWithOverridesAppliedOfType(document, HangerComponentType.Clamp);
                    foreach (HangerComponent hangerComponent in hangerComponents)
                    {
                        // Clamp size is compared against SizeEMT rather than TradeSize, matching
                        // how getLowerAttachmentSize reads a clamp's size.
                        if (dSize == 0 || (dSize == hangerComponent.GetPropertyAsDouble(PropertyNameType.SizeEMT)))
                        {
                            LowerAttachments.Add(new ComboBoxItemWithTooltip(hangerComponent.FamilyTypeName, hangerComponent.Description));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Populate middle attachments.
        /// </summary>
        /// <param name="document"></param>
        /// <param name="iNumberOfStrapHangers"></param>
        private void populateMiddleAttachments(Document document, int iNumberOfStrapHangers)
        {
            // Any strap hanger in the selection switches the list to straps only. A count of 0 or
            // less offers rods, stiffened rods and wires instead, appended in that order.
            if (iNumberOfStrapHangers > 0)
            {
                List<HangerComponent> hangerComponents = HangerComponentCatalogManager.Instance
                                                            .GetEnabledComponentsWithOverridesAppliedOfType(document, HangerComponentType.Strap);
                foreach (HangerComponent hangerComponent in hangerComponents)
                {
                    MiddleAttachments.Add(new ComboBoxItemWithTooltip(hangerComponent.FamilyTypeName, hangerComponent.Description));
                }
            }
            else
            {
                // Plain rods come first, so they head the middle attachment list when no straps
                // are selected.
                List<HangerComponent> hangerComponents = HangerComponentCatalogManager.Instance
                                                            .GetEnabledComponentsWithOverridesAppliedOfType(document, HangerComponentType.Rod);
                foreach (HangerComponent hangerComponent in hangerComponents)
                {
                    MiddleAttachments.Add(new ComboBoxItemWithTooltip(hangerComponent.FamilyTypeName, hangerComponent.Description));
                }
                // Stiffened rods follow the plain rods in the same list.
                List<HangerComponent> hangerStiffenedComponents = HangerComponentCatalogManager.Instance
                                                            .GetEnabledComponentsWithOverridesAppliedOfType(document, HangerComponentType.RodStiffened);
                foreach (HangerComponent hangerComponent in hangerStiffenedComponents)
                {
                    MiddleAttachments.Add(new ComboBoxItemWithTooltip(hangerComponent.FamilyTypeName, hangerComponent.Description));
                }
                // Wires are appended last.
                List<HangerComponent> hangerWireComponents = HangerComponentCatalogManager.Instance
                                                            .GetEnabledComponentsWithOverridesAppliedOfType(document, HangerComponentType.Wire);
                foreach (HangerComponent hangerComponent in hangerWireComponents)
                {
                    MiddleAttachments.Add(new ComboBoxItemWithTooltip(hangerComponent.FamilyTypeName, hangerComponent.Description));
                }
            }
        }

        /// <summary>
        /// Populate upper attachments.
        /// </summary>
        /// <param name="document"></param>
        private void populateUpperAttachments(Document document)
        {
            // Anchors are listed first, then steel anchors. No filtering by size, count or lower
            // attachment type applies to upper attachments.
            List<HangerComponent> hangerComponents = HangerComponentCatalogManager.Instance
                                                        .GetEnabledComponentsWithOverridesAppliedOfType(document, HangerComponentType.Anchor);
            foreach (HangerComponent hangerComponent in hangerComponents)
            {
                UpperAttachments.Add(new ComboBoxItemWithTooltip(hangerComponent.FamilyTypeName, hangerComponent.Description));
            }
            List<HangerComponent> hangerSteelComponents = HangerComponentCatalogManager.Instance
                                                        .GetEnabledComponentsWithOverridesAppliedOfType(document, HangerComponentType.SteelAnchor);
            foreach (HangerComponent hangerComponent in hangerSteelComponents)
            {
                UpperAttachments.Add(new ComboBoxItemWithTooltip(hangerComponent.FamilyTypeName, hangerComponent.Description));
            }
        }

        /// <summary>
        /// Set the material specification on the element.
        /// </summary>
        /// <param name="materialSpecificationParameter"></param>
        private void setElementMaterialSpecification(Parameter materialSpecificationParameter)
        {
            // Folds one element's value into a running summary. An empty summary takes the value,
            // a matching value keeps it, and a differing one turns it into Varies. Traced over
            // three elements reading A, A, B, the summary goes from empty to A, A, then Varies.
            // Once it is Varies, later differing values leave it there. The parameter passed in
            // must not be null.
            MaterialSpecification = MaterialSpecification == string.Empty ?
                                        materialSpecificationParameter.AsString() :
                                        MaterialSpecification == materialSpecificationParameter.AsString() ?
                                            materialSpecificationParameter.AsString() :
                                            Varies;
        }

        /// <summary>
        /// Populate the Material Specifications combo box.
        /// </summary>
        /// <param name="SystemType">Pipe vs Duct</param>
        /// <param name="element">Represents the element being handled.</param>
        /// <param name="connectable">Represents the duct or pipe e.g. size, length, etc.</param>
        private void populateMaterialSpecifications(SystemType SystemType, Element element, ConnectableBase connectable)
        {
            // For ducts the Family field is refreshed from the element's system mapping first,
            // because the non-cable-tray lookup below filters by Family. For other system types,
            // Family keeps whatever value it already held.
            if (SystemType == SystemType.Duct)
            {
                SystemMapping systemMapping = SystemMappingManager.Instance(element.Document).GetSystemMappingForElement(element);
                // Family is taken only when the mapping itself is for ducts; otherwise the
                // previous Family value stays.
                if (systemMapping.System == SystemType.Duct) Family = systemMapping.Family;
            }

            // Varies is added at most once and ahead of the real specifications, so the combo box
            // can show a mixed selection.
            if (!MaterialSpecifications.Contains(Varies))
                MaterialSpecifications.Add(Varies);
            if (SystemType == SystemType.CableTray)
            {
                // Cable tray materials come from the project's spacing rules, keeping only those
                // whose width and height match this tray's.
                foreach (HangerSpacingRulesCableTray cableTray in ProjectSettings.Instance(element.Document).MaterialSettings.CableTrayHangerSpacingRules)
                {
                    if (cableTray.WidthAndHeightMatch(connectable.Width, connectable.Height))
                        MaterialSpecifications.Add(cableTray.Material);
                }
            }
            else
            {
                // Pipes and ducts ask the system mapping for the specification names of this
                // system type and Family, and add them in the order returned.
                List<string> materialSpecifications = SystemMappingManager.Instance(element.Document).GetMaterialSpecificationNamesForType(SystemType, Family, element);
                foreach (string materialSpecificationName in materialSpecifications)
                    MaterialSpecifications.Add(materialSpecificationName);
            }
        }

        /// <summary>
        /// Get the hanger property by looking up values in the family shape element.
        /// </summary>
        /// <param name="document"></param>
        /// <param name="familySymbol"></param>
        /// <param name="parameterName"></param>
        /// <param name="wantProjectParameter"></param>
        /// <returns>FamilyShape.Name</returns>
        private string GetHangerPropertyFromParameter(Document document, FamilySymbol familySymbol, string parameterName, bool wantProjectParameter = false)
        {
            // The parameter is expected to hold an ElementId; the result is the name of the
            // element it points to, looked up on the type rather than on an instance.
            Parameter parameter = ParameterHelper.LookupParameter(familySymbol, parameterName, wantProjectParameter);
            // A missing, empty or invalid-id parameter, or an id that does not resolve to an
            // element, all fall through to the empty string.
            if (parameter != null && parameter.HasValue && parameter.AsElementId() != ElementId.InvalidElementId)
            {
                Element element = document.GetElement(parameter.AsElementId());
                if (element != null)
                {
                    return element.Name;
                }
            }
            return "";
        }

        /// <summary>
        /// Save the modifier changes.
        /// </summary>
        /// <param name="hangerName"></param>
        public void SaveChanges(string hangerName)
        {
            // Nothing happens without a document, a selection and at least one apply flag set;
            // returning here also leaves the apply flags as they were.
            if (Document == null || Elements.Count == 0 || (!ApplySystemEnabled && !ApplyHangerEnabled && !ApplySeismicSupportEnabled))
                return;

            RayTracer rayTracer = new RayTracer(Document);

            string errorReport = string.Empty;
            // An incompatible selection shows the report from CompatibleSelections and stops
            // before any transaction is opened, so the model is untouched and the flags stay set.
            if (!CompatibleSelections(out errorReport))
            {
                ObroLix.HELPERS.Application.FabPro1.MessageBoxShow(errorReport, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // Every change below runs in a single Revit transaction, so a rollback undoes the
            // edits made to all elements processed so far, not only the current one.
            using (Transaction transaction = new Transaction(Document))
            {
                // Set when the transaction is rolled back inside the loop, so that the commit at
                // the end is skipped.
                bool rolledBack = false;
                transaction.Start("BRATERIO HangerWorks - Properties Apply Changes");
                // The three modes are exclusive: when several apply flags are set, system weights
                // win over hanger changes, and hanger changes win over seismic support.
                if (ApplySystemEnabled)
                {
                    // A value above -1 counts as entered, so -1 acts as the "no value" marker; a
                    // weight of exactly 0 still counts as entered.
                    bool PartWeightIsEntered = PartWeight > -1;
                    bool InsulationWeightIsEntered = InsulationWeight > -1;
                    bool LiningWeightIsEntered = LiningWeight > -1;
                    // These flags are fixed before the loop, so they hold for every element even
                    // though FillWeight and FillWeightPerLength are rewritten inside it.
                    bool FillWeightIsEntered = FillWeight > -1;
                    bool FillWeightPerLengthIsEntered = FillWeightPerLength > -1;
                    foreach (Element element in Elements)
                    {
                        // Elements for which GetAsConnectable returns null are skipped without any
                        // parameter being touched.
                        ConnectableBase connectable = GetAsConnectable(element);
                        if (connectable != null)
                        {
                            Parameter materialSpecificationParameter = ParameterHelper.LookupParameter(element,
                                                                        ParameterName.MaterialSpecification, true);
                            Parameter partWeightParameter = ParameterHelper.LookupParameter(element,
                                                                        ParameterName.PartWeight, true);
                            Parameter partWeightOverrideParameter = ParameterHelper.LookupParameter(element,
                                                                        ParameterName.PartWeightOverride, true);
                            Parameter insulationWeightParameter = ParameterHelper.LookupParameter(element,
                                                                        ParameterName.InsulationWeight, true);
                            Parameter insulationWeightOverrideParameter = ParameterHelper.LookupParameter(element,
                                                                        ParameterName.InsulationWeightOverride, true);
                            Parameter liningWeightParameter = ParameterHelper.LookupParameter(element,
                                                                        ParameterName.LiningWeight, true);
                            Parameter liningWeightOverrideParameter = ParameterHelper.LookupParameter(element,
                                                                        ParameterName.LiningWeightOverride, true);
                            Parameter fillWeightParameter = ParameterHelper.LookupParameter(element,
                                                                        ParameterName.FillWeight, true);
                            Parameter fillWeightOverrideParameter = ParameterHelper.LookupParameter(element,
                                                                        ParameterName.FillWeightOverride, true);
                            Parameter fillWeightPerLengthParameter = ParameterHelper.LookupParameter(element,
                                                                        ParameterName.FillWeightPerLength, true);
                            Parameter totalWeightParameter = ParameterHelper.LookupParameter(element,
                                                                        ParameterName.TotalWeight, true);
                            // Material specification, part, fill and total weight parameters are
                            // required, and an element missing any of them is skipped entirely.
                            // Insulation and lining are optional and checked separately below.
                            if (materialSpecificationParameter != null && partWeightParameter != null && partWeightOverrideParameter != null &&
                                fillWeightParameter != null && fillWeightOverrideParameter != null && fillWeightPerLengthParameter != null &&
                                totalWeightParameter != null)
                            {
                                bool SetMaterialSpecification = false;
                                // Varies means the elements disagree, so the specification is left
                                // alone. Otherwise it is written only when it differs from the
                                // element's value, and that change later triggers a weight
                                // recalculation.
                                if (MaterialSpecification != Varies)
                                {
                                    if (materialSpecificationParameter.AsString() != MaterialSpecification)
                                    {
                                        ParameterHelper.SetParameterValueWithRetry(materialSpecificationParameter, MaterialSpecification);
                                        SetMaterialSpecification = true;
                                    }
                                }
                                bool SetPartWeightOverride = false;
                                bool SetInsulationWeightOverride = false;
                                bool SetLiningWeightOverride = false;
                                bool SetRecalcWeights = false;
                                bool SetFillWeightOverride = false;
                                // Override flags are written as 1 or 0. An entered value with
                                // override on stores the value and sets the flag. An entered value
                                // with override off clears a set flag and asks for recalculation.
                                // No value with override off clears the flag without
                                // recalculation. No value with override on changes nothing.
                                if (PartWeightIsEntered)
                                {
                                    if (PartWeightOverride)
                                    {
                                        ParameterHelper.SetParameterValueWithRetry(partWeightOverrideParameter, 1); // Override
                                        // For example, PartWeight 12 with override on writes 1 to
                                        // the flag and 12 to the part weight, and no recalculation
                                        // is requested for it.
                                        ParameterHelper.SetParameterValueWithRetry(partWeightParameter, PartWeight);
                                    }
                                    else
                                    {
                                        // The flag is cleared only when it already holds a value,
                                        // and only in that case is recalculation requested.
                                        if (partWeightOverrideParameter.HasValue)
                                        {
                                            ParameterHelper.SetParameterValueWithRetry(partWeightOverrideParameter, 0); // No Override
                                            SetPartWeightOverride = true;
                                        }
                                    }
                                }
                                else
                                {
                                    // With no value entered, a set flag is still cleared when
                                    // override is off, but the weight keeps its current number
                                    // until something else triggers a recalculation.
                                    if (!PartWeightOverride)
                                    {
                                        if (partWeightOverrideParameter.HasValue)
                                        {
                                            ParameterHelper.SetParameterValueWithRetry(partWeightOverrideParameter, 0); // No Override
                                        }
                                    }
                                }
                                // Insulation follows the same four cases as part weight, but only
                                // when both its parameters exist on the element.
                                if (insulationWeightParameter != null && insulationWeightOverrideParameter != null)
                                {
                                    if (InsulationWeightIsEntered)
                                    {
                                        if (InsulationWeightOverride)
                                        {
                                            ParameterHelper.SetParameterValueWithRetry(insulationWeightOverrideParameter, 1); // Override
                                            ParameterHelper.SetParameterValueWithRetry(insulationWeightParameter, InsulationWeight);
                                        }
                                        else
                                        {
                                            if (insulationWeightOverrideParameter.HasValue)
                                            {
                                                ParameterHelper.SetParameterValueWithRetry(insulationWeightOverrideParameter, 0); // No Override
                                                SetInsulationWeightOverride = true;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (!InsulationWeightOverride)
                                        {
                                            if (insulationWeightOverrideParameter.HasValue)
                                            {
                                                ParameterHelper.SetParameterValueWithRetry(insulationWeightOverrideParameter, 0); // No Override
                                            }
                                        }
                                    }
                                }
                                // Lining follows the same override rule, again only when both its
                                // parameters exist.
                                if (liningWeightParameter != null && liningWeightOverrideParameter != null)
                                {
                                    if (LiningWeightIsEntered)
                                    {
                                        if (LiningWeightOverride)
                                        {
                                            ParameterHelper.SetParameterValueWithRetry(liningWeightOverrideParameter, 1); // Override
                                            ParameterHelper.SetParameterValueWithRetry(liningWeightParameter, LiningWeight);
                                        }
                                        else
                                        {
                                            if (liningWeightOverrideParameter.HasValue)
                                            {
                                                ParameterHelper.SetParameterValueWithRetry(liningWeightOverrideParameter, 0); // No Override
                                                SetLiningWeightOverride = true;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (!LiningWeightOverride)
                                        {
                                            if (liningWeightOverrideParameter.HasValue)
                                            {
                                                ParameterHelper.SetParameterValueWithRetry(liningWeightOverrideParameter, 0); // No Override
                                            }
                                        }
                                    }
                                }
                                // Fill weight input is honored only when the unit is set to
                                // weight. With length 10 and FillWeight 50, the per-length value
                                // written is 50 / 10 = 5; a length of 0 or less writes the weight
                                // alone.
                                if (FillWeightIsEntered && FillWeightUnitIsWeight)
                                {
                                    if (FillWeightOverride)
                                    {
                                        ParameterHelper.SetParameterValueWithRetry(fillWeightOverrideParameter, 1); // Override
                                        ParameterHelper.SetParameterValueWithRetry(fillWeightParameter, FillWeight);
                                        if (connectable.Length > 0)
                                        {
                                            // This overwrites the view model's
                                            // FillWeightPerLength, so after the loop it holds the
                                            // value derived for the last element with a positive
                                            // length.
                                            FillWeightPerLength = FillWeight / connectable.Length;
                                            ParameterHelper.SetParameterValueWithRetry(fillWeightPerLengthParameter, FillWeightPerLength);
                                        }
                                    }
                                    else
                                    {
                                        // Turning the fill override off marks both the override
                                        // change and a recalculation, so RecalculateWeights runs
                                        // for this element.
                                        if (fillWeightOverrideParameter.HasValue)
                                        {
                                            ParameterHelper.SetParameterValueWithRetry(fillWeightOverrideParameter, 0); // No Override
                                            SetFillWeightOverride = true;
                                            SetRecalcWeights = true;
                                        }
                                    }
                                }
                                else
                                {
                                    // Any other case with override off clears a set flag, without
                                    // requesting recalculation.
                                    if (!FillWeightOverride)
                                    {
                                        if (fillWeightOverrideParameter.HasValue)
                                        {
                                            ParameterHelper.SetParameterValueWithRetry(fillWeightOverrideParameter, 0); // No Override
                                        }
                                    }
                                }
                                // Per-length input mirrors the block above. With length 10 and
                                // FillWeightPerLength 4, the fill weight written is 4 × 10 = 40; a
                                // length of 0 or less writes the per-length value alone.
                                if (FillWeightPerLengthIsEntered && FillWeightUnitIsWeightPerLength)
                                {
                                    if (FillWeightOverride)
                                    {
                                        ParameterHelper.SetParameterValueWithRetry(fillWeightOverrideParameter, 1); // Override
                                        ParameterHelper.SetParameterValueWithRetry(fillWeightPerLengthParameter, FillWeightPerLength);
                                        if (connectable.Length > 0)
                                        {
                                            // Overwrites the view model's FillWeight, so the
                                            // window afterwards shows the weight derived for the
                                            // last element with a positive length.
                                            FillWeight = FillWeightPerLength * connectable.Length;
                                            ParameterHelper.SetParameterValueWithRetry(fillWeightParameter, FillWeight);
                                        }
                                    }
                                    else
                                    {
                                        // As with weight input, turning the override off requests
                                        // recalculation for this element.
                                        if (fillWeightOverrideParameter.HasValue)
                                        {
                                            ParameterHelper.SetParameterValueWithRetry(fillWeightOverrideParameter, 0); // No Override
                                            SetFillWeightOverride = true;
                                            SetRecalcWeights = true;
                                        }
                                    }
                                }
                                else
                                {
                                    // Outside per-length input, an override that is off clears a
                                    // set flag once more, again without recalculation.
                                    if (!FillWeightOverride)
                                    {
                                        if (fillWeightOverrideParameter.HasValue)
                                        {
                                            ParameterHelper.SetParameterValueWithRetry(fillWeightOverrideParameter, 0); // No Override
                                        }
                                    }
                                }
                                // Weights are recalculated only when something that affects them
                                // changed; writing an overridden value with the flag set to 1 does
                                // not trigger it.
                                if (SetMaterialSpecification || SetPartWeightOverride || SetInsulationWeightOverride || SetLiningWeightOverride ||
                                    SetFillWeightOverride || SetRecalcWeights)
                                {
                                    RecalculateWeights(connectable);
                                    // After recalculation, a part weight of 0 following a material
                                    // change means the specification has no data for this size.
                                    // The whole transaction is rolled back and the loop ends, so
                                    // no element keeps any change.
                                    if (SetMaterialSpecification && partWeightParameter.AsDouble() == 0)
                                    {
                                        ObroLix.HELPERS.Application.FabPro1.MessageBoxShow(MaterialSpecification + " does not contain part weight data for this size" +
                                                                " " + connectable.SystemType.ToString().ToLower() + ".",
                                                                MessageBoxButton.OK,
                                                                MessageBoxImage.Error);
                                        transaction.RollBack();
                                        rolledBack = true;
                                        // Leaving the loop here means later elements are not
                                        // processed at all; rolledBack then stops the commit.
                                        break;
                                    }
                                }
                                // Update Total Weight Parameter
                                double dTotalWeight = partWeightParameter.AsDouble() + fillWeightParameter.AsDouble();
                                // The total is part plus fill plus whichever of insulation and
                                // lining exist, e.g. 12 + 5 + 3 + 2 = 22. It is written for every
                                // element that passed the required-parameter check, even when no
                                // input changed.
                                if (insulationWeightParameter != null)
                                {
                                    dTotalWeight += insulationWeightParameter.AsDouble();
                                }
                                if (liningWeightParameter != null)
                                {
                                    dTotalWeight += liningWeightParameter.AsDouble();
                                }
                                ParameterHelper.SetParameterValueWithRetry(totalWeightParameter, dTotalWeight);
                            }
                        }
                    }
                }
                else if (ApplyHangerEnabled)
                {
                    // Single or double rod changes are chosen by which panel is visible; when
                    // neither is visible, only the type duplication below can apply.
                    foreach (Element element in Elements)
                    {
                        if (element != null)
                        {
                            if (SingleRodHangerVisibility == Visibility.Visible)
                            {
                                ApplySingleRodHanger(element);
                            }
                            else if (DoubleRodHangerVisibility == Visibility.Visible)
                            {
                                ApplyDoubleRodHanger(element);
                            }

                            // Duplicate hanger type.
                            if (element is FamilyInstance familyInstance)
                            {
                                // A blank name skips duplication. Otherwise a new type is made
                                // from the instance's current type, renamed, assigned to the
                                // instance, and its name written to PrefabID.
                                if (!string.IsNullOrWhiteSpace(hangerName))
                                {
                                    // Duplication happens only when the instance's family has no
                                    // type of that name yet. When it already has one, the instance
                                    // keeps its current type and PrefabID is not written.
                                    if (Document.GetFirstOrDefaultFamilySymbol(familyInstance.Symbol.Family.Name, hangerName) == null)
                                    {
                                        FamilySymbol duplicatedFamilySymbol = Standards.DuplicateSymbol_Safe(familyInstance.Symbol, (familyInstance).GetFamilyTypeName());
                                        duplicatedFamilySymbol.Name = hangerName;
                                        // The instance is switched to the new type before PrefabID
                                        // is set, and PrefabID is looked up on the instance rather
                                        // than on the type.
                                        familyInstance.ChangeTypeId(duplicatedFamilySymbol.Id);

                                        Parameter prefabIdParameter = ParameterHelper.LookupParameterAssert(element as FamilyInstance, ParameterName.PrefabID, false);
                                        ParameterHelper.SetParameterValueWithRetry(prefabIdParameter, hangerName);
                                    }
                                }
                            }
                        }
                    }
                }
                else if (ApplySeismicSupportEnabled)
                {
                    // Seismic support is applied to each non-null element in selection order.
                    Elements.ForEach(element =>
                    {
                        if (element != null)
                        {
                            ApplySeismicSupport(element);
                        }
                    });
                }
                // A rollback has already ended the transaction, so committing is skipped in that
                // case.
                if (!rolledBack)
                {
                    transaction.CommitAndLog();
                }
            }
            // All apply flags are cleared after any run that reached the transaction, whether it
            // committed or rolled back. A second call therefore does nothing until the window sets
            // a flag again.
            ApplySystemEnabled = false;
            ApplyHangerEnabled = false;
            ApplySeismicSupportEnabled = false;
        }
    }
}
