/*
 * Builds a report model for one hanger attachment. GetHangerInfo reads the attachment's Revit
 * element and classifies the hanger from its sub-components. It then creates one seismic support
 * info per longitudinal, transverse and splayed support: trapeze variants for Strut hangers and
 * single variants for every other type. The same catalogCache dictionary is handed to every helper
 * and filled lazily per component type, so a caller that reuses it across hangers loads each
 * catalog type once. The caller's system info feeds the seismic force properties, and GetMaxDCR
 * scans the inherited component infos for the largest DCR of a chosen kind.
 */
using Autodesk.Revit.DB;
using MelleVik.Common;
using MelleVik.MepSystems;
using System.Collections.Generic;
using System.Linq;

namespace MelleVik.HELPERS.Reports.Models.EngineeringInfo
{
    internal class HangerInfo : AssemblyInfoBase
    {
        /// <summary>
        /// Private so instances come only from GetHangerInfo. Every list starts empty and the type
        /// starts as Unknown, so a hanger with no recognised attachment sub-component stays Unknown
        /// and the collections are never null.
        /// </summary>
        private HangerInfo()
        {
            HangerType = HangerComponentType.Unknown;

            LongitudinalSupportInfos = new List<SeismicSupportInfoBase>();

            SystemInfos = new List<SystemInfo>();

            TransverseSupportInfos = new List<SeismicSupportInfoBase>();

            SplayedSupportInfos = new List<SeismicSupportInfoBase>();
        }

        /// <summary>
        /// Selects which value GetMaxDCR compares: anchor tension, attachment MaxDCR, or support
        /// compression or tension. Both support kinds filter to the same Support-prefixed
        /// components.
        /// </summary>
        public enum DCRType
        {
            AnchorTension,
            Attachment,
            SupportCompression,
            SupportTension
        }

        /// <summary>
        /// Order matters here. The type is resolved first because IsSingleHanger and the choice of
        /// support info class depend on it. The support factories receive this object while it is
        /// only partly built: its SystemInfos and component infos are added only afterwards.
        /// GetHangerType adds entries to catalogCache, so it must be a writable dictionary, and the
        /// caller may share it between calls.
        /// </summary>
        public static HangerInfo GetHangerInfo(Dictionary<HangerComponentType, List<HangerComponent>> catalogCache, HangerAttachment hangerAttachment, SystemInfo systemInfo, RayTracer rayTracer)
        {
            var hangerInfo = new HangerInfo();

            hangerInfo.HangerType = GetHangerType(catalogCache, hangerAttachment.Element);

            hangerInfo.IsSingleHanger = true;

            // Strut and TwoPieceClamp count as not single. Every other type, Unknown included, is
            // treated as a single hanger.
            if (hangerInfo.HangerType.Equals(HangerComponentType.Strut) ||
                hangerInfo.HangerType.Equals(HangerComponentType.TwoPieceClamp))
            {
                hangerInfo.IsSingleHanger = false;
            }

            // Strut hangers get trapeze support infos, and any other type, including TwoPieceClamp
            // and Unknown, gets the single variants. For example, a Clevis with two longitudinal
            // supports adds two SinglePerpendicularSeismicSupportInfo entries here.
            foreach (var seismicSupport in hangerAttachment.LongitudinalSeismicSupports)
            {
                SeismicSupportInfoBase seismicSupportInfo = null;

                if (hangerInfo.HangerType.Equals(HangerComponentType.Strut))
                {
                    seismicSupportInfo = TrapezePerpendicularSeismicSupportInfo.GetSeismicSupportInfo(catalogCache, seismicSupport.Element, hangerAttachment, hangerInfo, rayTracer);
                }
                else
                {
                    seismicSupportInfo = SinglePerpendicularSeismicSupportInfo.GetSeismicSupportInfo(catalogCache, seismicSupport.Element, hangerAttachment, hangerInfo, rayTracer);
                }

                hangerInfo.LongitudinalSupportInfos.Add(seismicSupportInfo);
            }

            // A missing parameter leaves the load at 0, which makes the matching force property 0
            // as well.
            var seismicLongitudinalLoad = hangerAttachment.Element.LookupParameterAssert(ParameterName.SeismicLongitudinalLoad, false);

            if (seismicLongitudinalLoad is not null)
            {
                hangerInfo.SeismicLongitudinalLoad = seismicLongitudinalLoad.AsWeightInKg();
            }

            var seismicTransverseLoad = hangerAttachment.Element.LookupParameterAssert(ParameterName.SeismicTransverseLoad, false);

            if (seismicTransverseLoad is not null)
            {
                hangerInfo.SeismicTransverseLoad = seismicTransverseLoad.AsWeightInKg();
            }

            // Transverse supports reuse the perpendicular classes; only the splayed loop below
            // switches to the splayed variants.
            foreach (var seismicSupport in hangerAttachment.TransverseSeismicSupports)
            {
                SeismicSupportInfoBase seismicSupportInfo = null;

                if (hangerInfo.HangerType.Equals(HangerComponentType.Strut))
                {
                    seismicSupportInfo = TrapezePerpendicularSeismicSupportInfo.GetSeismicSupportInfo(catalogCache, seismicSupport.Element, hangerAttachment, hangerInfo, rayTracer);
                }
                else
                {
                    seismicSupportInfo = SinglePerpendicularSeismicSupportInfo.GetSeismicSupportInfo(catalogCache, seismicSupport.Element, hangerAttachment, hangerInfo, rayTracer);
                }

                hangerInfo.TransverseSupportInfos.Add(seismicSupportInfo);
            }

            foreach (var seismicSupport in hangerAttachment.SplayedSeismicSupports)
            {
                SeismicSupportInfoBase seismicSupportInfo = null;

                if (hangerInfo.HangerType.Equals(HangerComponentType.Strut))
                {
                    seismicSupportInfo = TrapezeSplayedSeismicSupportInfo.GetSeismicSupportInfo(catalogCache, seismicSupport.Element, hangerAttachment, hangerInfo, rayTracer);
                }
                else
                {
                    seismicSupportInfo = SingleSplayedSeismicSupportInfo.GetSeismicSupportInfo(catalogCache, seismicSupport.Element, hangerAttachment, hangerInfo, rayTracer);
                }

                hangerInfo.SplayedSupportInfos.Add(seismicSupportInfo);
            }

            // Only one system is added here. The list itself is publicly readable, so callers can
            // add more, and the force properties then use the system with the highest limit.
            hangerInfo.SystemInfos.Add(systemInfo);

            // Reads the attachment element's own sub-components into the inherited component infos
            // that GetMaxDCR filters.
            hangerInfo.AddHangerComponentInfos(catalogCache, hangerAttachment.Element, rayTracer);

            // Element id, mark and both prefab ids all come from the attachment element.
            hangerInfo.SetElementId(hangerAttachment.Element);
            hangerInfo.SetMark(hangerAttachment.Element);
            hangerInfo.SetPrefabID(hangerAttachment.Element);
            hangerInfo.SetTypePrefabID(hangerAttachment.Element);

            return hangerInfo;
        }

        public HangerComponentType HangerType
        {
            get;
            private set;
        }

        /// <summary>
        /// True when at least one longitudinal or transverse support info exists. Splayed supports
        /// are not counted.
        /// </summary>
        public bool IsSeismic
        {
            get
            {
                if (LongitudinalSupportInfos.Count > 0 ||
                    TransverseSupportInfos.Count > 0)
                {
                    return true;
                }
                return false;
            }
        }

        public bool IsSingleHanger
        {
            get;
            private set;
        }

        public List<SeismicSupportInfoBase> LongitudinalSupportInfos
        {
            get;
            private set;
        }

        /// <summary>
        /// Maps the requested kind to a sub-component name prefix, then keeps the largest matching
        /// value. The maximum starts at 0, so no match, or only negative values, returns 0.
        /// Example: support components with TensionDCR 0.4 and 0.8 give 0.8 for SupportTension, and
        /// components that are not SupportInfo are skipped.
        /// </summary>
        public double GetMaxDCR(DCRType dcrType)
        {
            double maxDCR = 0;

            SubComponentType desiredSubComponentType;

            switch (dcrType)
            {
                case DCRType.AnchorTension:

                    desiredSubComponentType = SubComponentType.Anchor;
                    break;

                case DCRType.Attachment:

                    desiredSubComponentType = SubComponentType.Attachment;
                    break;

                // SupportCompression and SupportTension both land here.
                default:

                    desiredSubComponentType = SubComponentType.Support;
                    break;
            }

            // The enum name is compared as a prefix of HangerAssemblyID, so Support1 and Support2
            // both match Support.
            foreach (var componentInfo in HangerComponentInfos.Where(c => c.HangerAssemblyID.StartsWith(desiredSubComponentType.ToString())))
            {
                switch (dcrType)
                {
                    case DCRType.AnchorTension:

                        if (componentInfo is AnchorInfoBase anchorInfoBase && anchorInfoBase.TensionDCR > maxDCR)
                        {
                            maxDCR = anchorInfoBase.TensionDCR;
                        }

                        break;

                    case DCRType.Attachment:

                        // Attachment components are not type-checked; the MaxDCR of each one is
                        // used.
                        if (componentInfo.MaxDCR > maxDCR)
                        {
                            maxDCR = componentInfo.MaxDCR;
                        }

                        break;

                    case DCRType.SupportCompression:

                        if (componentInfo is SupportInfo supportInfoForCompression && supportInfoForCompression.CompressionDCR > maxDCR)
                        {
                            maxDCR = supportInfoForCompression.CompressionDCR;
                        }

                        break;

                    case DCRType.SupportTension:

                        if (componentInfo is SupportInfo SupportInfoForTension && SupportInfoForTension.TensionDCR > maxDCR)
                        {
                            maxDCR = SupportInfoForTension.TensionDCR;
                        }

                        break;
                }
            }

            return maxDCR;
        }

        /// <summary>
        /// 0.7 times the highest HorizontalAccelerationMinMaxLimit among the systems, times the
        /// longitudinal load. With limits 0.4 and 0.6 and a load of 100, this gives 0.7 × 0.6 × 100
        /// = 42. First throws if SystemInfos is empty.
        /// </summary>
        public double SeismicLongitudinalForce => 0.7d * SystemInfos.OrderByDescending(x => x.SeismicAccelerationInfo.HorizontalAccelerationMinMaxLimit).First().SeismicAccelerationInfo.HorizontalAccelerationMinMaxLimit * SeismicLongitudinalLoad;

        public double SeismicLongitudinalLoad
        {
            get;
            private set;
        }

        /// <summary>
        /// Same formula as the longitudinal force, applied to the transverse load.
        /// </summary>
        public double SeismicTransverseForce => 0.7d * SystemInfos.OrderByDescending(x => x.SeismicAccelerationInfo.HorizontalAccelerationMinMaxLimit).First().SeismicAccelerationInfo.HorizontalAccelerationMinMaxLimit * SeismicTransverseLoad;

        public double SeismicTransverseLoad
        {
            get;
            private set;
        }

        /// <summary>
        /// Writes the collected info objects onto the element first, then sets the HangerDCR
        /// parameter through SetMaxDCR.
        /// </summary>
        public static void SetSharedParameters(Element element, Dictionary<string, ComponentInfoBase> infoObjectsDict)
        {
            ApplyInfoObjectsDict(element, infoObjectsDict);
            SetMaxDCR(element, infoObjectsDict, ParameterName.HangerDCR);
        }

        public List<SystemInfo> SystemInfos
        {
            get;
            private set;
        }

        public List<SeismicSupportInfoBase> TransverseSupportInfos
        {
            get;
            private set;
        }

        public List<SeismicSupportInfoBase> SplayedSupportInfos
        {
            get;
            private set;
        }

        #region Private enums

        /// <summary>
        /// Member names are matched as HangerAssemblyID prefixes through ToString, so renaming a
        /// member changes which components GetMaxDCR finds.
        /// </summary>
        private enum SubComponentType
        {
            Anchor,
            Attachment,
            Support
        }

        #endregion Private enums

        #region Private methods

        /// <summary>
        /// Walks the family instance's sub-components and returns the type of the first one that
        /// meets three conditions: its HangerAssemblyID starts with Attachment, its parsed catalog
        /// name and part number match a catalog entry, and its type is one of the six listed below.
        /// Elements that are not family instances, or that have no such sub-component, yield
        /// Unknown.
        /// </summary>
        private static HangerComponentType GetHangerType(Dictionary<HangerComponentType, List<HangerComponent>> catalogCache, Element element)
        {
            if (element is FamilyInstance familyInstance && (familyInstance?.Symbol is not null && element.Document is not null))
            {
                foreach (var id in familyInstance.GetSubComponentIds())
                {
                    var subComponent = element.Document.GetElement(id);

                    if (subComponent is not null)
                    {
                        var hangerAssemblyID = string.Empty;

                        // Sub-components without this parameter, or with an empty value, are
                        // skipped.
                        var hangerAssemblyIDParameter = subComponent.LookupParameter(ParameterName.HangerAssemblyID, false);

                        if (hangerAssemblyIDParameter is not null)
                        {
                            hangerAssemblyID = hangerAssemblyIDParameter.AsString();
                        }

                        if (!string.IsNullOrEmpty(hangerAssemblyID))
                        {
                            var catalogName = string.Empty;
                            var partNumber = string.Empty;
                            HangerComponent.GetCatalogNameAndPartNumber(subComponent.Name, out var hangerComponentType, out catalogName, out partNumber);

                            if (hangerComponentType != HangerComponentType.Unknown)
                            {
                                // Loads every catalog component of this type once per cache. This
                                // happens before the Attachment prefix check, so non-attachment
                                // sub-components also fill the cache.
                                if (!catalogCache.ContainsKey(hangerComponentType))
                                {
                                    catalogCache.Add(hangerComponentType, HangerComponentCatalogManager.Instance.GetAllComponentsWithOverridesAppliedOfType(element.Document, hangerComponentType));
                                }

                                // Both the catalog name and the part number must match exactly. If
                                // nothing matches, the sub-component is skipped.
                                var component = catalogCache[hangerComponentType].FirstOrDefault(c => c.Sheet.Catalog.Name.Equals(catalogName) && c.Name.Equals(partNumber));

                                if (component is not null)
                                {
                                    if (hangerAssemblyID.StartsWith("Attachment"))
                                    {
                                        if (hangerComponentType == HangerComponentType.Clamp ||
                                            hangerComponentType == HangerComponentType.Clevis ||
                                            hangerComponentType == HangerComponentType.RollerClevis ||
                                            hangerComponentType == HangerComponentType.Teardrop ||
                                            hangerComponentType == HangerComponentType.Strut ||
                                            hangerComponentType == HangerComponentType.TwoPieceClamp)
                                        {
                                            return hangerComponentType;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return HangerComponentType.Unknown;
        }

        #endregion Private methods
    }
}
