/*
 * Manages the Revit family types used for hangers and seismic braces, and the PrefabID records
 * attached to them. The Create* methods build a key from element ids with GetFamilyTypeKey,
 * duplicate the family's "Default" type under the next numbered name, record it in the
 * PrefabIdDatas cache and fill its type parameters. The GetExisting* methods rebuild the same key
 * and look it up in that cache. GetPrefabIDAndMark uses the same cache to give placed hangers a
 * Mark and a PrefabID. Static helpers pick anchors and seismic braces from the component catalog
 * by installed cost and measure brace cut lengths. The cache is read from the document on first
 * use; after that, entries are only added or updated in memory.
 */
using Autodesk.Revit.DB;
using ObroLix.HELPERS.Creation;
using BradeLia.Net.Utilities;
using BradeLia.UI.Extensions;
using SydeNor.Data;
using SydeNor.Excel;
using MelleVik.Common;
using MelleVik.HELPERS.Reports.Models.EngineeringInfo;
using MelleVik.HELPERS.Updaters;
using MelleVik.HELPERS.ViewModels;
using MelleVik.MepSystems;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelleVik.HELPERS.Reports.Models
{
    /// <summary>
    /// Built only through Create, since both constructors are private. Each instance is bound to
    /// one document and one ProjectSettings, and all of its naming and PrefabID numbering works
    /// from its own cache.
    /// </summary>
    internal class HangerFamilySymbolManager
    {
        private ProjectSettings _projectSettings;
        private Document _doc;
        /// <summary>
        /// Holds one PrefabIDData_NEW for each family type and PrefabID pair found in the document,
        /// plus one for each type created through this manager. Lazy makes the document scan in
        /// getAllFamilyTypesCache run on the first read of PrefabIdDatas rather than at
        /// construction.
        /// </summary>
        Lazy<List<PrefabIDData_NEW>> _allFamilyTypesCache { get; set; }
        /// <summary>
        /// Every read returns the same list, so Add calls and PrefabID assignments made through it
        /// last for the life of this manager.
        /// </summary>
        internal List<PrefabIDData_NEW> PrefabIdDatas => _allFamilyTypesCache.Value;
        /// <summary>
        /// Chains to the parameterless constructor, then replaces its empty Lazy with one that
        /// scans _doc when the cache is first read.
        /// </summary>
        HangerFamilySymbolManager(ProjectSettings projectSettings, Document doc) : this()
        {
            this._projectSettings = projectSettings;
            this._doc = doc;
            _allFamilyTypesCache = new Lazy<List<PrefabIDData_NEW>>(() => getAllFamilyTypesCache(_doc));
        }

        /// <summary>
        /// Leaves the cache as an empty list. Used on its own, it gives a manager with no document
        /// or settings.
        /// </summary>
        HangerFamilySymbolManager()
        {
            _allFamilyTypesCache = new Lazy<List<PrefabIDData_NEW>>(() => new List<PrefabIDData_NEW>());
        }

        /// <summary>
        /// Each call makes a new manager whose cache rescans the document on first use, so
        /// creations made through one manager are not in another manager's cache.
        /// </summary>
        public static HangerFamilySymbolManager Create(ProjectSettings projectSettings, Document doc)
        {
            return new HangerFamilySymbolManager(projectSettings, doc);
        }

        /// <summary>
        /// Builds a new "BRATERIO SVS" type for a single-rod hanger. It returns null unless the
        /// component type is Clamp, Clevis, RollerClevis, Teardrop or RoundHangerStrap and all
        /// three ids are valid. The caller's component type is passed on to choose the type-name
        /// prefix, because getHangerComponentType has no mapping for this family.
        /// </summary>
        public FamilySymbol CreateNewSingleHangerSymbol(HangerComponentType hangerComponentType, ElementId anchorElementId, ElementId supportElementId, ElementId attachmentElementId, double fastenerRodRecess, double rodRecess, double supportElevationToClampTop, double rodZoneOfInfluenceRadius)
        {
            if ((hangerComponentType != HangerComponentType.Clamp && hangerComponentType != HangerComponentType.Clevis && hangerComponentType != HangerComponentType.RollerClevis && hangerComponentType != HangerComponentType.Teardrop && hangerComponentType != HangerComponentType.Teardrop && hangerComponentType != HangerComponentType.RoundHangerStrap) || anchorElementId == ElementId.InvalidElementId || supportElementId == ElementId.InvalidElementId || attachmentElementId == ElementId.InvalidElementId)
            {
                return null;
            }

            string familyName = "BRATERIO SVS";
            // Only the anchor, support and attachment ids enter the key. The numeric arguments are
            // written to the type but play no part when GetExistingSingleHangerSymbol matches it
            // later.
            string familyTypeKey = GetFamilyTypeKey(familyName, null, null, anchorElementId.ToString(), null, supportElementId.ToString(), null, attachmentElementId.ToString(), null, null, null, null);
            FamilySymbol symbol = createNewFamilySymbol(familyName, familyTypeKey, hangerComponentType);

            // Assign other type parameter values.
            ParameterHelper.SetParameterValueWithRetry(symbol.LookupParameterAssert(ParameterName.TypeComments), "BRATERIO SVS");
            // Parameters read with LookupParameterAssert are treated as required here. The
            // TradeSize lookup further down is guarded by null checks and tolerates a family
            // without that parameter.
            ParameterHelper.SetParameterValueWithRetry(symbol.LookupParameterAssert(ParameterName.SupportRecessIntoAnchor1Depth), fastenerRodRecess);
            ParameterHelper.SetParameterValueWithRetry(symbol.LookupParameterAssert(ParameterName.Attachment1), attachmentElementId);
            ParameterHelper.SetParameterValueWithRetry(symbol.LookupParameterAssert(ParameterName.SupportRecessIntoClamp), rodRecess);
            ParameterHelper.SetParameterValueWithRetry(symbol.LookupParameterAssert(ParameterName.Support1), supportElementId);
            ParameterHelper.SetParameterValueWithRetry(symbol.LookupParameterAssert(ParameterName.Anchor1), anchorElementId);
            ParameterHelper.SetParameterValueWithRetry(symbol.LookupParameterAssert(ParameterName.SupportElevationToClampTop), supportElevationToClampTop);
            ParameterHelper.SetParameterValueWithRetry(symbol.LookupParameterAssert(ParameterName.ZoneOfInfluenceRadius1), rodZoneOfInfluenceRadius);
            ParameterHelper.SetParameterValueWithRetry(symbol.LookupParameterAssert(ParameterName.AdditionalSupportMaterialLength), _projectSettings.AdditionalSupportMaterialLength);
            // CutLengthPrecision is divided by 12, the inch-to-foot factor for Revit's internal
            // length unit. For example, 0.5 becomes about 0.0417.
            ParameterHelper.SetParameterValueWithRetry(symbol.LookupParameterAssert(ParameterName.SupportCutRoundingIncrement), _projectSettings.CutLengthPrecision / 12.0);

            // Set Trade Size.
            Element attachmentElement = _doc.GetElement(attachmentElementId);
            // Trade size is copied only when the attachment element exists and both it and the new
            // type have a TradeSize parameter. Otherwise the value from the duplicated Default
            // type stays.
            if (attachmentElement != null)
            {
                Parameter parameter = ParameterHelper.LookupParameter(attachmentElement, ParameterName.TradeSize);
                if (parameter != null)
                {
                    double parameterValue = parameter.AsDouble();
                    parameter = ParameterHelper.LookupParameter(symbol, ParameterName.TradeSize);
                    if (parameter != null)
                    {
                        ParameterHelper.SetParameterValueWithRetry(parameter, parameterValue);
                    }
                }
            }

            return symbol;
        }

        /// <summary>
        /// Shared by every Create* method. The family must already be loaded, because its "Default"
        /// type is the template. A null component type lets the name prefix come from the family
        /// name alone.
        /// </summary>
        private FamilySymbol createNewFamilySymbol(string familyName, string familyTypeKey, HangerComponentType? hangerComponentType = default(HangerComponentType?))
        {
            // CalculateNextFamilyTypeName reads PrefabIdDatas, so the first creation triggers the
            // lazy document scan and the numbering sees the existing type names of this family.
            FamilySymbol existingSymbol = FamilyHelper.Activate(_doc, familyName, "Default");

            // Create a duplicate instance of the hanger symbol using the calculated name.
            string familyTypeName = CalculateNextFamilyTypeName(existingSymbol.FamilyName, hangerComponentType);

            FamilySymbol symbol = Standards.DuplicateSymbol_Safe(existingSymbol, familyTypeName) as FamilySymbol;
            // The new type is registered straight away, with an empty PrefabID and no instances.
            // Its name then counts for the next CalculateNextFamilyTypeName call, the GetExisting*
            // lookups can find its key, and GetPrefabIDAndMark later fills in the PrefabID.
            PrefabIdDatas.Add(new PrefabIDData_NEW
            {
                Key = familyTypeKey,
                FamilyName = symbol.FamilyName,
                FamilyId = symbol.Family.Id,
                FamilySymbolName = symbol.Name,
                FamilySymbolId = symbol.Id,
                PrefabID = string.Empty,
                HangerInstanceElementIds = new List<ElementId>(),
            });

            return symbol;
        }

        /// <summary>
        /// Builds a two-rod hanger type for the given family. Both anchors and both rods must be
        /// valid, and for "BRATERIO DVS" the lower attachment must be valid too; otherwise it
        /// returns null. No component type is passed, so the prefix follows getHangerComponentType:
        /// DVS gives the DoubleSupportRoundStrap prefix, and DST and SST give the strap prefix.
        /// </summary>
        public FamilySymbol CreateNewSingleHangerDoubleSupportSymbol(ElementId anchorElementId1, ElementId anchorElementId2, ElementId rodElementId1, ElementId rodElementId2, ElementId lowerAttachmentElementId, double fastenerRodRecess1, double fastenerRodRecess2, double bottomOfRodExtension, double rodZoneOfInfluenceRadius1, double rodZoneOfInfluenceRadius2, double rodSupportSpan, double tradeSize, string familyName)
        {
            if (anchorElementId1 == ElementId.InvalidElementId || rodElementId1 == ElementId.InvalidElementId || anchorElementId2 == ElementId.InvalidElementId || rodElementId2 == ElementId.InvalidElementId || (familyName.Equals("BRATERIO DVS") && lowerAttachmentElementId == ElementId.InvalidElementId))
            {
                return null;
            }

            // For DST and SST, only anchor 1, anchor 2 and rod 1 enter the key. DVS uses both
            // anchors, both rods and the lower attachment, in the order fixed by the string
            // overload of GetFamilyTypeKey.
            string familyTypeKey = GetFamilyTypeKey(familyName, null, null, anchorElementId1.ToString(), anchorElementId2.ToString(), rodElementId1.ToString(), rodElementId2.ToString(), lowerAttachmentElementId.ToString(), null, null, null, null);
            FamilySymbol symbol = createNewFamilySymbol(familyName, familyTypeKey);

            // Assign other type parameter values.
            ParameterHelper.SetParameterValueWithRetry(symbol.LookupParameterAssert(ParameterName.TypeComments), symbol.Family.Name);

            // Attachment1, Support2, AttachmentCutRoundingIncrement, SupportSpan and
            // SupportBottomOffset are written only if the family defines them. This lets one
            // method serve families with different parameter sets, while the LookupParameterAssert
            // calls mark the parameters every family here must have.
            Parameter parameter = ParameterHelper.LookupParameter(symbol, ParameterName.Attachment1);
            if (parameter != null)
            {
                ParameterHelper.SetParameterValueWithRetry(parameter, lowerAttachmentElementId);
            }

            ParameterHelper.SetParameterValueWithRetry(symbol.LookupParameterAssert(ParameterName.SupportRecessIntoAnchor1Depth), fastenerRodRecess1);
            ParameterHelper.SetParameterValueWithRetry(symbol.LookupParameterAssert(ParameterName.SupportRecessIntoAnchor2Depth), fastenerRodRecess2);
            ParameterHelper.SetParameterValueWithRetry(symbol.LookupParameterAssert(ParameterName.Support1), rodElementId1);
            parameter = ParameterHelper.LookupParameter(symbol, ParameterName.Support2);
            if (parameter != null)
            {
                ParameterHelper.SetParameterValueWithRetry(parameter, rodElementId2);
            }

            ParameterHelper.SetParameterValueWithRetry(symbol.LookupParameterAssert(ParameterName.Anchor1), anchorElementId1);
            ParameterHelper.SetParameterValueWithRetry(symbol.LookupParameterAssert(ParameterName.Anchor2), anchorElementId2);
            ParameterHelper.SetParameterValueWithRetry(symbol.LookupParameterAssert(ParameterName.AdditionalSupportMaterialLength), _projectSettings.AdditionalSupportMaterialLength);
            ParameterHelper.SetParameterValueWithRetry(symbol.LookupParameterAssert(ParameterName.ZoneOfInfluenceRadius1), rodZoneOfInfluenceRadius1);
            ParameterHelper.SetParameterValueWithRetry(symbol.LookupParameterAssert(ParameterName.ZoneOfInfluenceRadius2), rodZoneOfInfluenceRadius2);
            ParameterHelper.SetParameterValueWithRetry(symbol.LookupParameterAssert(ParameterName.SupportCutRoundingIncrement), _projectSettings.CutLengthPrecision / 12.0);
            parameter = ParameterHelper.LookupParameter(symbol, ParameterName.AttachmentCutRoundingIncrement);
            if (parameter != null)
            {
                ParameterHelper.SetParameterValueWithRetry(parameter, _projectSettings.StrutCutLengthPrecision / 12.0);
            }

            parameter = ParameterHelper.LookupParameter(symbol, ParameterName.SupportSpan);
            if (parameter != null)
            {
                ParameterHelper.SetParameterValueWithRetry(parameter, rodSupportSpan);
            }

            parameter = ParameterHelper.LookupParameter(symbol, ParameterName.SupportBottomOffset);
            if (parameter != null)
            {
                // The bottom offset is half the trade size; for example, a trade size of 0.5 gives
                // 0.25.
                ParameterHelper.SetParameterValueWithRetry(parameter, tradeSize / 2.0);
            }

            // Only DVS receives the minimum bottom extension. For the other families,
            // bottomOfRodExtension is not written.
            if (symbol.FamilyName.Equals("BRATERIO DVS"))
            {
                ParameterHelper.SetParameterValueWithRetry(symbol.LookupParameterAssert(ParameterName.BottomOfSupportMinimumExtension), bottomOfRodExtension);
            }

            return symbol;
        }

        /// <summary>
        /// Builds a trapeze type for a "BRATERIO RT-0n" family from two anchors, two rods and the
        /// lower attachments, one attachment per tier. It returns null if any anchor or rod id is
        /// invalid, or if the attachment list is null or empty. The family name alone sets the
        /// prefix, which selects the trapeze prefix for that tier count.
        /// </summary>
        public FamilySymbol CreateNewMultiTierHangerSymbol(ElementId anchorElementId1, ElementId anchorElementId2, ElementId rodElementId1, ElementId rodElementId2, List<ElementId> lowerAttachmentElementIds, string familyName, double fastenerRodRecess1, double fastenerRodRecess2, double bottomOfRodExtension, double rodZoneOfInfluenceRadius1, double rodZoneOfInfluenceRadius2, double profileHeight)
        {
            if (anchorElementId1 == ElementId.InvalidElementId || rodElementId1 == ElementId.InvalidElementId || anchorElementId2 == ElementId.InvalidElementId || rodElementId2 == ElementId.InvalidElementId || lowerAttachmentElementIds == null || lowerAttachmentElementIds.Count == 0)
            {
                return null;
            }

            // Up to five attachments feed the key, and absent positions become null. Each RT
            // family needs as many attachments as its tier count, so a shorter list gives an empty
            // key; for example, RT-03 given two attachments gets "".
            string attachmentElementId1 = lowerAttachmentElementIds != null && lowerAttachmentElementIds.Count >= 1 ? lowerAttachmentElementIds[0].ToString() : null;
            string attachmentElementId2 = lowerAttachmentElementIds != null && lowerAttachmentElementIds.Count >= 2 ? lowerAttachmentElementIds[1].ToString() : null;
            string attachmentElementId3 = lowerAttachmentElementIds != null && lowerAttachmentElementIds.Count >= 3 ? lowerAttachmentElementIds[2].ToString() : null;
            string attachmentElementId4 = lowerAttachmentElementIds != null && lowerAttachmentElementIds.Count >= 4 ? lowerAttachmentElementIds[3].ToString() : null;
            string attachmentElementId5 = lowerAttachmentElementIds != null && lowerAttachmentElementIds.Count >= 5 ? lowerAttachmentElementIds[4].ToString() : null;

            string familyTypeKey = GetFamilyTypeKey(familyName, null, null, anchorElementId1.ToString(), anchorElementId2.ToString(), rodElementId1.ToString(), rodElementId2.ToString(), attachmentElementId1, attachmentElementId2, attachmentElementId3, attachmentElementId4, attachmentElementId5);
            FamilySymbol symbol = createNewFamilySymbol(familyName, familyTypeKey);

            // Assign other type parameter values.
            ParameterHelper.SetParameterValueWithRetry(symbol.LookupParameterAssert(ParameterName.TypeComments), familyName);

            // The first list entry goes to attachment parameter 1, the second to 2, and so on.
            // Every entry in the list is written, not just the first five.
            int i = 1;
            foreach (ElementId attachmentElementId in lowerAttachmentElementIds)
            {
                ParameterHelper.SetParameterValueWithRetry(symbol.LookupParameterAssert(ParameterName.GetAttachmentParameterName(i)), attachmentElementId);
                i++;
            }

            ParameterHelper.SetParameterValueWithRetry(symbol.LookupParameterAssert(ParameterName.SupportRecessIntoAnchor1Depth), fastenerRodRecess1);
            ParameterHelper.SetParameterValueWithRetry(symbol.LookupParameterAssert(ParameterName.SupportRecessIntoAnchor2Depth), fastenerRodRecess2);
            ParameterHelper.SetParameterValueWithRetry(symbol.LookupParameterAssert(ParameterName.Support1), rodElementId1);
            ParameterHelper.SetParameterValueWithRetry(symbol.LookupParameterAssert(ParameterName.Support2), rodElementId2);
            ParameterHelper.SetParameterValueWithRetry(symbol.LookupParameterAssert(ParameterName.Anchor1), anchorElementId1);
            ParameterHelper.SetParameterValueWithRetry(symbol.LookupParameterAssert(ParameterName.Anchor2), anchorElementId2);
            ParameterHelper.SetParameterValueWithRetry(symbol.LookupParameterAssert(ParameterName.ZoneOfInfluenceRadius1), rodZoneOfInfluenceRadius1);
            ParameterHelper.SetParameterValueWithRetry(symbol.LookupParameterAssert(ParameterName.ZoneOfInfluenceRadius2), rodZoneOfInfluenceRadius2);
            // Every RT family requires the minimum bottom extension. In the double-support method,
            // only DVS sets it.
            ParameterHelper.SetParameterValueWithRetry(symbol.LookupParameterAssert(ParameterName.BottomOfSupportMinimumExtension), bottomOfRodExtension);
            ParameterHelper.SetParameterValueWithRetry(symbol.LookupParameterAssert(ParameterName.AdditionalSupportMaterialLength), _projectSettings.AdditionalSupportMaterialLength);
            ParameterHelper.SetParameterValueWithRetry(symbol.LookupParameterAssert(ParameterName.SupportCutRoundingIncrement), _projectSettings.CutLengthPrecision / 12.0);
            // Here AttachmentCutRoundingIncrement is required, whereas the double-support method
            // writes it only when the family has it.
            ParameterHelper.SetParameterValueWithRetry(symbol.LookupParameterAssert(ParameterName.AttachmentCutRoundingIncrement), _projectSettings.StrutCutLengthPrecision / 12.0);

            return symbol;
        }

        /// <summary>
        /// Loads "BRATERIO Seismic Support" from the seismic-support family folder before creating
        /// the type, because createNewFamilySymbol activates that family's "Default" type. The
        /// resulting key is anchor, upper hardware, support and lower hardware; for example
        /// "11-22-33-44".
        /// </summary>
        public FamilySymbol CreateNewBraterioSeismicSupportSymbol(ElementId anchorElementId, ElementId upperHardwareElementId, ElementId supportElementId, ElementId lowerHardwareElementId)
        {
            string resourceFolderLocalPath = GlobalSettings.Instance.GetFamilyFileLocalPath(FamilyFileType.SeismicSupport);
            FamilyHelper.Load(_doc, "BRATERIO Seismic Support", resourceFolderLocalPath);

            string familyName = "BRATERIO Seismic Support";
            // The arguments go in positional order: lower hardware, upper hardware, anchor, no
            // second anchor, support. The string overload then rearranges them as anchor, upper
            // hardware, support, lower hardware.
            string familyTypeKey = GetFamilyTypeKey(familyName, lowerHardwareElementId.ToString(), upperHardwareElementId.ToString(), anchorElementId.ToString(), null, supportElementId.ToString());
            // With no component type given, this family maps to Unknown, and the seismic flag set
            // by getFamilyTypeNamePrefix picks SeismicSupportPrefix for the type name.
            FamilySymbol symbol = createNewFamilySymbol(familyName, familyTypeKey);

            // Assign other type parameter values.
            ParameterHelper.SetParameterValueWithRetry(symbol.LookupParameterAssert(ParameterName.TypeComments), "BRATERIO Seismic Support");
            ParameterHelper.SetParameterValueWithRetry(symbol.LookupParameterAssert(ParameterName.Anchor1), anchorElementId);
            ParameterHelper.SetParameterValueWithRetry(symbol.LookupParameterAssert(ParameterName.UpperHardwareType), upperHardwareElementId);
            ParameterHelper.SetParameterValueWithRetry(symbol.LookupParameterAssert(ParameterName.Support1), supportElementId);
            ParameterHelper.SetParameterValueWithRetry(symbol.LookupParameterAssert(ParameterName.LowerHardwareType), lowerHardwareElementId);

            return symbol;
        }

        /// <summary>
        /// Follows the same steps as the BRATERIO seismic support, then adds dimensions taken from
        /// a spreadsheet row and writes the product code. The product code is stored on the type
        /// but does not enter the key.
        /// </summary>
        public FamilySymbol CreateNewGrippleSeismicKitSymbol(ElementId anchorElementId, ElementId upperHardwareElementId, ElementId supportElementId, ElementId lowerHardwareElementId, string productCode)
        {
            FamilyHelper.Load(_doc, "Gripple Seismic Kit", GlobalSettings.Instance.GetFamilyFileLocalPath(FamilyFileType.SeismicSupport));

            string familyName = "Gripple Seismic Kit";
            string familyTypeKey = GetFamilyTypeKey(familyName, lowerHardwareElementId.ToString(), upperHardwareElementId.ToString(), anchorElementId.ToString(), null, supportElementId.ToString());
            FamilySymbol symbol = createNewFamilySymbol(familyName, familyTypeKey);

            // Reads the "SeismicSupport" sheet of a workbook embedded in the assembly and takes
            // the first row whose "Part Number" equals productCode exactly. If no row matches, the
            // dimension step is skipped and the Default type's values stay.
            Dictionary<string, object> grippleDimensions = ExcelHelper.ExportSheetByName(EmbeddedResource.GetResourceByName("BIM_Resources_HW.Resources.ReferenceFiles.Types.Gripple.xlsx"), "SeismicSupport").
                FirstOrDefault(x => x["Part Number"].ToString().Equals(productCode));
            if (grippleDimensions != null)
            {
                foreach (KeyValuePair<string, object> pair in grippleDimensions)
                {
                    // Only these four columns are copied, and only into a parameter of the same
                    // name that the symbol actually has. All other columns of the row are ignored.
                    if (pair.Key.Equals("Lower x1") || pair.Key.Equals("Lower y1") || pair.Key.Equals("Upper x1") || pair.Key.Equals("Upper y1"))
                    {
                        Parameter parameter = ParameterHelper.LookupParameter(symbol, pair.Key);
                        if (parameter != null)
                        {
                            // A blank or unparsable cell leaves 0. The value is divided by 12
                            // before it is written; for example, a cell of "6" gives 0.5.
                            double value = 0;
                            if (!string.IsNullOrEmpty(pair.Value.ToString()))
                            {
                                double.TryParse(pair.Value.ToString(), out value);
                            }

                            ParameterHelper.SetParameterValueWithRetry(parameter, (value / 12.0));
                        }
                    }
                }
            }

            // Assign other type parameter values.
            ParameterHelper.SetParameterValueWithRetry(symbol.LookupParameterAssert(ParameterName.TypeComments), "Gripple Seismic Kit");
            ParameterHelper.SetParameterValueWithRetry(symbol.LookupParameterAssert(ParameterName.Anchor1), anchorElementId);
            ParameterHelper.SetParameterValueWithRetry(symbol.LookupParameterAssert(ParameterName.UpperHardwareType), upperHardwareElementId);
            ParameterHelper.SetParameterValueWithRetry(symbol.LookupParameterAssert(ParameterName.Support1), supportElementId);
            ParameterHelper.SetParameterValueWithRetry(symbol.LookupParameterAssert(ParameterName.LowerHardwareType), lowerHardwareElementId);
            // This parameter is looked up by its literal name rather than through a ParameterName
            // constant.
            ParameterHelper.SetParameterValueWithRetry(symbol.LookupParameterAssert("Gripple Product Code"), productCode);

            return symbol;
        }

        /// <summary>
        /// Finds an SVS type created earlier or found in the document scan by rebuilding its key
        /// from the three ids. The component type and the numeric arguments do not enter the key.
        /// It returns null when no cache entry matches, or when the stored symbol id no longer
        /// resolves to a FamilySymbol.
        /// </summary>
        public FamilySymbol GetExistingSingleHangerSymbol(HangerComponentType hangerComponentType, ElementId anchorElementId, ElementId supportElementId, ElementId attachmentElementId, double fastenerRodRecess, double rodRecess, double supportElevationToClampTop, double rodZoneOfInfluenceRadius)
        {
            string familyName = "BRATERIO SVS";
            string familyTypeKey = GetFamilyTypeKey(familyName, null, null, anchorElementId.ToString(), null, supportElementId.ToString(), null, attachmentElementId.ToString(), null, null, null, null);

            // Entries scanned from one type share that type's key and symbol id, so whichever of
            // them comes first, the same symbol is returned.
            PrefabIDData_NEW data = PrefabIdDatas.FirstOrDefault(p => p.Key == familyTypeKey);
            if (data == null)
            {
                return null;
            }

            return _doc.GetElement(data.FamilySymbolId) as FamilySymbol;
        }

        /// <summary>
        /// Rebuilds the key exactly as CreateNewSingleHangerDoubleSupportSymbol does. For DST and
        /// SST, this means only anchors 1 and 2 and rod 1 decide the match.
        /// </summary>
        public FamilySymbol GetExistingSingleHangerDoubleSupportSymbol(ElementId anchorElementId1, ElementId anchorElementId2, ElementId rodElementId1, ElementId rodElementId2, ElementId lowerAttachmentElementId, double fastenerRodRecess1, double fastenerRodRecess2, double bottomOfRodExtension, double rodZoneOfInfluenceRadius1, double rodZoneOfInfluenceRadius2, double rodSupportSpan, double tradeSize, string familyName)
        {
            string familyTypeKey = GetFamilyTypeKey(familyName, null, null, anchorElementId1.ToString(), anchorElementId2.ToString(), rodElementId1.ToString(), rodElementId2.ToString(), lowerAttachmentElementId.ToString(), null, null, null, null);

            PrefabIDData_NEW data = PrefabIdDatas.FirstOrDefault(p => p.Key == familyTypeKey);
            if (data == null)
            {
                return null;
            }

            return _doc.GetElement(data.FamilySymbolId) as FamilySymbol;
        }

        /// <summary>
        /// Mirrors the key building of CreateNewMultiTierHangerSymbol. A null list is tolerated
        /// here and gives null attachment strings, which the RT cases of the key builder turn into
        /// an empty key.
        /// </summary>
        public FamilySymbol GetExistingMultiTierHangerSymbol(ElementId anchorElementId1, ElementId anchorElementId2, ElementId rodElementId1, ElementId rodElementId2, List<ElementId> lowerAttachmentElementIds, string familyName, double fastenerRodRecess1, double fastenerRodRecess2, double bottomOfRodExtension, double rodZoneOfInfluenceRadius1, double rodZoneOfInfluenceRadius2, double profileHeight)
        {
            string attachmentElementId1 = lowerAttachmentElementIds != null && lowerAttachmentElementIds.Count >= 1 ? lowerAttachmentElementIds[0].ToString() : null;
            string attachmentElementId2 = lowerAttachmentElementIds != null && lowerAttachmentElementIds.Count >= 2 ? lowerAttachmentElementIds[1].ToString() : null;
            string attachmentElementId3 = lowerAttachmentElementIds != null && lowerAttachmentElementIds.Count >= 3 ? lowerAttachmentElementIds[2].ToString() : null;
            string attachmentElementId4 = lowerAttachmentElementIds != null && lowerAttachmentElementIds.Count >= 4 ? lowerAttachmentElementIds[3].ToString() : null;
            string attachmentElementId5 = lowerAttachmentElementIds != null && lowerAttachmentElementIds.Count >= 5 ? lowerAttachmentElementIds[4].ToString() : null;

            string familyTypeKey = GetFamilyTypeKey(familyName, null, null, anchorElementId1.ToString(), anchorElementId2.ToString(), rodElementId1.ToString(), rodElementId2.ToString(), attachmentElementId1, attachmentElementId2, attachmentElementId3, attachmentElementId4, attachmentElementId5);

            PrefabIDData_NEW data = PrefabIdDatas.FirstOrDefault(p => p.Key == familyTypeKey);
            if (data == null)
            {
                return null;
            }

            return _doc.GetElement(data.FamilySymbolId) as FamilySymbol;
        }

        /// <summary>
        /// Uses the same argument order as CreateNewBraterioSeismicSupportSymbol, so a type created
        /// there is found here.
        /// </summary>
        public FamilySymbol GetExistingBraterioSeismicSupportSymbol(ElementId anchorElementId, ElementId upperHardwareElementId, ElementId supportElementId, ElementId lowerHardwareElementId)
        {
            string familyName = "BRATERIO Seismic Support";
            string familyTypeKey = GetFamilyTypeKey(familyName, lowerHardwareElementId.ToString(), upperHardwareElementId.ToString(), anchorElementId.ToString(), null, supportElementId.ToString());

            PrefabIDData_NEW data = PrefabIdDatas.FirstOrDefault(p => p.Key == familyTypeKey);
            if (data == null)
            {
                return null;
            }

            return _doc.GetElement(data.FamilySymbolId) as FamilySymbol;
        }

        /// <summary>
        /// Matches on the anchor, hardware and support ids only; productCode does not enter the
        /// key.
        /// </summary>
        public FamilySymbol GetExistingGrippleSeismicKitSymbol(ElementId anchorElementId, ElementId upperHardwareElementId, ElementId supportElementId, ElementId lowerHardwareElementId, string productCode)
        {
            string familyName = "Gripple Seismic Kit";
            string familyTypeKey = GetFamilyTypeKey(familyName, lowerHardwareElementId.ToString(), upperHardwareElementId.ToString(), anchorElementId.ToString(), null, supportElementId.ToString());

            PrefabIDData_NEW data = PrefabIdDatas.FirstOrDefault(p => p.Key == familyTypeKey);
            if (data == null)
            {
                return null;
            }

            return _doc.GetElement(data.FamilySymbolId) as FamilySymbol;
        }

        /// <summary>
        /// Gives a placed hanger its Mark and PrefabID. If the type key is new to the cache, a new
        /// entry and a new PrefabID are created. Otherwise the existing entries with that key are
        /// searched for a hanger that the PrefabIdGrouper treats as equal, and that hanger's
        /// PrefabID is reused. Both outputs stay empty when the instance has no symbol.
        /// </summary>
        internal void GetPrefabIDAndMark(FamilyInstance familyInstance, out string prefabID, out string mark)
        {
            // Both outputs start as empty strings, so every path out of the method leaves them
            // defined.
            prefabID = "";
            mark = "";

            Document doc = familyInstance.Document;
            if (familyInstance != null && familyInstance.Symbol != null)
            {
                // PrefabIDPrefix is the mechanism for determining whether or not a given hanger should be grouped into another PrefabID.
                string prefabIDPrefix = getPrefabIdPrefix(familyInstance);

                // PrefabIDData.Key is the mechanism for determining whether or not a PrefabIDData already exists.
                string key = string.Empty;
                HangerComponentType hangerComponentType = HangerComponentType.Unknown;
                bool isTrapeze = false;
                int numTiers = 0;
                bool isSeismicSupport = false;
                GetFamilyTypeKeyFromElement(familyInstance, out key, out hangerComponentType, out isTrapeze, out numTiers, out isSeismicSupport);

                // Get/set the Mark first so that the mark remains consistent in cases where multiple service hangers are mapped to the same PrefabID.
                // This is done so that the assigned mark reflects the order in which the PrefabID series is numbered.
                mark = ParameterHelper.LookupParameterAssert(familyInstance, ParameterName.Mark)?.AsString();
                if (string.IsNullOrEmpty(mark))
                {
                    // GetMark scans all hanger and seismic instances. For example, marks 7 and 41
                    // with a four-character NumberingMark give "0042".
                    mark = GetMark(_doc);
                }

                // The name builder is given the distinct PrefabIDs that already start with this
                // prefix, and the prefix itself as its base name. Names it hands out get a forced
                // trailing number padded to the length of NumberingHangerFamilyType, and each
                // GetNextAvailableName call below consumes one, so call order fixes the numbering.
                NextNameBuilder nameBuilder = new NextNameBuilder(PrefabIdDatas.Select(p => p.PrefabID).Distinct().Where(p => p != null && p.StartsWith(prefabIDPrefix)).ToList());
                nameBuilder.BaseName = prefabIDPrefix;
                nameBuilder.AlwaysAppendTrailingNumber = true;
                nameBuilder.TrailingDigitLength = _projectSettings.NumberingHangerFamilyType.Length;

                // No Prefab IDs exist yet.
                foreach (PrefabIDData_NEW prefabIdData in PrefabIdDatas.Where(p => string.IsNullOrWhiteSpace(p.PrefabID)).ToList())
                {
                    // Entries added by createNewFamilySymbol start with an empty PrefabID. Every
                    // such entry in the cache gets a name from this hanger's series here, before
                    // the key lookup below.
                    prefabIdData.PrefabID = nameBuilder.GetNextAvailableName();
                }

                // Check to see if the Key is already in the list.
                string _key = GetFamilyTypeKey(familyInstance.Symbol);
                // Finds every cache entry for this hanger's type; there is one per PrefabID
                // already used on it.
                List<PrefabIDData_NEW> existingDatas = PrefabIdDatas.Where(p => p.Key == _key).ToList();
                // With no entry yet, the type is new to the cache, so a fresh PrefabID is issued
                // and this instance is recorded as the entry's first member.
                if (existingDatas.Count == 0)
                {
                    // 7. Create a new PrefabID.
                    PrefabIDData_NEW data = new PrefabIDData_NEW
                    {
                        Key = _key,
                        FamilyName = familyInstance.Symbol.FamilyName,
                        FamilyId = familyInstance.Symbol.Family.Id,
                        FamilySymbolName = familyInstance.Symbol.Name,
                        FamilySymbolId = familyInstance.Symbol.Id,
                        PrefabID = nameBuilder.GetNextAvailableName(),
                        HangerInstanceElementIds = new List<ElementId>() { familyInstance.Id },
                    };

                    prefabID = data.PrefabID;
                    // Appending makes this PrefabID part of the seed for the name builders of
                    // later calls, so it is not handed out again.
                    PrefabIdDatas.Add(data);
                    return;
                }
                else
                {
                    // Now apply the group criteria.
                    PropertyDirector_Revit _propertyDirector = new PropertyDirector_Revit(doc, new ElementDataPool.Options(ElementDataPool.Include.Parameters), FabricationConfiguration.GetFabricationConfiguration(doc), new List<int>());
                    PrefabIdGrouper<object> _prefabIdGrouper = new PrefabIdGrouper<object>(this._projectSettings.VisiblePrefabIdColumnNames.ToList());
                    BrateRioHangerInfo _familyInstanceHangerInfo = new BrateRioHangerInfo(_propertyDirector, familyInstance);

                    // Each cached entry with this key is checked in turn. The first match supplies
                    // the PrefabID. Only when no entry matches is a new entry with a fresh
                    // PrefabID added.
                    foreach (PrefabIDData_NEW existingData in existingDatas)
                    {
                        // Loads the entry's hangers from the document, drops ids that no longer
                        // resolve to a FamilyInstance, and groups the rest using the grouper as
                        // comparer. It then keeps the first group whose leading hanger the grouper
                        // finds equal to this one; null means nothing in this entry matches.
                        IGrouping<object, BrateRioHangerInfo> group = existingData.HangerInstanceElementIds.Select(p => doc.GetElement(p)).OfType<FamilyInstance>().ToList().Select(p => new BrateRioHangerInfo(_propertyDirector, p)).ToList().GroupBy(p => p as object, _prefabIdGrouper).Where(p => _prefabIdGrouper.Equals(p.FirstOrDefault(), _familyInstanceHangerInfo)).FirstOrDefault();
                        // A match reuses that hanger's PrefabId and ends the search at once, so
                        // later entries with the same key are not checked.
                        if (group != null && group.FirstOrDefault() != null)
                        {
                            // 6. PrefabIDPrefix and Key exist.
                            prefabID = group.FirstOrDefault().PrefabId;
                            return;
                        }
                        else if (existingData == existingDatas.Last())
                        {
                            // 7. Create a new PrefabID.
                            PrefabIDData_NEW data = new PrefabIDData_NEW
                            {
                                Key = _key,
                                FamilyName = familyInstance.Symbol.FamilyName,
                                FamilyId = familyInstance.Symbol.Family.Id,
                                FamilySymbolName = familyInstance.Symbol.Name,
                                FamilySymbolId = familyInstance.Symbol.Id,
                                PrefabID = nameBuilder.GetNextAvailableName(),
                                HangerInstanceElementIds = new List<ElementId>() { familyInstance.Id },
                            };

                            // This runs only when the last candidate entry also failed to match. A
                            // new entry with the next PrefabID is added, and since this was the
                            // final pass, the loop ends here.
                            prefabID = data.PrefabID;
                            PrefabIdDatas.Add(data);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Instance shortcut that supplies the manager's own settings to the static builder.
        /// </summary>
        private string getPrefabIdPrefix(FamilyInstance familyInstance)
        {
            return GetPrefabIdPrefix(_projectSettings, familyInstance);
        }

        /// <summary>
        /// Builds the text that a hanger's PrefabIDs start with: the instance's Name and a
        /// separator, then optionally the service abbreviation and a separator, then optionally the
        /// host deck's LevelID with separators. For example, Name "C-001", separator "-" and
        /// abbreviation "CHW" give "C-001-CHW-". Hangers with different prefixes never share a
        /// PrefabID series.
        /// </summary>
        internal static string GetPrefabIdPrefix(ProjectSettings projectSettings, FamilyInstance familyInstance)
        {
            Document _doc = familyInstance.Document;
            string prefabIDPrefix = familyInstance.Name;

            // Block 3.1: Establish the PrefabID.
            prefabIDPrefix += projectSettings.SeparatorPrefabID;

            if (projectSettings.IncludeServiceAbbreviation)
            {
                string serviceAbreviation = string.Empty;

                // Try to retrieve the service abbreviation from the supported straight.
                string supportedStraightIDs = familyInstance.LookupParameter(ParameterName.SupportedStraights)?.AsString();
                // SupportedStraights holds element ids separated by '|'. Pieces that are not whole
                // numbers are skipped, and the first id that resolves to a valid element supplies
                // the abbreviation.
                if (!string.IsNullOrWhiteSpace(supportedStraightIDs))
                {
                    List<ElementId> supportedStraightElementIds = new List<ElementId>();
                    foreach (string supportedStraightElementId in supportedStraightIDs.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        int intResult;
                        if (int.TryParse(supportedStraightElementId, out intResult))
                        {
                            supportedStraightElementIds.Add(new ElementId(intResult));
                        }
                    }

                    Element supportedStraightElement = supportedStraightElementIds.
                        Where(p => p != ElementId.InvalidElementId).
                        Select(p => _doc.GetElement(p)).
                        Where(p => p != null && p.IsValidObject).
                        FirstOrDefault();

                    if (supportedStraightElement != null)
                    {
                        // Fabrication parts carry the abbreviation directly; MEP curves and family
                        // instances are read from their "System Abbreviation" parameter. Any other
                        // kind of element leaves the abbreviation empty.
                        if (supportedStraightElement is FabricationPart)
                        {
                            serviceAbreviation = (supportedStraightElement as FabricationPart).ServiceAbbreviation;
                        }
                        else if (supportedStraightElement is MEPCurve || supportedStraightElement is FamilyInstance)
                        {
                            serviceAbreviation = supportedStraightElement.LookupParameter("System Abbreviation")?.AsString();
                        }
                    }
                }

                // A blank abbreviation adds nothing to the prefix, not even its separator.
                if (!string.IsNullOrWhiteSpace(serviceAbreviation))
                {
                    prefabIDPrefix += serviceAbreviation + projectSettings.SeparatorPrefabID;
                }
            }

            if (projectSettings.PrefabIDIncludeLevelID)
            {
                // Only hangers hosted on a valid Level add a level part, and only when that
                // level's deck has a non-empty LevelID.
                if (familyInstance.Host is Level hostLevel && hostLevel.IsValidObject)
                {
                    Deck deck = projectSettings.GetDeck(hostLevel, true);
                    if (deck != null && !string.IsNullOrEmpty(deck.LevelID))
                    {
                        prefabIDPrefix += deck.LevelID + projectSettings.SeparatorPrefabID + projectSettings.SeparatorPrefabID;
                    }
                }
            }

            return prefabIDPrefix;
        }

        /// <summary>
        /// Finds the highest trailing number among cached type names of this family that start with
        /// the prefix, ignoring case, and returns the name one past it. For example, with separator
        /// "-" and a three-character NumberingHangerFamilyType, existing "C-003" and "C-007" give
        /// "C-008"; with none, numbering starts at "C-001".
        /// </summary>
        private string CalculateNextFamilyTypeName(string familyName, HangerComponentType? hangerComponentType = default(HangerComponentType?))
        {
            string prefix = getFamilyTypeNamePrefix(familyName, hangerComponentType);
            // Distinct removes the repeats caused by one type having several PrefabID entries in
            // the cache.
            List<int> lastIndices = PrefabIdDatas.
                Where(p => p.FamilyName == familyName).
                Select(p => p.FamilySymbolName).
                Where(p => p.StartsWith(prefix, StringComparison.InvariantCultureIgnoreCase)).
                Distinct().
                Select(p => getTrailingIntegerValue(p)).
                ToList();

            int lastIndex = lastIndices.Count > 0 ? lastIndices.Max() : 0;

            return getFamilyTypeName(_projectSettings, prefix, lastIndex);
        }

        /// <summary>
        /// Maps a family name to the component type used for the type-name prefix. The seismic
        /// families and any unlisted name, including "BRATERIO SVS", give Unknown.
        /// </summary>
        private HangerComponentType getHangerComponentType(string familyName)
        {
            HangerComponentType hangerComponentType = HangerComponentType.Unknown;
            switch (familyName)
            {
                case "Gripple Seismic Kit":
                case "BRATERIO Seismic Support":
                    {
                        hangerComponentType = HangerComponentType.Unknown;
                        break;
                    }
                case "BRATERIO DVS":
                    {
                        hangerComponentType = HangerComponentType.TwoPieceClamp;
                        break;
                    }
                case "BRATERIO DST":
                case "BRATERIO SST":
                    {
                        hangerComponentType = HangerComponentType.Strap;
                        break;
                    }
                case "BRATERIO RT-01":
                case "BRATERIO RT-02":
                case "BRATERIO RT-03":
                case "BRATERIO RT-04":
                case "BRATERIO RT-05":
                    {
                        hangerComponentType = HangerComponentType.Strut;
                        break;
                    }
            }

            return hangerComponentType;
        }

        /// <summary>
        /// An explicit component type wins over the one derived from the family name. The family
        /// name still sets the tier count for trapeze families and the seismic flag, and an
        /// unlisted family name gives an empty prefix.
        /// </summary>
        private string getFamilyTypeNamePrefix(string familyName, HangerComponentType? hangerComponentType = default(HangerComponentType?))
        {
            HangerComponentType _hangerComponentType = !hangerComponentType.HasValue ? getHangerComponentType(familyName) : hangerComponentType.Value;
            string prefix = string.Empty;
            switch (familyName)
            {
                case "Gripple Seismic Kit":
                case "BRATERIO Seismic Support":
                    {
                        // Unknown combined with the seismic flag selects SeismicSupportPrefix.
                        prefix = getFamilyTypeNamePrefix(_projectSettings, _hangerComponentType, 0, true);
                        break;
                    }
                case "BRATERIO SVS":
                case "BRATERIO SST":
                case "BRATERIO DVS":
                case "BRATERIO DST":
                    {
                        // SVS, SST, DVS and DST all use tier count 0. CreateNewSingleHangerSymbol
                        // always passes a component type for SVS, because the name alone would map
                        // to Unknown without the seismic flag.
                        prefix = getFamilyTypeNamePrefix(_projectSettings, _hangerComponentType, 0);
                        break;
                    }
                case "BRATERIO RT-01":
                    {
                        prefix = getFamilyTypeNamePrefix(_projectSettings, _hangerComponentType, 1);
                        break;
                    }
                case "BRATERIO RT-02":
                    {
                        prefix = getFamilyTypeNamePrefix(_projectSettings, _hangerComponentType, 2);
                        break;
                    }
                case "BRATERIO RT-03":
                    {
                        prefix = getFamilyTypeNamePrefix(_projectSettings, _hangerComponentType, 3);
                        break;
                    }
                case "BRATERIO RT-04":
                    {
                        prefix = getFamilyTypeNamePrefix(_projectSettings, _hangerComponentType, 4);
                        break;
                    }
                case "BRATERIO RT-05":
                    {
                        prefix = getFamilyTypeNamePrefix(_projectSettings, _hangerComponentType, 5);
                        break;
                    }
            }

            return prefix;
        }

        /// <summary>
        /// Reads the integer at the end of a name by growing a suffix leftward from the last
        /// character until the suffix starts with a space or hyphen, or no longer parses. For
        /// "C-007", the suffixes "7", "07" and "007" all give 7, then "-007" stops the scan, so the
        /// result is 7. "AB12" gives 12, and null, empty or names without trailing digits give 0.
        /// </summary>
        private static int getTrailingIntegerValue(string sName)
        {
            int trailingInt = 0;
            if (!string.IsNullOrEmpty(sName))
            {
                for (int i = sName.Length - 1; i >= 0; i--)
                {
                    string sEnd = sName.Substring(i);
                    if (sEnd.StartsWith(" ") || sEnd.StartsWith("-"))
                    {
                        break;
                    }

                    int number = 0;
                    if (!int.TryParse(sEnd, out number))
                    {
                        break;
                    }

                    trailingInt = number;
                }
            }

            return trailingInt;
        }

        /// <summary>
        /// Picks the settings prefix for a component type. Strut uses the tier count from 1 to 5,
        /// and any other count gives an empty prefix. Unknown gives SeismicSupportPrefix only with
        /// the seismic flag, and types not listed give an empty prefix.
        /// </summary>
        private static string getFamilyTypeNamePrefix(ProjectSettings projectSettings, HangerComponentType hangerComponentType, int numTiers = 0, bool isSeismicBrace = false)
        {
            string prefix = string.Empty;
            switch (hangerComponentType)
            {
                case HangerComponentType.Clamp:
                    {
                        prefix = projectSettings.SingleSupportClampPrefix;
                        break;
                    }
                case HangerComponentType.TwoPieceClamp:
                    {
                        prefix = projectSettings.DoubleSupportRoundStrapPrefix;
                        break;
                    }
                case HangerComponentType.Clevis:
                    {
                        prefix = projectSettings.SingleSupportClevisPrefix;
                        break;
                    }
                case HangerComponentType.RollerClevis:
                    {
                        prefix = projectSettings.SingleSupportRollerClevisPrefix;
                        break;
                    }
                case HangerComponentType.Strut:
                    {
                        switch (numTiers)
                        {
                            case 1: { prefix = projectSettings.Trapeze1TierPrefix; break; }
                            case 2: { prefix = projectSettings.Trapeze2TierPrefix; break; }
                            case 3: { prefix = projectSettings.Trapeze3TierPrefix; break; }
                            case 4: { prefix = projectSettings.Trapeze4TierPrefix; break; }
                            case 5: { prefix = projectSettings.Trapeze5TierPrefix; break; }
                        }

                        break;
                    }
                case HangerComponentType.Teardrop:
                    {
                        prefix = projectSettings.SingleSupportTeardropPrefix;
                        break;
                    }
                case HangerComponentType.RoundHangerStrap:
                    {
                        prefix = projectSettings.RoundStrapPrefix;
                        break;
                    }
                case HangerComponentType.Strap:
                    {
                        prefix = projectSettings.StrapPrefix;
                        break;
                    }
                case HangerComponentType.Unknown:
                    {
                        if (isSeismicBrace)
                        {
                            prefix = projectSettings.SeismicSupportPrefix;
                        }

                        break;
                    }
            }

            return prefix;
        }

        /// <summary>
        /// Appends the separator and the next index, padded with zeros to as many digits as
        /// NumberingHangerFamilyType has characters. For example, prefix "C", separator "-", a
        /// four-character setting and lastIndex 7 give "C-0008". A number wider than the padding is
        /// written in full.
        /// </summary>
        private static string getFamilyTypeName(ProjectSettings projectSettings, string prefix, int lastIndex)
        {
            return prefix + projectSettings.SeparatorHangerFamilyType + $"{(lastIndex + 1).ToString("D" + projectSettings.NumberingHangerFamilyType.Length.ToString())}";
        }

        /// <summary>
        /// Chooses an anchor from the enabled catalog anchors and returns its element id, or
        /// InvalidElementId if the chosen component has no element. Deck conditions default to the
        /// first project-setting values unless the level above the attachment elevation has an
        /// existing deck. isOverloaded stays true unless at least one anchor reaches a
        /// demand-to-capacity ratio of 1 or less.
        /// </summary>
        internal static ElementId GetAnchorElementId(ProjectSettings projectSettings, Document document, double anchorShearDemand, double anchorTensionDemand, double hangerAttachmentElevation, double hangerRodDiameter, out HangerComponent selectedAnchorComponent, out bool isOverloaded, out AnchorInfoBase anchorInfo)
        {
            ElementId anchorElementId = ElementId.InvalidElementId;

            isOverloaded = true;
            anchorInfo = null;
            selectedAnchorComponent = null;

            // The rod diameter is multiplied by 12 (feet to inches) before it is compared with
            // catalog diameters; for example, 0.03125 becomes 0.375. The comparison below is exact
            // equality, so catalog values must equal this product.
            hangerRodDiameter *= 12;
            // The defaults are the first deck profile, base material, concrete state and strength
            // from the settings, a wood-formed deck, no reinforcement on either axis, and a
            // maximum anchor capacity of 0.
            string deckProfile = projectSettings.DeckProfiles.First();
            string deckType = "Wood Formed";
            string baseMaterialType = projectSettings.BaseMaterialTypes.First();
            string concreteState = projectSettings.ConcreteStates.First();
            double concreteStrength = projectSettings.ConcreteStrengths.First();
            string hasTensionReinforcement = "No (Condition B)";
            string hasShearReinforcement = "No (Condition B)";
            // The default thickness is the first entry of all deck thicknesses, scaled by 12 like
            // the rod diameter.
            double deckThickness = Deck.AllDeckThicknesses.First() * 12;
            double maximumAnchorCapacity = 0;
            LevelHelper levelHelper = new LevelHelper(document, projectSettings);
            // The level above the hanger's attachment elevation decides which deck conditions
            // apply.
            Level levelAbove = levelHelper.GetLevelAbove(hangerAttachmentElevation);
            string anchorConstructionType = "New";

            // A new deck, or no level above, keeps the defaults and "New" construction. Only an
            // existing deck supplies its own profile, materials, reinforcement, thickness and
            // capacity limit.
            if (levelAbove != null)
            {
                Deck deck = projectSettings.GetDeck(levelAbove, true);
                if (deck != null && !deck.IsNew)
                {
                    anchorConstructionType = "Existing";
                    deckProfile = deck.DeckProfile;
                    // Any profile containing "Steel Deck Soffit" switches the deck-type filter
                    // away from "Wood Formed".
                    if (deckProfile.Contains("Steel Deck Soffit"))
                    {
                        deckType = "Steel Deck Soffit";
                    }

                    baseMaterialType = deck.BaseMaterialType;
                    concreteState = deck.ConcreteState;
                    concreteStrength = deck.ConcreteStrength;
                    hasTensionReinforcement = deck.HasTensionReinforcement ? "Yes (Condition A)" : "No (Condition B)";
                    hasShearReinforcement = deck.HasShearReinforcement ? "Yes (Condition A)" : "No (Condition B)";
                    deckThickness = deck.DeckThickness * 12;
                    maximumAnchorCapacity = deck.MaximumAnchorCapacity;
                }
            }

            // A catalog anchor qualifies only if it lists this deck type, matches the construction
            // type and has exactly this diameter.
            IEnumerable<HangerComponent> anchors = HangerComponentCatalogManager.Instance.GetEnabledComponentsWithOverridesAppliedOfType(document, HangerComponentType.Anchor).
                Where(c => c.GetPropertyAsStringList(PropertyNameType.DeckType).Contains(deckType) &&
                            anchorConstructionType.Equals(c.GetPropertyAsString(PropertyNameType.ConstructionType)) && hangerRodDiameter.Equals(c.GetPropertyAsDouble(PropertyNameType.Diameter)));

            // When no new-construction anchor fits, an anchor rated for existing construction on
            // this deck type with the same diameter is used.
            if (anchors.Count().Equals(0) && anchorConstructionType.Equals("New"))
            {
                anchors = HangerComponentCatalogManager.Instance.GetEnabledComponentsWithOverridesAppliedOfType(document, HangerComponentType.Anchor).
                    Where(c => c.GetPropertyAsStringList(PropertyNameType.DeckType).Contains(deckType) && c.GetPropertyAsString(PropertyNameType.ConstructionType).Equals("Existing") && hangerRodDiameter.Equals(c.GetPropertyAsDouble(PropertyNameType.Diameter)));
            }

            List<SeismicAnchorCollection> acceptableAnchorInfo = new List<SeismicAnchorCollection>();

            // These three values track the fallback anchor: the one with the highest tension
            // capacity, with ties going to the larger diameter. It is used only when no anchor
            // passes the DCR test.
            SeismicAnchorCollection leastOverloadedWorstPerformerAnchor = null;
            double smallestTensionDemandToCapacityRatio = 0;
            double correspondingAnchorize = 0;
            foreach (HangerComponent anchor in anchors)
            {
                // Each call overwrites the anchorInfo output, so after the loop it is set again
                // from the chosen anchor.
                anchorInfo = EngineeringCalculations.GetConcreteAnchorInfo(anchor, baseMaterialType, concreteState, concreteStrength, deckProfile, deckThickness, "None or < #4 bars", projectSettings.IsEnableSeismicCalculations, maximumAnchorCapacity, anchorShearDemand, hasShearReinforcement, "ASTM A36 Grade 36", "No", anchorTensionDemand, hasTensionReinforcement);
                double anchorDiameter = anchor.GetPropertyAsDouble(PropertyNameType.Diameter);
                if (anchorInfo.TensionCapacity > smallestTensionDemandToCapacityRatio || (anchorInfo.TensionCapacity.Equals(smallestTensionDemandToCapacityRatio) && anchorDiameter > correspondingAnchorize))
                {

                    smallestTensionDemandToCapacityRatio = anchorInfo.TensionCapacity;
                    correspondingAnchorize = anchorDiameter;
                    leastOverloadedWorstPerformerAnchor = new SeismicAnchorCollection { Anchor = anchor, AnchorInfo = anchorInfo };
                }

                // Any passing anchor clears isOverloaded, whichever anchor is finally chosen.
                if (anchorInfo.DCR <= 1.0)
                {
                    isOverloaded = false;
                    acceptableAnchorInfo.Add(new SeismicAnchorCollection { Anchor = anchor, AnchorInfo = anchorInfo });
                }
            }

            // Among the passing anchors, the cheapest installed cost wins: cost plus field and
            // shop minutes turned into hours times their rates. For example, cost 2, 6 field
            // minutes at rate 60 and 3 shop minutes at rate 50 give 2 + 6 + 2.5 = 10.5. On equal
            // cost, catalog order decides, since OrderBy is stable.
            SeismicAnchorCollection bestBangForTheBuck = acceptableAnchorInfo.OrderBy(c => c.Anchor.Cost + (c.Anchor.FieldLabor / 60.0) * projectSettings.FieldLaborRate + (c.Anchor.ShopLabor / 60.0) * projectSettings.ShopLaborRate).FirstOrDefault();

            // With no passing anchor the fallback is used, so an anchor can be returned while
            // isOverloaded is still true.
            if (bestBangForTheBuck == null && leastOverloadedWorstPerformerAnchor != null)
            {
                bestBangForTheBuck = leastOverloadedWorstPerformerAnchor;
            }

            if (bestBangForTheBuck != null && bestBangForTheBuck.Anchor != null)
            {
                selectedAnchorComponent = bestBangForTheBuck.Anchor;
                anchorInfo = bestBangForTheBuck.AnchorInfo;
            }

            if (selectedAnchorComponent != null)
            {
                // The catalog component is mapped to its Revit element. If no element is found,
                // the returned id stays invalid, although selectedAnchorComponent and anchorInfo
                // are already set.
                Element element = Standards.GetHangerComponentElement(document, selectedAnchorComponent);
                if (element != null)
                {
                    anchorElementId = element.Id;
                }
            }

            return anchorElementId;
        }

        /// <summary>
        /// A brace that takes compression (compression &gt; 0) must be a BRATERIO strut. A brace in
        /// tension only goes to a Gripple kit. In the BRATERIO case the upper and lower hardware
        /// components are left null.
        /// </summary>
        internal static void GetSeismicSupportElementIds(ProjectSettings projectSettings,
            Document document,
            double supportCompression, double supportTension, double length, double hangerRodDiameter,
            out HangerComponent upperHardwareComponent, out HangerComponent supportComponent, out HangerComponent lowerHardwareComponent, out SupportInfo supportInfo,
            out ElementId upperHardwareElementId, out ElementId supportElementId, out ElementId lowerHardwareElementId)
        {
            upperHardwareElementId = ElementId.InvalidElementId;
            supportElementId = ElementId.InvalidElementId;
            lowerHardwareElementId = ElementId.InvalidElementId;

            upperHardwareComponent = null;
            supportComponent = null;
            lowerHardwareComponent = null;
            supportInfo = null;

            // Braterio
            if (supportCompression > 0)
            {
                // Returning right after the BRATERIO branch means the Gripple path runs only for
                // zero or negative compression.
                GetBraterioSeismicSupportElementIds(projectSettings, document, supportCompression, supportTension, length, out supportComponent, out supportInfo, out upperHardwareElementId, out supportElementId, out lowerHardwareElementId);
                return;
            }

            // Gripple
            GetGrippleSeismicSupportElementIds(projectSettings, document, supportTension, length, hangerRodDiameter, out upperHardwareComponent, out supportComponent, out lowerHardwareComponent, out supportInfo, out upperHardwareElementId, out supportElementId, out lowerHardwareElementId);
        }

        /// <summary>
        /// Tests every enabled strut against the brace load and keeps the cheapest acceptable one,
        /// using the same cost-plus-labor measure as the anchors. The hardware is not chosen here;
        /// it is read from the Default type, so the "BRATERIO Seismic Support" family must be
        /// loaded.
        /// </summary>
        private static void GetBraterioSeismicSupportElementIds(ProjectSettings projectSettings,
            Document document,
            double supportCompression, double supportTension, double length,
            out HangerComponent supportComponent, out SupportInfo supportInfo,
            out ElementId upperHardwareElementId, out ElementId supportElementId, out ElementId lowerHardwareElementId)
        {
            supportComponent = null;
            supportInfo = null;
            upperHardwareElementId = ElementId.InvalidElementId;
            supportElementId = ElementId.InvalidElementId;
            lowerHardwareElementId = ElementId.InvalidElementId;

            List<SeismicSupportCollection> acceptableSupportInfo = new List<SeismicSupportCollection>();
            foreach (HangerComponent supportCandidate in HangerComponentCatalogManager.Instance.GetEnabledComponentsWithOverridesAppliedOfType(document, HangerComponentType.Strut))
            {
                // supportInfo receives each candidate's result in turn. The selected candidate's
                // info is written back further down.
                if (EngineeringCalculations.IsSeismicBraceAcceptable(supportCompression, 1, length, supportCandidate, supportTension, projectSettings.IsEnableSeismicCalculations, projectSettings.SpectralAcceleration, out supportInfo))
                    acceptableSupportInfo.Add(new SeismicSupportCollection { Support = supportCandidate, SupportInfo = supportInfo });
            }

            // Cost is the component cost plus field and shop minutes divided by 60, each times its
            // labor rate; null means no strut passed.
            SeismicSupportCollection bestBangForTheBuck = acceptableSupportInfo.OrderBy(
                c => c.Support.Cost +
                (c.Support.FieldLabor / 60.0) * projectSettings.FieldLaborRate + (c.Support.ShopLabor / 60.0) * projectSettings.ShopLaborRate
            ).FirstOrDefault();

            if (bestBangForTheBuck != null && bestBangForTheBuck.Support != null)
            {
                Element element = Standards.GetHangerComponentElement(document, bestBangForTheBuck.Support);
                if (element != null)
                {
                    supportComponent = bestBangForTheBuck.Support;
                    supportInfo = bestBangForTheBuck.SupportInfo;
                    supportElementId = element.Id;

                    // BRATERIO hardware is not chosen here. It is read from the "Default" type's
                    // upper and lower hardware parameters.
                    FamilySymbol seismicSupportSymbol = FamilyHelper.Activate(document, "BRATERIO Seismic Support", "Default");

                    Parameter parameter = seismicSupportSymbol.LookupParameterAssert(ParameterName.UpperHardwareType);
                    upperHardwareElementId = parameter.AsElementId();

                    parameter = seismicSupportSymbol.LookupParameterAssert(ParameterName.LowerHardwareType);
                    lowerHardwareElementId = parameter.AsElementId();
                }
            }
        }

        /// <summary>
        /// Asks the engineering calculations for kit names that suit the rod diameter, length and
        /// tension, keeps the catalog seismic-support components with those names, and picks the
        /// cheapest. The kit's upper hardware, support and lower hardware then come from its nested
        /// components.
        /// </summary>
        private static void GetGrippleSeismicSupportElementIds(ProjectSettings projectSettings,
            Document document,
            double supportTension, double length, double hangerRodDiameter,
            out HangerComponent upperHardwareComponent, out HangerComponent supportComponent, out HangerComponent lowerHardwareComponent, out SupportInfo supportInfo,
            out ElementId upperHardwareElementId, out ElementId supportElementId, out ElementId lowerHardwareElementId)
        {
            upperHardwareComponent = null;
            supportComponent = null;
            lowerHardwareComponent = null;

            supportInfo = null;

            upperHardwareElementId = ElementId.InvalidElementId;
            supportElementId = ElementId.InvalidElementId;
            lowerHardwareElementId = ElementId.InvalidElementId;

            List<string> acceptableSeismicKits = EngineeringCalculations.GetAcceptableGrippleSeismicKits(hangerRodDiameter, length, supportTension);

            IEnumerable<HangerComponent> supportCandidates = HangerComponentCatalogManager.Instance.GetEnabledComponentsWithOverridesAppliedOfType(document, HangerComponentType.SeismicSupport).
                Where(c => acceptableSeismicKits.Contains(c.Name));

            // This is the same cost-plus-labor ordering as the anchors; the result is null when no
            // catalog kit name is in the acceptable list.
            supportComponent = supportCandidates.OrderBy(
                c => c.Cost + (c.FieldLabor / 60.0) * projectSettings.FieldLaborRate + (c.ShopLabor / 60.0) * projectSettings.ShopLaborRate).FirstOrDefault();

            if (supportComponent != null)
            {
                // Retrieve the sub-components.
                Dictionary<string, HangerComponent> hangerComponents = null;
                Dictionary<string, ElementId> componentElementIds = null;
                Standards.GetNestedComponents(document, supportComponent, out hangerComponents, out componentElementIds);
                // All three nested roles must appear in both dictionaries. Otherwise the element
                // ids stay invalid and supportInfo stays null.
                if (componentElementIds.ContainsKey(ParameterName.UpperHardwareType) && hangerComponents.ContainsKey(ParameterName.UpperHardwareType) &&
                    componentElementIds.ContainsKey(ParameterName.Support1) && hangerComponents.ContainsKey(ParameterName.Support1) &&
                    componentElementIds.ContainsKey(ParameterName.LowerHardwareType) && hangerComponents.ContainsKey(ParameterName.LowerHardwareType)
                    )
                {
                    upperHardwareComponent = hangerComponents[ParameterName.UpperHardwareType];
                    upperHardwareElementId = componentElementIds[ParameterName.UpperHardwareType];
                    // supportElementId is the nested Support1 element, while supportComponent
                    // remains the kit component chosen above.
                    supportElementId = componentElementIds[ParameterName.Support1];

                    lowerHardwareComponent = hangerComponents[ParameterName.LowerHardwareType];
                    lowerHardwareElementId = componentElementIds[ParameterName.LowerHardwareType];

                    // For a Gripple kit, the engineering info comes from the kit name, length and
                    // tension, not from the strut check used for BRATERIO braces.
                    supportInfo = Standards.GetGrippleSeismicSupport(length, supportTension, supportComponent.Name);
                }
            }
        }

        /// <summary>
        /// Measures a brace's cut length by letting the family compute it. A temporary Default
        /// instance is placed on the plane, given the two elevations and the angle, regenerated,
        /// read and then deleted. Creating and deleting elements needs an open Revit transaction,
        /// and the family must be loaded.
        /// </summary>
        internal static double GetSeismicSupportLength(Document document, double anchorElevation, double attachmentElevation, Reference planeReference, double verticalSupportAngle)
        {
            FamilySymbol seismicSymbol = FamilyHelper.Activate(document, "BRATERIO Seismic Support", "Default");
            FamilyInstance instance = document.Create.NewFamilyInstance(planeReference, XYZ.Zero, XYZ.BasisX, seismicSymbol);

            ParameterHelper.SetParameterValueWithRetry(instance.LookupParameterAssert(ParameterName.Anchor1Elevation), anchorElevation);
            ParameterHelper.SetParameterValueWithRetry(instance.LookupParameterAssert(ParameterName.Attachment1Elevation), attachmentElevation);
            // The angle arrives in degrees and is stored in radians; for example, 45 becomes about
            // 0.785.
            ParameterHelper.SetParameterValueWithRetry(instance.LookupParameterAssert(ParameterName.VerticalSupportAngle), (verticalSupportAngle * (Math.PI / 180.0)));
            // Regenerate makes the family's formulas update Support1CutLength from the new inputs;
            // without it, the read would not reflect them.
            document.Regenerate();

            Parameter parameter = instance.LookupParameterAssert(ParameterName.Support1CutLength);
            double cutLength = parameter.AsDouble();

            // The value is read into cutLength before the instance is deleted, so the measurement
            // leaves no element behind.
            document.Delete(instance.Id);
            return cutLength;
        }

        /// <summary>
        /// Rebuilds cache entries from the document: every Generic Model hanger or seismic type,
        /// split by the PrefabID values its placed instances carry. A type with no instances yields
        /// no entry, and one whose instances hold three PrefabIDs yields three entries sharing one
        /// key and symbol id.
        /// </summary>
        List<PrefabIDData_NEW> getAllFamilyTypesCache(Document doc)
        {
            // Both collectors are limited to the Generic Model category and filtered by the hanger
            // and seismic family-name checks, so elements in other categories never enter the
            // cache.
            List<FamilyInstance> familyInstances = new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance)).OfCategoryId(new ElementId(BuiltInCategory.OST_GenericModel)).OfType<FamilyInstance>()
                .Where(p => MelleVik.MepSystems.HangerAttachment.IsAHanger(p.Symbol.FamilyName) || MelleVik.MepSystems.HangerAttachment.IsASeismic(p.Symbol.FamilyName)).ToList();

            List<FamilySymbol> familySymbols = new FilteredElementCollector(doc).OfClass(typeof(FamilySymbol)).OfCategoryId(new ElementId(BuiltInCategory.OST_GenericModel)).OfType<FamilySymbol>()
                .Where(p => MelleVik.MepSystems.HangerAttachment.IsAHanger(p.FamilyName) || MelleVik.MepSystems.HangerAttachment.IsASeismic(p.FamilyName)).ToList();

            List<PrefabIDData_NEW> prefabIDDatas = new List<PrefabIDData_NEW>();
            foreach (FamilySymbol hangerSymbol in familySymbols)
            {
                // 5. hangerSymbol exists.
                string key = GetFamilyTypeKey(hangerSymbol);
                string familyName = hangerSymbol.FamilyName;
                ElementId familyId = hangerSymbol.Family.Id;
                string familySymbolName = hangerSymbol.Name;
                ElementId familySymbolId = hangerSymbol.Id;
                // Groups this type's instances by the text of their PrefabID parameter; each group
                // becomes one entry holding its instances' ids.
                var groupsByPrefabId = familyInstances.Where(p => p.Symbol.Id == hangerSymbol.Id).
                    GroupBy(p => new { prefabId = p.LookupParameter(ParameterName.PrefabID).AsString() }).
                    ToList();

                foreach (var elementsWithPrefabId in groupsByPrefabId)
                {
                    PrefabIDData_NEW existingData = new PrefabIDData_NEW
                    {
                        Key = key,
                        FamilyName = familyName,
                        FamilyId = familyId,
                        FamilySymbolName = familySymbolName,
                        FamilySymbolId = familySymbolId,
                        PrefabID = elementsWithPrefabId.Key.prefabId,
                        HangerInstanceElementIds = elementsWithPrefabId.ToList().Select(p => p.Id).ToList()
                    };

                    prefabIDDatas.Add(existingData);
                }
            }

            return prefabIDDatas;
        }

        /// <summary>
        /// Derives the type key and classifies a hanger by its family name. Trapeze families set
        /// the tier count from their name, and seismic families set isSeismicSupport. For SVS, the
        /// component type is parsed from the attachment element's name.
        /// </summary>
        public static void GetFamilyTypeKeyFromElement(FamilyInstance hangerInstance, out string key, out HangerComponentType hangerComponentType, out bool isTrapeze, out int numTiers, out bool isSeismicSupport)
        {
            key = string.Empty;
            hangerComponentType = HangerComponentType.Unknown;

            isTrapeze = false;
            numTiers = 0;

            isSeismicSupport = false;

            // A null instance, symbol or family leaves every output at its default.
            if (hangerInstance != null && hangerInstance.Symbol != null && hangerInstance.Symbol.Family != null)
            {
                string attachment1ElementId = string.Empty;

                key = HangerFamilySymbolManager.GetFamilyTypeKey(hangerInstance.Symbol);
                string familyName = hangerInstance.Symbol.Family.Name;
                switch (familyName)
                {
                    case "BRATERIO DVS":
                        {
                            hangerComponentType = HangerComponentType.TwoPieceClamp;
                            break;
                        }
                    case "BRATERIO DST":
                    case "BRATERIO SST":
                        {
                            hangerComponentType = HangerComponentType.Strap;
                            break;
                        }
                    case "BRATERIO SVS":
                        {
                            // Attachment1 is read as an element id string. The text of that
                            // element's name before " - " must be the name of a
                            // HangerComponentType member; for example, "Clevis - A" gives Clevis.
                            if (ParameterHelper.LookupParameterValue(hangerInstance.Symbol, ParameterName.Attachment1, false, out attachment1ElementId))
                            {
                                string attachmentName = hangerInstance.Document.GetElement(new ElementId(Int32.Parse(attachment1ElementId))).Name;
                                hangerComponentType = (HangerComponentType)Enum.Parse(typeof(HangerComponentType), attachmentName.Substring(0, attachmentName.IndexOf(" - ")));
                            }

                            break;
                        }
                    case "BRATERIO RT-01":
                        {
                            isTrapeze = true;
                            numTiers = 1;
                            hangerComponentType = HangerComponentType.Strut;
                            break;
                        }
                    case "BRATERIO RT-02":
                        {
                            isTrapeze = true;
                            numTiers = 2;
                            hangerComponentType = HangerComponentType.Strut;
                            break;
                        }
                    case "BRATERIO RT-03":
                        {
                            isTrapeze = true;
                            numTiers = 3;
                            hangerComponentType = HangerComponentType.Strut;
                            break;
                        }
                    case "BRATERIO RT-04":
                        {
                            isTrapeze = true;
                            numTiers = 4;
                            hangerComponentType = HangerComponentType.Strut;
                            break;
                        }
                    case "BRATERIO RT-05":
                        {
                            isTrapeze = true;
                            numTiers = 5;
                            hangerComponentType = HangerComponentType.Strut;
                            break;
                        }
                    case "BRATERIO Seismic Support":
                    case "Gripple Seismic Kit":
                        {
                            isSeismicSupport = true;
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Returns the next Mark after the largest numeric one in use, padded to the length of
        /// NumberingMark. For example, 41 with a four-character setting gives "0042", and with no
        /// numeric marks the result is "0001".
        /// </summary>
        public static string GetMark(Document document)
        {
            string mark = string.Empty;
            int lastMarkUsed = GetLargestMarkUsed(document);
            ProjectSettings projectSettings = ProjectSettings.Instance(document);
            mark = $"{(lastMarkUsed + 1).ToString("D" + projectSettings.NumberingMark.Length.ToString())}";

            return mark;
        }

        /// <summary>
        /// Answers from FamilyTypesUpdater's generic model cache rather than a document collector:
        /// true when any cache key passes the hanger or seismic family-name check.
        /// </summary>
        public static bool HangerInstancesExist(Document document)
        {
            FamilyTypesUpdater.GetDocumentKey(document);
            return FamilyTypesUpdater.GetGenericModelCache(document).Any(p => MelleVik.MepSystems.HangerAttachment.IsAHanger(p.Key) || MelleVik.MepSystems.HangerAttachment.IsASeismic(p.Key));
        }

        /// <summary>
        /// Reads hanger and seismic instances from FamilyTypesUpdater's generic model cache. Marks
        /// that are absent or not whole numbers, such as "A12", are ignored, and with none left the
        /// result is 0.
        /// </summary>
        private static int GetLargestMarkUsed(Document document)
        {
            List<FamilyInstance> familyInstances = FamilyTypesUpdater.GetGenericModelCache(document).SelectMany(p => p.Value).
                Where(p => MelleVik.MepSystems.HangerAttachment.IsAHanger(p.Symbol.FamilyName) || MelleVik.MepSystems.HangerAttachment.IsASeismic(p.Symbol.FamilyName)).
                ToList();

            List<int> markNumbers = new List<int>();
            foreach (FamilyInstance instance in familyInstances)
            {
                string markValue = instance.LookupParameter(ParameterName.Mark)?.AsString();
                if (markValue != null)
                {
                    int intValue;
                    if (int.TryParse(markValue, out intValue))
                    {
                        markNumbers.Add(intValue);
                    }
                }
            }

            if (markNumbers.Count > 0)
            {
                return markNumbers.Max();
            }

            return 0;
        }

        /// <summary>
        /// Rebuilds the key from a type's own parameters. "Default" types, the templates that
        /// Create* duplicates, always give an empty key.
        /// </summary>
        internal static string GetFamilyTypeKey(FamilySymbol familySymbol)
        {
            string key = string.Empty;
            if (!familySymbol.Name.Equals("Default"))
            {
                string familyName = familySymbol.FamilyName;
                _ = ParameterHelper.LookupParameterValue(familySymbol, ParameterName.LowerHardwareType, false, out string lowerHardwareElementId);
                _ = ParameterHelper.LookupParameterValue(familySymbol, ParameterName.UpperHardwareType, false, out string upperHardwareElementId);
                _ = ParameterHelper.LookupParameterValue(familySymbol, ParameterName.Anchor1, false, out string anchorElementId1);
                _ = ParameterHelper.LookupParameterValue(familySymbol, ParameterName.Anchor2, false, out string anchorElementId2);
                _ = ParameterHelper.LookupParameterValue(familySymbol, ParameterName.Support1, false, out string rodElementId1);
                _ = ParameterHelper.LookupParameterValue(familySymbol, ParameterName.Support2, false, out string rodElementId2);
                _ = ParameterHelper.LookupParameterValue(familySymbol, ParameterName.Attachment1, false, out string attachmentElementId1);
                _ = ParameterHelper.LookupParameterValue(familySymbol, ParameterName.Attachment2, false, out string attachmentElementId2);
                _ = ParameterHelper.LookupParameterValue(familySymbol, ParameterName.Attachment3, false, out string attachmentElementId3);
                _ = ParameterHelper.LookupParameterValue(familySymbol, ParameterName.Attachment4, false, out string attachmentElementId4);
                _ = ParameterHelper.LookupParameterValue(familySymbol, ParameterName.Attachment5, false, out string attachmentElementId5);

                // Anchors go in as upper attachments, supports as vertical attachments and
                // attachments as lower attachments. These are the positions the Create* methods
                // use, so a key read back from a type lines up field for field with the one stored
                // when it was created.
                key = HangerFamilySymbolManager.GetFamilyTypeKey(familyName, lowerHardwareElementId, upperHardwareElementId,
                    anchorElementId1, anchorElementId2, rodElementId1, rodElementId2,
                    attachmentElementId1, attachmentElementId2, attachmentElementId3, attachmentElementId4, attachmentElementId5);
            }

            return key;
        }

        /// <summary>
        /// Builds the lookup key that decides whether a hanger type already exists: the element ids
        /// joined with "-", in a fixed order per family. A family not listed here gives an empty
        /// key. For "BRATERIO SVS" with anchor 101, rod 202 and attachment 303 the key is
        /// "101-202-303". Any required id that is null or blank gives an empty key, so incomplete
        /// types never match each other by accident unless both keys are empty.
        /// </summary>
        internal static string GetFamilyTypeKey(string familyName, string lowerHardwareElementId = null, string upperHardwareElementId = null,
            string upperAttachmentElementId1 = null, string upperAttachmentElementId2 = null,
            string verticalAttachmentElementId1 = null, string verticalAttachmentElementId2 = null,
            string lowerAttachmentElementId1 = null, string lowerAttachmentElementId2 = null,
            string lowerAttachmentElementId3 = null, string lowerAttachmentElementId4 = null,
            string lowerAttachmentElementId5 = null)
        {
            string key = string.Empty;

            // A family name not listed in the switch keeps the empty key.
            switch (familyName)
            {
                // For the strap families the key is anchors 1 and 2 and support 1; for example
                // "5-6-7".
                case "BRATERIO DST":
                case "BRATERIO SST":
                    {
                        if (string.IsNullOrWhiteSpace(upperAttachmentElementId1) ||
                            string.IsNullOrWhiteSpace(upperAttachmentElementId2) ||
                            string.IsNullOrWhiteSpace(verticalAttachmentElementId1)
                            )
                        {
                            return string.Empty;
                        }

                        key = upperAttachmentElementId1 + "-" + upperAttachmentElementId2 + "-" + verticalAttachmentElementId1;
                        break;
                    }

                // The key is two anchors, two supports and the first lower attachment.
                case "BRATERIO DVS":
                    {
                        if (string.IsNullOrWhiteSpace(upperAttachmentElementId1) ||
                            string.IsNullOrWhiteSpace(upperAttachmentElementId2) ||
                            string.IsNullOrWhiteSpace(verticalAttachmentElementId1) ||
                            string.IsNullOrWhiteSpace(verticalAttachmentElementId2) ||
                            string.IsNullOrWhiteSpace(lowerAttachmentElementId1)
                            )
                        {
                            return string.Empty;
                        }

                        key = upperAttachmentElementId1 + "-" + upperAttachmentElementId2 + "-" + verticalAttachmentElementId1 + "-" + verticalAttachmentElementId2 + "-" + lowerAttachmentElementId1;
                        break;
                    }
                    // The key is anchor, upper hardware, support and lower hardware, in that order
                    // whatever order the caller passed them in.
                    case "Gripple Seismic Kit":
                case "BRATERIO Seismic Support":
                    {
                        if (string.IsNullOrWhiteSpace(upperAttachmentElementId1) ||
                            string.IsNullOrWhiteSpace(upperHardwareElementId) ||
                            string.IsNullOrWhiteSpace(verticalAttachmentElementId1) ||
                            string.IsNullOrWhiteSpace(lowerHardwareElementId)
                            )
                        {
                            return string.Empty;
                        }

                        key = upperAttachmentElementId1 + "-" + upperHardwareElementId + "-" + verticalAttachmentElementId1 + "-" + lowerHardwareElementId;
                        break;
                    }
                case "BRATERIO SVS":
                    {
                        if (string.IsNullOrWhiteSpace(upperAttachmentElementId1) ||
                        string.IsNullOrWhiteSpace(verticalAttachmentElementId1) ||
                        string.IsNullOrWhiteSpace(lowerAttachmentElementId1)
                        )
                        {
                            return string.Empty;
                        }

                        key = upperAttachmentElementId1 + "-" + verticalAttachmentElementId1 + "-" + lowerAttachmentElementId1;
                        break;
                    }

                // RT-01 uses the same five fields as DVS.
                case "BRATERIO RT-01":
                    {
                        if (string.IsNullOrWhiteSpace(upperAttachmentElementId1) ||
                            string.IsNullOrWhiteSpace(upperAttachmentElementId2) ||
                            string.IsNullOrWhiteSpace(verticalAttachmentElementId1) ||
                            string.IsNullOrWhiteSpace(verticalAttachmentElementId2) ||
                            string.IsNullOrWhiteSpace(lowerAttachmentElementId1)
                            )
                        {
                            return string.Empty;
                        }

                        key = upperAttachmentElementId1 + "-" + upperAttachmentElementId2 + "-" + verticalAttachmentElementId1 + "-" + verticalAttachmentElementId2 + "-" + lowerAttachmentElementId1;
                        break;
                    }

                // Each extra tier adds one required lower attachment; RT-02 needs two, giving for
                // example "1-2-3-4-5-6".
                case "BRATERIO RT-02":
                    {
                        if (string.IsNullOrWhiteSpace(upperAttachmentElementId1) ||
                            string.IsNullOrWhiteSpace(upperAttachmentElementId2) ||
                            string.IsNullOrWhiteSpace(verticalAttachmentElementId1) ||
                            string.IsNullOrWhiteSpace(verticalAttachmentElementId2) ||
                            string.IsNullOrWhiteSpace(lowerAttachmentElementId1) ||
                            string.IsNullOrWhiteSpace(lowerAttachmentElementId2)
                            )
                        {
                            return string.Empty;
                        }

                        key = upperAttachmentElementId1 + "-" + upperAttachmentElementId2 + "-" + verticalAttachmentElementId1 + "-" + verticalAttachmentElementId2 + "-" + lowerAttachmentElementId1 + "-" + lowerAttachmentElementId2;
                        break;
                    }

                case "BRATERIO RT-03":
                    {
                        if (string.IsNullOrWhiteSpace(upperAttachmentElementId1) ||
                            string.IsNullOrWhiteSpace(upperAttachmentElementId2) ||
                            string.IsNullOrWhiteSpace(verticalAttachmentElementId1) ||
                            string.IsNullOrWhiteSpace(verticalAttachmentElementId2) ||
                            string.IsNullOrWhiteSpace(lowerAttachmentElementId1) ||
                            string.IsNullOrWhiteSpace(lowerAttachmentElementId2) ||
                            string.IsNullOrWhiteSpace(lowerAttachmentElementId3)
                            )
                        {
                            return string.Empty;
                        }

                        key = upperAttachmentElementId1 + "-" + upperAttachmentElementId2 + "-" + verticalAttachmentElementId1 + "-" + verticalAttachmentElementId2 + "-" + lowerAttachmentElementId1 + "-" + lowerAttachmentElementId2 + "-" + lowerAttachmentElementId3;
                        break;
                    }

                case "BRATERIO RT-04":
                    {
                        if (string.IsNullOrWhiteSpace(upperAttachmentElementId1) ||
                            string.IsNullOrWhiteSpace(upperAttachmentElementId2) ||
                            string.IsNullOrWhiteSpace(verticalAttachmentElementId1) ||
                            string.IsNullOrWhiteSpace(verticalAttachmentElementId2) ||
                            string.IsNullOrWhiteSpace(lowerAttachmentElementId1) ||
                            string.IsNullOrWhiteSpace(lowerAttachmentElementId2) ||
                            string.IsNullOrWhiteSpace(lowerAttachmentElementId3) ||
                            string.IsNullOrWhiteSpace(lowerAttachmentElementId4)
                            )
                        {
                            return string.Empty;
                        }

                        key = upperAttachmentElementId1 + "-" + upperAttachmentElementId2 + "-" + verticalAttachmentElementId1 + "-" + verticalAttachmentElementId2 + "-" + lowerAttachmentElementId1 + "-" + lowerAttachmentElementId2 + "-" + lowerAttachmentElementId3 + "-" + lowerAttachmentElementId4;
                        break;
                    }

                // RT-05 uses all nine id fields, and every one of them must be non-blank.
                case "BRATERIO RT-05":
                    {
                        if (string.IsNullOrWhiteSpace(upperAttachmentElementId1) ||
                            string.IsNullOrWhiteSpace(upperAttachmentElementId2) ||
                            string.IsNullOrWhiteSpace(verticalAttachmentElementId1) ||
                            string.IsNullOrWhiteSpace(verticalAttachmentElementId2) ||
                            string.IsNullOrWhiteSpace(lowerAttachmentElementId1) ||
                            string.IsNullOrWhiteSpace(lowerAttachmentElementId2) ||
                            string.IsNullOrWhiteSpace(lowerAttachmentElementId3) ||
                            string.IsNullOrWhiteSpace(lowerAttachmentElementId4) ||
                            string.IsNullOrWhiteSpace(lowerAttachmentElementId5)
                            )
                        {
                            return string.Empty;
                        }

                        key = upperAttachmentElementId1 + "-" + upperAttachmentElementId2 + "-" + verticalAttachmentElementId1 + "-" + verticalAttachmentElementId2 + "-" + lowerAttachmentElementId1 + "-" + lowerAttachmentElementId2 + "-" + lowerAttachmentElementId3 + "-" + lowerAttachmentElementId4 + "-" + lowerAttachmentElementId5;
                        break;
                    }

            }

            return key;
        }
    }
}
