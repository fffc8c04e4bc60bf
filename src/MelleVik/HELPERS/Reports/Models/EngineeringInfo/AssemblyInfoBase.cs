/*
 * Base record for a hanger assembly. It collects one ComponentInfoBase per recognised subcomponent
 * of a Revit family instance and keeps the assembly's identifiers: element id, Mark, PrefabID and
 * the derived type prefab ID. Callers pass a catalog cache to AddHangerComponentInfos; sharing one
 * cache across calls means each component type's catalog is fetched once. SetTypePrefabID reads
 * PrefabID, so SetPrefabID has to run before it. ApplyInfoObjectsDict and SetMaxDCR push results
 * back to the element from a dictionary keyed by component id.
 */
#region Namespaces
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using SydeNor.Data;
using MelleVik.Common;
using MelleVik.MepSystems;
using BradeLia.Logging;
#endregion Namespaces
namespace MelleVik.HELPERS.Reports.Models.EngineeringInfo
{
    abstract class AssemblyInfoBase
    {
        #region Properties
        public int ElementId { get; set; }
        /// <summary>
        /// Set to an empty list by the constructor and filled by AddHangerComponentInfos.
        /// </summary>
        public List<ComponentInfoBase> HangerComponentInfos { get; set; }
        /// <summary>
        /// True at the first component whose MaxDCR exceeds 1.0 (exactly 1.0 passes) and whose ID
        /// does not start with "Anchor". Anchors added by AddHangerComponentInfos always carry such
        /// an ID, so their ratios never make this true.
        /// </summary>
        public bool HasFailingComponent
        {
            get
            {
                foreach (ComponentInfoBase comp in this.HangerComponentInfos)
                {
                    if (comp.MaxDCR > 1.0 && !comp.HangerAssemblyID.StartsWith("Anchor"))
                        return true;
                }
                return false;
            }
        }
        public string Mark { get; set; }
        public string PrefabID { get; set; }
        public string TypePrefabID { get; set; }
        #endregion // Properties
        #region Constructors
        public AssemblyInfoBase()
        {
            this.HangerComponentInfos = new List<ComponentInfoBase>();
        }
        #endregion // Constructors
        #region Methods
        /// <summary>
        /// Adds nothing unless the element is a FamilyInstance with a symbol and a document. A
        /// subcomponent is kept only if it has a non-empty hanger assembly ID, a known type parsed
        /// from its name, a matching catalog entry, and a prefix/type pair listed below.
        /// </summary>
        protected void AddHangerComponentInfos(Dictionary<HangerComponentType, List<HangerComponent>> catalogCache
                                                    , Element element
                                                    , RayTracer rayTracer)
        {
            FamilyInstance fi = element as FamilyInstance;
            if (fi != null
                && fi.Symbol != null
                && element.Document != null)
            {
                foreach (ElementId subComponentId in fi.GetSubComponentIds())
                {
                    Element subComponentInstance = element.Document.GetElement(subComponentId);
                    if (subComponentInstance != null)
                    {
                        // determine if the subcomponent is a hanger component
                        string hangerAssemblyID = string.Empty;
                        Parameter hangerAssemblyIdParameter = ParameterHelper.LookupParameter(subComponentInstance, ParameterName.HangerAssemblyID);
                        if (hangerAssemblyIdParameter != null)
                            hangerAssemblyID = hangerAssemblyIdParameter.AsString();
                        // Subcomponents without the parameter, or with an empty value, are
                        // skipped.
                        if (!string.IsNullOrEmpty(hangerAssemblyID))
                        {
                            // find the hanger component in the catalog
                            string catalogName;
                            string partNumber;
                            HangerComponentType componentType;
                            HangerComponent.GetCatalogNameAndPartNumber(subComponentInstance.Name, out componentType, out catalogName, out partNumber);
                            if (componentType != HangerComponentType.Unknown)
                            {
                                // The caller-owned cache is filled on first sight of a type. It is
                                // keyed only by type, so a cache shared between documents reuses
                                // the list loaded for the first one.
                                if (!catalogCache.ContainsKey(componentType))
                                    catalogCache.Add(componentType, HangerComponentCatalogManager.Instance.GetAllComponentsWithOverridesAppliedOfType(element.Document, componentType));
                                // Needs an exact, case-sensitive match on both catalog name and
                                // part number; the first match wins, and no match skips the
                                // subcomponent.
                                HangerComponent hangerComponent = catalogCache[componentType].FirstOrDefault(c => c.Sheet.Catalog.Name.Equals(catalogName) && c.Name.Equals(partNumber));
                                if (hangerComponent != null)
                                {
                                    // The ID prefix and the component type choose the class
                                    // together: "Anchor" with Anchor gives ConcreteAnchorInfo, and
                                    // with SteelAnchor gives SteelAnchorInfo. "Support" with a
                                    // rod, stiffened rod, strut, cable or strap gives SupportInfo.
                                    // "Attachment" with a listed attachment type gives StrutInfo
                                    // or AttachmentInfo. Any other pair is ignored.
                                    if (hangerAssemblyID.StartsWith("Anchor") && componentType == HangerComponentType.Anchor)
                                    {
                                        this.HangerComponentInfos.Add(new ConcreteAnchorInfo(this, subComponentInstance, hangerComponent, hangerAssemblyID));
                                    }
                                    else if (hangerAssemblyID.StartsWith("Anchor") && componentType == HangerComponentType.SteelAnchor)
                                    {
                                        this.HangerComponentInfos.Add(new SteelAnchorInfo(this, subComponentInstance, hangerComponent, hangerAssemblyID));
                                    }
                                    else if (hangerAssemblyID.StartsWith("Support") && (componentType == HangerComponentType.Rod || componentType == HangerComponentType.RodStiffened || componentType == HangerComponentType.Strut || componentType == HangerComponentType.Cable || componentType == HangerComponentType.Strap))
                                    {
                                        this.HangerComponentInfos.Add(new SupportInfo(this, subComponentInstance, hangerComponent, hangerAssemblyID));
                                    }
                                    else if (hangerAssemblyID.StartsWith("Attachment")
                                             && (componentType == HangerComponentType.Clamp
                                                 || componentType == HangerComponentType.Clevis
                                                 || componentType == HangerComponentType.RollerClevis
                                                 || componentType == HangerComponentType.Teardrop
                                                 || componentType == HangerComponentType.Strut
                                                 || componentType == HangerComponentType.RoundHangerStrap
                                                 || componentType == HangerComponentType.TwoPieceClamp))
                                    {
                                        // Strut appears in both the support and the attachment
                                        // lists, so the ID prefix decides. Under "Attachment" a
                                        // strut becomes StrutInfo, and the ray tracer is passed on
                                        // for gravity-load work.
                                        if (componentType == HangerComponentType.Strut)
                                            this.HangerComponentInfos.Add(new StrutInfo(this, subComponentInstance, hangerComponent, hangerAssemblyID, rayTracer));
                                        else
                                            this.HangerComponentInfos.Add(new AttachmentInfo(this, subComponentInstance, hangerComponent, hangerAssemblyID, rayTracer));
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Each key is the component id used as the parameter-name prefix in ApplyTo; null entries
        /// are skipped.
        /// </summary>
        protected static void ApplyInfoObjectsDict(Element element, Dictionary<string, ComponentInfoBase> infoObjectsDict)
        {
            foreach (var infoObjKeyValuePair in infoObjectsDict)
            {
                if (infoObjKeyValuePair.Value != null)
                {
                    infoObjKeyValuePair.Value.ApplyTo(element, infoObjKeyValuePair.Key);
                }
            }
        }
        protected void SetElementId(Element element)
        {
            this.ElementId = element.Id.IntegerValue;
        }
        /// <summary>
        /// Mark stays empty when the parameter is missing.
        /// </summary>
        protected void SetMark(Element element)
        {
            this.Mark = "";
            Parameter markParam = ParameterHelper.LookupParameterAssert(element, ParameterName.Mark);
            if (markParam != null) { this.Mark = markParam.AsString(); }
        }
        /// <summary>
        /// When calculations are enabled, writes the largest MaxDCR among non-null entries, so the
        /// dictionary needs at least one non-null value because Max throws on an empty sequence.
        /// When calculations are disabled, it writes 0.
        /// </summary>
        protected static void SetMaxDCR(Element element
                                                , Dictionary<string, ComponentInfoBase> infoObjectsDict
                                                , string parameterName)
        {
            double maxDCR = GlobalSettings.Instance.IsCalculationEnabled
                                  ? infoObjectsDict.Where(x => x.Value != null)
                                                   .Max(x => x.Value.MaxDCR)
                                  : 0;
            ParameterHelper.SetParameterValueWithRetry(ParameterHelper.LookupParameterAssert(element, parameterName), maxDCR);
        }
        /// <summary>
        /// PrefabID stays empty when the parameter is missing.
        /// </summary>
        protected void SetPrefabID(Element element)
        {
            this.PrefabID = "";
            Parameter prefabParam = ParameterHelper.LookupParameterAssert(element, ParameterName.PrefabID);
            if (prefabParam != null) { this.PrefabID = prefabParam.AsString(); }
        }
        /// <summary>
        /// When a separator is set, keeps everything before its last occurrence: separator "-" and
        /// PrefabID "HGR-A-012" give "HGR-A", and with no occurrence the result stays empty.
        /// Without a separator, drops as many trailing characters as the numbering pattern is long:
        /// a numbering length of 3 turns "HGRA012" into "HGRA", and an ID of length 3 or less gives
        /// empty.
        /// </summary>
        protected void SetTypePrefabID(Element element)
        {
            this.TypePrefabID = "";
            ProjectSettings projSettings = ProjectSettings.Instance(element.Document);
            string sep = projSettings.SeparatorPrefabID;
            int numLen = projSettings.NumberingPrefabID.Length;
            if (!string.IsNullOrEmpty(this.PrefabID))
            {
                if (sep.Length > 0)
                {
                    int sepIndex = this.PrefabID.LastIndexOf(sep);
                    if (sepIndex >= 0)
                        this.TypePrefabID = this.PrefabID.Substring(0, sepIndex);
                }
                else if (numLen < this.PrefabID.Length)
                {
                    this.TypePrefabID = this.PrefabID.Substring(0, this.PrefabID.Length - numLen);
                }
            }
        }
        #endregion // Methods
    }
}
