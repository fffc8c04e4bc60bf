/*
 * Filters a Revit selection down to MEP elements by asking four type-specific filters in turn:
 * cable tray, conduit, duct, then pipe. An element passes if any one of them accepts it. The
 * second AllowElement overload also reports which of the four filters matched first. References
 * are always rejected, so only whole elements can be picked.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace MelleVik.MepSystems
{
    public class ConnectableFilter : ISelectionFilter
    {
        /// <summary>
        /// Both flags go unchanged to every sub-filter. The conduit filter also gets a fixed third
        /// argument of false.
        /// </summary>
        public ConnectableFilter(bool isAllowConnectable = true, bool isAllowConnectableFitting = true)
        {
            this.isAllowConnectable = isAllowConnectable;
            this.isAllowConnectableFitting = isAllowConnectableFitting;
            cableTrayFilter = new CableTrayFilter(isAllowConnectable, isAllowConnectableFitting);
            conduitFilter = new ConduitFilter(isAllowConnectable, isAllowConnectableFitting, false);
            ductFilter = new DuctFilter(isAllowConnectable, isAllowConnectableFitting);
            pipeFilter = new PipeFilter(isAllowConnectable, isAllowConnectableFitting);
        }

        /// <summary>
        /// The checks short-circuit in the order cable tray, conduit, duct, pipe. A null element or
        /// one whose IsValidObject is false is rejected before any sub-filter sees it.
        /// </summary>
        public bool AllowElement(Element elem)
        {
            bool result = false;
            if (null == elem || false == elem.IsValidObject)
                result = false;
            else if (cableTrayFilter.AllowElement(elem))
                result = true;
            else if (conduitFilter.AllowElement(elem))
                result = true;
            else if (ductFilter.AllowElement(elem))
                result = true;
            else if (pipeFilter.AllowElement(elem))
                result = true;

            return result;
        }

        /// <summary>
        /// Unlike the single-argument overload, this one does no null or IsValidObject check before
        /// calling the sub-filters.
        /// </summary>
        public bool AllowElement(Element elem, out SystemType systemType)
        {
            bool result = false;
            // On rejection the caller still gets a defined value, Unknown, together with false.
            systemType = SystemType.Unknown;

            // The first filter that accepts sets systemType. An element accepted by two filters is
            // reported as the earlier one in this chain.
            if (cableTrayFilter.AllowElement(elem))
            {
                result = true;
                systemType = SystemType.CableTray;
            }
            else if (conduitFilter.AllowElement(elem))
            {
                result = true;
                systemType = SystemType.Conduit;
            }
            else if (ductFilter.AllowElement(elem))
            {
                result = true;
                systemType = SystemType.Duct;
            }
            else if (pipeFilter.AllowElement(elem))
            {
                result = true;
                systemType = SystemType.Pipe;
            }

            return result;
        }

        /// <summary>
        /// Returning false rejects every face, edge or point pick, so selection works on elements
        /// only.
        /// </summary>
        public bool AllowReference(Reference refer, XYZ pos)
        {
            return false;
        }

        private CableTrayFilter cableTrayFilter;
        private ConduitFilter conduitFilter;
        private DuctFilter ductFilter;
        private bool isAllowConnectable;
        private bool isAllowConnectableFitting;
        private PipeFilter pipeFilter;
    }
}
