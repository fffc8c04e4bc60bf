/*
 * Places and configures hanger family instances in a Revit document, and finds or creates the
 * family types they use. SetHangerParameters writes geometry inputs onto a placed trapeze instance
 * and regenerates the document. It then reads back the cut lengths and derives labor, cost and
 * weight, which it stores with load results and engineering info. The moveAndRotate methods turn
 * an instance so its X axis matches the target heading, flip its work plane when it faces down,
 * then move it. GetSeismicSupportSymbol and GetSingleHangerSymbol look up types in a per-document
 * cache keyed by component ids, and duplicate the family's Default type only when no usable cached
 * type exists.
 */
using Autodesk.Revit.DB;
using BradeLia.Logging;
using MelleVik.Common;
using MelleVik.HELPERS.Models;
using MelleVik.HELPERS.Reports.Models.EngineeringInfo;
using MelleVik.HELPERS.Reports.ParameterDefinitions;
using MelleVik.HELPERS.Updaters;
using MelleVik.MepSystems;
using System;
using System.Collections.Generic;
using System.Linq;
using static MelleVik.Common.ParameterHelper;

namespace MelleVik.HELPERS.Reports.Models
{
    partial class Standards
    {
        #region methods

        #region public
        /// <summary>
        /// Fills a placed trapeze hanger's instance parameters from the precomputed hanger details,
        /// using the class's document and projectSettings. The order matters: every input value is
        /// written first, the document is regenerated, and only then are the cut lengths read back,
        /// because cost and weight are computed from them. All lookups pass assert false, and every
        /// write goes through SetParameterValueWithRetry with four retries.
        /// </summary>
        internal void SetHangerParameters(HangerDefinition hangerDefinition,
                                            Level levelBelow,
                                            ITrapezeHanger hangerFamilyDetails,
                                            FamilyInstance hangerInstance)
        {
            // set support parameters
            ParameterHelper.SetParameterValueWithRetry(ParameterHelper.LookupParameterAssert(hangerInstance, ParameterName.Support1OffsetFromEndOfAttachment, false),
                                                    hangerFamilyDetails.strutExtension,
                                                    retries: 4);
            // Both supports get the same strutExtension offset from the end of the attachment.
            ParameterHelper.SetParameterValueWithRetry(ParameterHelper.LookupParameterAssert(hangerInstance, ParameterName.Support2OffsetFromEndOfAttachment, false),
                                                    hangerFamilyDetails.strutExtension,
                                                    retries: 4);
            // Elevations are stored relative to the level below, not as project elevations.
            // Example: an anchor at 12.0 over a level at ProjectElevation 10.0 gives 2.0.
            var anchor1Elevation = hangerFamilyDetails.anchorElevation1 - levelBelow.ProjectElevation;
            ParameterHelper.SetParameterValueWithRetry(ParameterHelper.LookupParameterAssert(hangerInstance, ParameterName.Anchor1Elevation, false),
                                                    anchor1Elevation, retries: 4);
            // The second anchor is made relative to the same level in the same way.
            ParameterHelper.SetParameterValueWithRetry(ParameterHelper.LookupParameterAssert(hangerInstance, ParameterName.Anchor2Elevation, false),
                                                    hangerFamilyDetails.anchorElevation2 - levelBelow.ProjectElevation,
                                                    retries: 4);
            // attachment elevations
            var attachmentNumber = 1;
            // Each tier line in TierList gives one attachment elevation parameter, numbered from 1
            // in list order. The first tier fills attachment 1, the second fills attachment 2, and
            // so on.
            foreach (var line in hangerDefinition.TierList)
            {
                // Only the Z of the tier line's start point is used. The line's other end and its
                // X and Y are ignored.
                var elevation = line.GetEndPoint(0).Z - levelBelow.ProjectElevation;
                // The parameter name is built from the running attachment number, so the count of
                // tiers decides how many numbered attachment parameters are written.
                ParameterHelper.SetParameterValueWithRetry(ParameterHelper.LookupParameterAssert(hangerInstance,
                                                        ParameterName.GetAttachmentElevationParameterName(attachmentNumber),
                                                        assert: false),
                                                    elevation,
                                                    retries: 4);
                // Advanced after each write so the next tier targets the next numbered parameter.
                attachmentNumber++;
            }
            // Span
            ParameterHelper.SetParameterValueWithRetry(ParameterHelper.LookupParameterAssert(hangerInstance, ParameterName.SupportSpan, assert: false),
                                        hangerFamilyDetails.rodSpan,
                                        retries: 4);
            // Stiffener
            ParameterHelper.SetParameterValueWithRetry(ParameterHelper.LookupParameterAssert(hangerInstance, ParameterName.StiffenerQuantity1, assert: false),
                                        hangerFamilyDetails.support1Info.StiffenerQuantity,
                                        retries: 4);
            // Each support's stiffener count comes from its own support info object.
            ParameterHelper.SetParameterValueWithRetry(ParameterHelper.LookupParameterAssert(hangerInstance, ParameterName.StiffenerQuantity2, assert: false),
                                        hangerFamilyDetails.support2Info.StiffenerQuantity,
                                        retries: 4);

            // Regenerate runs after all inputs are set and before the cut-length parameters are
            // read below. Any value the family derives from those inputs is therefore current when
            // read.
            document.Regenerate();

            // Maps a parameter-style key to each component's engineering info. It is passed to
            // SetAllSharedParameters further down.
            var engineeringInfoDict = new Dictionary<string, ComponentInfoBase>();
            // The anchor and support entries use fixed ParameterName keys.
            engineeringInfoDict[ParameterName.Anchor1] = hangerFamilyDetails.anchor1Info;
            engineeringInfoDict[ParameterName.Anchor2] = hangerFamilyDetails.anchor2Info;
            engineeringInfoDict[ParameterName.Support1] = hangerFamilyDetails.support1Info;
            engineeringInfoDict[ParameterName.Support2] = hangerFamilyDetails.support2Info;
            // Every strut entry is keyed as "Attachment {key}". For example, strut key 2 becomes
            // "Attachment 2". Because the indexer assigns rather than adds, a repeated key
            // overwrites the earlier entry instead of throwing.
            foreach (var kvp in hangerFamilyDetails.strutInfoDict)
            {
                // String interpolation turns the dictionary key into text, whatever its type.
                engineeringInfoDict[($"Attachment {kvp.Key}")] = kvp.Value;
            }

            // Cost and Labor
            var attachmentCutLength = ParameterHelper.LookupParameterAssert(hangerInstance, ParameterName.AttachmentCutLength, false).AsDouble();
            // These cut lengths are read after Regenerate, and they scale the per-length cost and
            // weight of each support.
            var support1Length = ParameterHelper.LookupParameterAssert(hangerInstance, ParameterName.Support1CutLength, false).AsDouble();
            // Each support's length multiplies only its own component's cost and weight.
            var support2Length = ParameterHelper.LookupParameterAssert(hangerInstance, ParameterName.Support2CutLength, false).AsDouble();

            // Labor is summed without any length factor. It adds both anchors, both supports, and
            // every lower attachment component.
            var totalFieldLabor = hangerFamilyDetails.anchorComponent1.FieldLabor +
                                    hangerFamilyDetails.anchorComponent2.FieldLabor +
                                    hangerFamilyDetails.supportComponent1.FieldLabor +
                                    hangerFamilyDetails.supportComponent2.FieldLabor +
                                    hangerFamilyDetails.lowerAttachmentComponents.Sum(c => c.FieldLabor);
            // Shop labor is summed over the same components as field labor.
            var totalShopLabor = hangerFamilyDetails.anchorComponent1.ShopLabor +
                                    hangerFamilyDetails.anchorComponent2.ShopLabor +
                                    hangerFamilyDetails.supportComponent1.ShopLabor +
                                    hangerFamilyDetails.supportComponent2.ShopLabor +
                                    hangerFamilyDetails.lowerAttachmentComponents.Sum(c => c.ShopLabor);
            // Anchors count their flat cost. Supports and lower attachments count cost per unit of
            // cut length, and every lower attachment component shares the single
            // attachmentCutLength. The labor totals are divided by 60 and multiplied by the
            // project rates. Example: 90 field labor at a FieldLaborRate of 40 adds 90 / 60 * 40 =
            // 60 to the total.
            var totalCost = (hangerFamilyDetails.anchorComponent1.Cost +
                                    hangerFamilyDetails.anchorComponent2.Cost +
                                    hangerFamilyDetails.supportComponent1.Cost * support1Length +
                                    hangerFamilyDetails.supportComponent2.Cost * support2Length +
                                    hangerFamilyDetails.lowerAttachmentComponents.Sum(c => c.Cost * attachmentCutLength) +
                                    totalFieldLabor / 60 * projectSettings.FieldLaborRate +
                                    totalShopLabor / 60 * projectSettings.ShopLaborRate);

            // When the lower attachment is overloaded, a LowerAttachmentFailure result is recorded
            // on the instance.
            if (hangerFamilyDetails.isLowerAttachmentOverloaded)
            {
                ConnectableHelper.AddHangerLoadResult(HangerAttachment.LowerAttachmentFailure,
                                                        hangerInstance,
                                                        document);
            }
            // This check is independent of the one above, so an instance can receive both failure
            // results.
            if (hangerFamilyDetails.isHangerOverloaded)
            {
                // Records an anchor-or-rod failure when the hanger as a whole is overloaded.
                ConnectableHelper.AddHangerLoadResult(HangerAttachment.AnchorOrRodFailure,
                                                        hangerInstance,
                                                        document);
            }
            // set shared parameters
            mapHangersToConnectedStraights(hangerInstance, hangerDefinition);

            // Gravity load is passed as the sum of the two support loads. The seismic loads are
            // passed unchanged.
            HangerParameterDefinition.SetAllSharedParameters(hangerInstance,
                                                                totalCost,
                                                                totalFieldLabor,
                                                                totalShopLabor,
                                                                hangerFamilyDetails.gravityLoad1 + hangerFamilyDetails.gravityLoad2,
                                                                hangerFamilyDetails.seismicLongitudinalLoad,
                                                                hangerFamilyDetails.seismicTransverseLoad,
                                                                engineeringInfoDict);

            // Weight comes only from the support and lower-attachment components, each scaled by
            // its cut length the same way as cost. Anchor weights are not part of this sum.
            var totalWeight = hangerFamilyDetails.supportComponent1.Weight * support1Length +
                                hangerFamilyDetails.supportComponent2.Weight * support2Length +
                                hangerFamilyDetails.lowerAttachmentComponents.Sum(c => c.Weight * attachmentCutLength);
            // Weight is written last, after the shared parameters have been set.
            ParameterHelper.SetParameterValueWithRetry(ParameterHelper.LookupParameterAssert(hangerInstance, ParameterName.Weight, false),
                                        totalWeight,
                                        retries: 4);
        }
        #endregion

        #region private
        /// <summary>
        /// Aligns a single-hanger instance with hangerDefinition.Direction and moves it to
        /// hangerDefinition.Location. The steps run in order: rotate, check for a downward-facing Z
        /// axis, then translate. Every rotation uses an axis through the world origin, so
        /// translating last keeps those rotations from carrying the instance away from its target
        /// point.
        /// </summary>
        static void moveAndRotateSingleHanger(HangerDefinition hangerDefinition, FamilyInstance hangerInstance)
        {
            // rotate
            var angle = XYZ.BasisY.AngleOnPlaneTo(hangerDefinition.Direction, XYZ.BasisZ);
            // The target transform turns world Y onto Direction about Z, around the world origin,
            // and then translates to Location. Its BasisX is the heading the instance's X axis
            // must match, and its Origin equals Location. Example: a Direction along world X gives
            // an angle of 3π/2, which makes the target BasisX point along world Y.
            var targetTs = Transform.CreateTranslation(hangerDefinition.Location) * Transform.CreateRotationAtPoint(XYZ.BasisZ, angle, XYZ.Zero);

            var ts = hangerInstance.GetTransform();
            // Nothing is rotated when the X axes already agree within tolerance.
            if (!Tolerance.AreVectorsEqual(ts.BasisX, targetTs.BasisX))
            {
                // When the axes are exactly opposite, their cross product is zero and cannot be
                // normalized. So the half turn is made about the instance's own Z axis instead.
                if (Tolerance.AreVectorsEqual(ts.BasisX, -targetTs.BasisX))
                {
                    var rotation = ts.BasisX.AngleOnPlaneTo(targetTs.BasisX, ts.BasisZ.Normalize());
                    var rotAxis = GeometryHelper.CreateLineBounded(XYZ.Zero, ts.BasisZ);
                    hangerInstance.GetLocation().Rotate(rotAxis, rotation);
                }
                else
                {
                    // In the general case the rotation axis is perpendicular to both X axes.
                    // Measuring the angle about that normal gives the turn that carries the
                    // current X onto the target X.
                    var a = ts.BasisX.CrossProduct(targetTs.BasisX).Normalize();
                    var rotation = ts.BasisX.AngleOnPlaneTo(targetTs.BasisX, a);
                    var rotAxis = GeometryHelper.CreateLineBounded(XYZ.Zero, a);
                    hangerInstance.GetLocation().Rotate(rotAxis, rotation);
                }
            }

            // flip
            ts = hangerInstance.GetTransform();
            // The transform is read again after rotating. A Z axis with a negative vertical
            // component means the instance faces downward, so its work plane is flipped and the
            // event is logged.
            if (ts.BasisZ.Z < 0)
            {
                hangerInstance.IsWorkPlaneFlipped = true;
                Log.Instance.Info($"Level reference plane appears to be upside down." +
                    $"  The workplane for the hanger has been flipped, element ID: {hangerInstance.Id}.");
            }

            // translate
            hangerInstance.GetLocation().Move(targetTs.Origin);
        }
        /// <summary>
        /// Applies the same rotate, flip and move steps as the single-hanger version, here to the
        /// double-support hanger instance.
        /// </summary>
        static void moveAndRotateSingleHangerWithDoubleSupport(HangerDefinition hangerDefinition, FamilyInstance hangerInstance)
        {
            // rotate
            var angle = XYZ.BasisY.AngleOnPlaneTo(hangerDefinition.Direction, XYZ.BasisZ);
            // The target heading and origin are built from Direction and Location exactly as for
            // the single hanger.
            var targetTs = Transform.CreateTranslation(hangerDefinition.Location) * Transform.CreateRotationAtPoint(XYZ.BasisZ, angle, XYZ.Zero);

            var ts = hangerInstance.GetTransform();
            // The rotation is skipped when the X axes already match within tolerance.
            if (!Tolerance.AreVectorsEqual(ts.BasisX, targetTs.BasisX))
            {
                // Opposite X axes are handled about the instance's Z axis, because their cross
                // product would be a zero vector.
                if (Tolerance.AreVectorsEqual(ts.BasisX, -targetTs.BasisX))
                {
                    var rotation = ts.BasisX.AngleOnPlaneTo(targetTs.BasisX, ts.BasisZ.Normalize());
                    var rotAxis = GeometryHelper.CreateLineBounded(XYZ.Zero, ts.BasisZ);
                    hangerInstance.GetLocation().Rotate(rotAxis, rotation);
                }
                else
                {
                    // Otherwise the instance turns about the normalized cross product of the
                    // current and target X axes.
                    var a = ts.BasisX.CrossProduct(targetTs.BasisX).Normalize();
                    var rotation = ts.BasisX.AngleOnPlaneTo(targetTs.BasisX, a);
                    var rotAxis = GeometryHelper.CreateLineBounded(XYZ.Zero, a);
                    hangerInstance.GetLocation().Rotate(rotAxis, rotation);
                }
            }

            // flip
            ts = hangerInstance.GetTransform();
            // This check runs after rotation, so it tests the final orientation of the Z axis.
            if (ts.BasisZ.Z < 0)
            {
                hangerInstance.IsWorkPlaneFlipped = true;
                Log.Instance.Info($"Level reference plane appears to be upside down." +
                    $"  The workplane for the hanger has been flipped, element ID: {hangerInstance.Id}.");
            }

            // translate
            hangerInstance.GetLocation().Move(targetTs.Origin);
        }
        /// <summary>
        /// Applies the same rotate, flip and move sequence to a trapeze hanger instance.
        /// </summary>
        static void moveAndRotateTrapezeHanger(HangerDefinition hangerDefinition, FamilyInstance hangerInstance)
        {
            // rotate
            var angle = XYZ.BasisY.AngleOnPlaneTo(hangerDefinition.Direction, XYZ.BasisZ);
            // The target transform maps world Y onto Direction, and its Origin is the hanger's
            // Location.
            var targetTs = Transform.CreateTranslation(hangerDefinition.Location) * Transform.CreateRotationAtPoint(XYZ.BasisZ, angle, XYZ.Zero);

            var ts = hangerInstance.GetTransform();
            // Only a mismatch in the X axis triggers a rotation.
            if (!Tolerance.AreVectorsEqual(ts.BasisX, targetTs.BasisX))
            {
                // The exactly reversed case uses the instance's Z axis as the turning axis, since
                // a cross-product axis cannot be formed.
                if (Tolerance.AreVectorsEqual(ts.BasisX, -targetTs.BasisX))
                {
                    var rotation = ts.BasisX.AngleOnPlaneTo(targetTs.BasisX, ts.BasisZ.Normalize());
                    var rotAxis = GeometryHelper.CreateLineBounded(XYZ.Zero, ts.BasisZ);
                    hangerInstance.GetLocation().Rotate(rotAxis, rotation);
                }
                else
                {
                    // The general case rotates about the axis perpendicular to both X directions.
                    var a = ts.BasisX.CrossProduct(targetTs.BasisX).Normalize();
                    var rotation = ts.BasisX.AngleOnPlaneTo(targetTs.BasisX, a);
                    var rotAxis = GeometryHelper.CreateLineBounded(XYZ.Zero, a);
                    hangerInstance.GetLocation().Rotate(rotAxis, rotation);
                }
            }

            // flip
            ts = hangerInstance.GetTransform();
            // The work plane is flipped when the rotated instance's Z axis points below
            // horizontal.
            if (ts.BasisZ.Z < 0)
            {
                hangerInstance.IsWorkPlaneFlipped = true;
                Log.Instance.Info($"Level reference plane appears to be upside down." +
                    $"  The workplane for the hanger has been flipped, element ID: {hangerInstance.Id}.");
            }

            // translate
            hangerInstance.GetLocation().Move(targetTs.Origin);
        }
        /// <summary>
        /// Builds the attachment object for a single hanger. The overload is chosen by the
        /// compile-time type of hangerFamilyDetails. This version passes one cutoff elevation
        /// element and true.
        /// </summary>
        MelleVik.MepSystems.HangerAttachment defineHangerAttachment(HangerDefinition hangerDefinition,
                                                                                    SystemGraphCollection systemGraphCollection,
                                                                                    ISingleHanger hangerFamilyDetails,
                                                                                    FamilyInstance hangerInstance)
        {
            // The tier lines, connectables and point loads all come from the hanger definition.
            // The class's projectSettings is passed through.
            return new MelleVik.MepSystems.HangerAttachment(hangerInstance,
                                                                        hangerDefinition.Location,
                                                                        hangerDefinition.TierList,
                                                                        systemGraphCollection,
                                                                        new List<Element>() { hangerFamilyDetails.cutoffElevationElement1 },
                                                                        hangerDefinition.ConnectablesByTierDict,
                                                                        hangerDefinition.PointLoadsByTierDict,
                                                                        true,
                                                                        projectSettings);
        }
        /// <summary>
        /// This overload handles double-support hangers. It passes both cutoff elevation elements
        /// and false.
        /// </summary>
        MelleVik.MepSystems.HangerAttachment defineHangerAttachment(HangerDefinition hangerDefinition,
                                                                                    SystemGraphCollection systemGraphCollection,
                                                                                    ISingleHangerDoubleSupport hangerFamilyDetails,
                                                                                    FamilyInstance hangerInstance)
        {
            // The cutoff list holds element 1 then element 2, in that order.
            return new MelleVik.MepSystems.HangerAttachment(hangerInstance,
                                                                        hangerDefinition.Location,
                                                                        hangerDefinition.TierList,
                                                                        systemGraphCollection,
                                                                        new List<Element>() { hangerFamilyDetails.cutoffElevationElement1,
                                                                                                hangerFamilyDetails.cutoffElevationElement2 },
                                                                        hangerDefinition.ConnectablesByTierDict,
                                                                        hangerDefinition.PointLoadsByTierDict,
                                                                        false,
                                                                        projectSettings);
        }
        /// <summary>
        /// This overload handles trapeze hangers. Its arguments match the double-support overload:
        /// two cutoff elements and false.
        /// </summary>
        MelleVik.MepSystems.HangerAttachment defineHangerAttachment(HangerDefinition hangerDefinition,
                                                                                    SystemGraphCollection systemGraphCollection,
                                                                                    ITrapezeHanger hangerFamilyDetails,
                                                                                    FamilyInstance hangerInstance)
        {
            // The cutoff elements are again listed in order 1 then 2.
            return new MelleVik.MepSystems.HangerAttachment(hangerInstance,
                                                                        hangerDefinition.Location,
                                                                        hangerDefinition.TierList,
                                                                        systemGraphCollection,
                                                                        new List<Element>() { hangerFamilyDetails.cutoffElevationElement1,
                                                                                                hangerFamilyDetails.cutoffElevationElement2 },
                                                                        hangerDefinition.ConnectablesByTierDict,
                                                                        hangerDefinition.PointLoadsByTierDict,
                                                                        false,
                                                                        projectSettings);
        }
        #endregion

        #region internal
        /// <summary>
        /// Returns an active seismic support type for the given four component ids. It creates and
        /// caches a new type when none is usable, and returns null when any id is invalid. Calls
        /// with the same ids reuse the same cached type for the lifetime of the document's cache.
        /// </summary>
        internal static FamilySymbol GetSeismicSupportSymbol(ProjectSettings projectSettings,
                                                                Document document,
                                                                ElementId anchorElementId,
                                                                ElementId upperHardwareElementId,
                                                                ElementId supportElementId,
                                                                ElementId lowerHardwareElementId)
        {
            // All four components are required. Any InvalidElementId stops the method before the
            // cache or the document is touched.
            if (anchorElementId == ElementId.InvalidElementId
                || upperHardwareElementId == ElementId.InvalidElementId
                || supportElementId == ElementId.InvalidElementId
                || lowerHardwareElementId == ElementId.InvalidElementId)
            {
                return null;
            }

            // The four ids joined with dashes form the cache key, and the order of the ids is part
            // of the key.
            var key = $"{anchorElementId}-{upperHardwareElementId}-{supportElementId}-{lowerHardwareElementId}";
            // A new type is made when the key is missing, or when the cached name no longer
            // matches an existing symbol of the family. Because || short-circuits, the cache
            // indexer is read only after ContainsKey has succeeded.
            if (!FamilyTypesUpdater.GetSeismicSupportFamilyTypesCache(document).ContainsKey(key)
                || !document.DoesFamilySymbolExist(BuiltInCategory.OST_GenericModel,
                                                    "BRATERIO Seismic Support",
                                                    FamilyTypesUpdater.GetSeismicSupportFamilyTypesCache(document)[key].Name))
            {
                // The prefix is built for the seismic brace case, with an Unknown component type
                // and zero tiers.
                var nameBase = getFamilyTypeNamePrefix(projectSettings, HangerComponentType.Unknown, numTiers: 0, isSeismicBrace: true);

                // Finds the highest trailing number among cached names with this prefix. Example:
                // names ending in 3 and 7 give 7, and an empty cache leaves 0.
                var maxTypeNumber = 0;
                foreach (var familySymbolData in FamilyTypesUpdater.GetSeismicSupportFamilyTypesCache(document).Values)
                {
                    // The trailing number is parsed for every entry, but it only counts when the
                    // name starts with the prefix.
                    var typeNumber = getTrailingIntegerValue(familySymbolData.Name);
                    if (familySymbolData.Name.StartsWith(nameBase)
                        && typeNumber > maxTypeNumber)
                    {
                        maxTypeNumber = typeNumber;
                    }
                }

                // The largest number found is passed to getFamilyTypeName, which builds the new
                // type's name from it.
                var name = getFamilyTypeName(projectSettings, HangerComponentType.Unknown, maxTypeNumber, numTiers: 0, isSeismicBrace: true);
                var defaultSymbol = FamilyHelper.Activate(document, "BRATERIO Seismic Support", "Default");
                // The new type is a duplicate of the family's Default type, so any parameter not
                // set below keeps the Default value.
                var symbol = DuplicateSymbol_Safe(defaultSymbol, name);

                ParameterHelper.SetParameterValueWithRetry(ParameterHelper.LookupParameterAssert(symbol, ParameterName.TypeComments, assert: false),
                                                "BRATERIO Seismic Support",
                                                retries: 4);
                // The chosen component ids are stored on the type itself, so the type records
                // which anchor, hardware and support it stands for.
                ParameterHelper.SetParameterValueWithRetry(ParameterHelper.LookupParameterAssert(symbol, ParameterName.Anchor1, assert: false),
                                                anchorElementId,
                                                retries: 4);
                ParameterHelper.SetParameterValueWithRetry(ParameterHelper.LookupParameterAssert(symbol, ParameterName.UpperHardwareType, assert: false),
                                                upperHardwareElementId,
                                                retries: 4);
                ParameterHelper.SetParameterValueWithRetry(ParameterHelper.LookupParameterAssert(symbol, ParameterName.Support1, assert: false),
                                                supportElementId,
                                                retries: 4);
                ParameterHelper.SetParameterValueWithRetry(ParameterHelper.LookupParameterAssert(symbol, ParameterName.LowerHardwareType, assert: false),
                                                lowerHardwareElementId,
                                                retries: 4);

                // The cache entry is replaced with the new name and symbol id. This also repairs
                // an entry whose symbol no longer existed.
                FamilyTypesUpdater.GetSeismicSupportFamilyTypesCache(document)[key] = new FamilySymbolData(name, symbol.Id);
            }

            // The type is always activated by its cached name, whether it was just created or
            // already present.
            return FamilyHelper.Activate(document, "BRATERIO Seismic Support",
                                                                    FamilyTypesUpdater.GetSeismicSupportFamilyTypesCache(document)[key].Name);
        }

        /// <summary>
        /// Returns an active single-hanger type for the given anchor, support and attachment ids.
        /// It returns null for an unsupported component type or an invalid id. When a type is
        /// created, the recess, clamp, zone-of-influence and rounding values are written onto it.
        /// </summary>
        public static FamilySymbol GetSingleHangerSymbol(Document document,
                                                            ProjectSettings projectSettings,
                                                            HangerComponentType hangerComponentType,
                                                            ElementId anchorElementId,
                                                            ElementId supportElementId,
                                                            ElementId attachmentElementId,
                                                            double fastenerRodRecess,
                                                            double rodRecess,
                                                            double supportElevationToClampTop,
                                                            double rodZoneOfInfluenceRadius)
        {
            // Only Clamp, Clevis, RollerClevis, Teardrop and RoundHangerStrap are accepted, and
            // all three ids must be valid. Anything else returns null.
            if ((hangerComponentType != HangerComponentType.Clamp &&
                hangerComponentType != HangerComponentType.Clevis &&
                hangerComponentType != HangerComponentType.RollerClevis &&
                hangerComponentType != HangerComponentType.Teardrop &&
                hangerComponentType != HangerComponentType.RoundHangerStrap) ||
                (anchorElementId == ElementId.InvalidElementId ||
                supportElementId == ElementId.InvalidElementId ||
                attachmentElementId == ElementId.InvalidElementId))
            {
                return null;
            }

            // The key holds only the three ids. Calls with the same ids but different recess or
            // radius values resolve to the same cached type.
            var key = $"{anchorElementId}-{supportElementId}-{attachmentElementId}";
            // A type is rebuilt when the key is absent, or when the cached name no longer exists
            // in the single-hanger family. Short-circuiting keeps the indexer from running on a
            // missing key.
            if (!FamilyTypesUpdater.GetSingleHangerFamilyTypesCache(document).ContainsKey(key)
                || !document.DoesFamilySymbolExist(BuiltInCategory.OST_GenericModel,
                                                    "BRATERIO SVS",
                                                    FamilyTypesUpdater.GetSingleHangerFamilyTypesCache(document)[key].Name))
            {
                // The name prefix depends on the component type, so numbering is tracked
                // separately for each prefix.
                var nameBase = getFamilyTypeNamePrefix(projectSettings, hangerComponentType, numTiers: 0, isSeismicBrace: false);

                // This scan follows the same rule as the seismic method: the highest trailing
                // number among names with this prefix, or 0 if there are none.
                var maxTypeNumber = 0;
                foreach (var familySymbolData in FamilyTypesUpdater.GetSingleHangerFamilyTypesCache(document).Values)
                {
                    var typeNumber = getTrailingIntegerValue(familySymbolData.Name);
                    if (familySymbolData.Name.StartsWith(nameBase)
                        && typeNumber > maxTypeNumber)
                    {
                        maxTypeNumber = typeNumber;
                    }
                }

                // Here the variable symbol holds the new type's name string, not a FamilySymbol.
                // That string is also the name stored in the cache.
                var symbol = getFamilyTypeName(projectSettings, hangerComponentType, maxTypeNumber, numTiers: 0, isSeismicBrace: false);
                var defaultSymbol = FamilyHelper.Activate(document, "BRATERIO SVS", "Default");
                var newSymbol = DuplicateSymbol_Safe(defaultSymbol, symbol);

                // Descriptive Info
                ParameterHelper.SetParameterValueWithRetry(ParameterHelper.LookupParameterAssert(newSymbol, ParameterName.TypeComments, false),
                                            "BRATERIO SVS", 4);

                // Anchor Recess
                ParameterHelper.SetParameterValueWithRetry(ParameterHelper.LookupParameterAssert(newSymbol,
                                                            ParameterName.SupportRecessIntoAnchor1Depth, false),
                                                            fastenerRodRecess,
                                                            retries: 4);
                // Attachment Type
                ParameterHelper.SetParameterValueWithRetry(ParameterHelper.LookupParameterAssert(newSymbol, ParameterName.Attachment1, assert: false),
                                                attachmentElementId,
                                                retries: 4);
                // Clamp
                ParameterHelper.SetParameterValueWithRetry(ParameterHelper.LookupParameterAssert(newSymbol, ParameterName.SupportRecessIntoClamp, assert: false),
                                                rodRecess,
                                                retries: 4);
                // The support and anchor ids are stored on the new type, alongside the attachment
                // id set above.
                ParameterHelper.SetParameterValueWithRetry(ParameterHelper.LookupParameterAssert(newSymbol, ParameterName.Support1, assert: false),
                                                supportElementId,
                                                retries: 4);
                ParameterHelper.SetParameterValueWithRetry(ParameterHelper.LookupParameterAssert(newSymbol, ParameterName.Anchor1, assert: false),
                                                anchorElementId,
                                                retries: 4);
                // The support elevation to clamp top is written as given, with no unit conversion.
                ParameterHelper.SetParameterValueWithRetry(ParameterHelper.LookupParameterAssert(newSymbol, ParameterName.SupportElevationToClampTop, assert: false),
                                                supportElevationToClampTop,
                                                retries: 4);
                // Zone of Influence
                ParameterHelper.SetParameterValueWithRetry(ParameterHelper.LookupParameterAssert(newSymbol, ParameterName.ZoneOfInfluenceRadius1, assert: false),
                                                rodZoneOfInfluenceRadius,
                                                retries: 4);
                // Additional Constraint
                ParameterHelper.SetParameterValueWithRetry(ParameterHelper.LookupParameterAssert(newSymbol, ParameterName.AdditionalSupportMaterialLength, assert: false),
                                                projectSettings.AdditionalSupportMaterialLength,
                                                retries: 4);
                // Dimension Rounding
                ParameterHelper.SetParameterValueWithRetry(ParameterHelper.LookupParameterAssert(newSymbol, ParameterName.SupportCutRoundingIncrement, assert: false),
                                                projectSettings.CutLengthPrecision / 12,
                                                retries: 4);
                // Rod trade size
                var upperAttachment = document.GetElement(attachmentElementId);
                // The trade size is copied only when the attachment element exists and both it and
                // the new type carry a TradeSize parameter. If any of these is missing, the step
                // is skipped without error.
                if (upperAttachment != null)
                {
                    // LookupParameter is used here instead of LookupParameterAssert, and its null
                    // result is what the checks below rely on.
                    var attachmentSizePrecision = ParameterHelper.LookupParameter(upperAttachment, ParameterName.TradeSize, assert: false);
                    if (attachmentSizePrecision != null)
                    {
                        // The attachment's trade size is read as a double and written unchanged
                        // onto the new type.
                        var attachmentSize = attachmentSizePrecision.AsDouble();
                        var hangerSizePrecision = ParameterHelper.LookupParameter(newSymbol, ParameterName.TradeSize, assert: false);
                        if (hangerSizePrecision != null)
                        {
                            ParameterHelper.SetParameterValueWithRetry(hangerSizePrecision, attachmentSize, retries: 4);
                        }
                    }
                }

                // The new name and symbol id are cached under the three-id key, which replaces any
                // stale entry.
                FamilyTypesUpdater.GetSingleHangerFamilyTypesCache(document)[key] = new FamilySymbolData(symbol, newSymbol.Id);
            }

            // The type is activated by the name stored in the cache, which is either the existing
            // name or the one just created.
            return FamilyHelper.Activate(document, "BRATERIO SVS",
                                                                FamilyTypesUpdater.GetSingleHangerFamilyTypesCache(document)[key].Name);
        }
        #endregion

        #endregion
    }
}
