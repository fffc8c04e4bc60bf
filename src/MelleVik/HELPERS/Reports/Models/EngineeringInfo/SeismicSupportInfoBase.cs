/*
 * Base model for one seismic support brace, shared by the perpendicular and splayed variants that
 * HangerInfo collects. It keeps a reference to the owning HangerInfo and a prying factor set by
 * subclasses. It also offers support-only DCR queries over the inherited component infos, and
 * SetSharedParameters writes the result to the SupportBraceDCR parameter.
 */
using MelleVik.Common;
using MelleVik.MepSystems;
using System.Collections.Generic;
using System.Linq;

namespace MelleVik.HELPERS.Reports.Models.EngineeringInfo
{
    internal abstract class SeismicSupportInfoBase : AssemblyInfoBase
    {
        public SeismicSupportInfoBase()
        {
        }

        public enum DCRType
        {
            SupportCompression,
            SupportTension
        }

        public double AnchorPryingFactor
        {
            get;
            protected set;
        }

        /// <summary>
        /// True when some component info has HangerAssemblyID exactly equal to Support1 and its
        /// catalog component is a Strut. A component info with no catalog component never counts.
        /// </summary>
        public bool HandlesCompression
        {
            get
            {
                foreach (var component in HangerComponentInfos)
                {
                    if (component.HangerAssemblyID == ParameterName.Support1 &&
                        component.Component is not null &&
                        component.Component.ComponentType == HangerComponentType.Strut)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public HangerInfo Hanger
        {
            get;
            protected set;
        }

        /// <summary>
        /// Only Support-prefixed components that are SupportInfo are compared. The result starts at
        /// 0, so finding none returns 0. This DCRType is separate from HangerInfo.DCRType and has
        /// only the two support kinds.
        /// </summary>
        public double GetMaxDCR(DCRType dcrType)
        {
            double maxDCR = 0;

            SubComponentType desiredSubComponentType = SubComponentType.Support;

            foreach (var componentInfo in HangerComponentInfos.Where(c => c.HangerAssemblyID.StartsWith(desiredSubComponentType.ToString())))
            {
                switch (dcrType)
                {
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
        /// Declared static and new, so which version runs depends on the class named at the call
        /// site. Calling it through this class sets SupportBraceDCR.
        /// </summary>
        public new static void SetSharedParameters(Autodesk.Revit.DB.Element element, Dictionary<string, ComponentInfoBase> infoObjectsDict)
        {
            ApplyInfoObjectsDict(element, infoObjectsDict);
            SetMaxDCR(element, infoObjectsDict, ParameterName.SupportBraceDCR);
        }

        #region Private Enums

        private enum SubComponentType
        {
            Support
        }

        #endregion Private Enums
    }
}
