/*
 * Wraps conduit straights and fittings as system-graph connectables of the conduit system type,
 * and supplies the selection filter that decides which elements qualify. The factory runs that
 * filter over the given elements and, for each one it accepts, reuses an existing connectable or
 * builds a new one.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace MelleVik.MepSystems
{
    /// <summary>
    /// A conduit straight or fitting.
    /// </summary>
    public class ConduitConnectable : ConnectableBase
    {
        public ConduitConnectable(Element element, SystemGraphCollection systemGraphCollection, ISystemMappingManager systemMappingManager, IProjectSettings projectSettings)
            : base(element, SystemType.Conduit, systemGraphCollection, systemMappingManager, projectSettings)
        {
        }
    }

    public class ConduitConnectableFactory : IConnectableFactory
    {
        public List<ConnectableBase> CreateConnectables(List<Element> elements, SystemGraphCollection systemGraphCollection,
            ISystemMappingManager systemMappingManager, IProjectSettings projectSettings)
        {
            // The third flag is false, so conduit runs are left out and only straights and
            // fittings become connectables. Elements already in the collection's ConnectableDict
            // are reused rather than rebuilt.
            return ConnectableBase.CreateConnectables(elements, new ConduitFilter(true, true, false), systemGraphCollection,
                e => new ConduitConnectable(e, systemGraphCollection, systemMappingManager, projectSettings));
        }
    }

    /// <summary>
    /// Lets the user pick conduits and conduit fittings, and conduit runs when allowed.
    /// </summary>
    public class ConduitFilter : ISelectionFilter
    {
        public ConduitFilter(bool isAllowConnectable = true, bool isAllowConnectableFitting = true, bool isAllowConduitRun = false)
        {
            this.isAllowConnectable = isAllowConnectable;
            this.isAllowConnectableFitting = isAllowConnectableFitting;
            this.isAllowConduitRun = isAllowConduitRun;
        }

        public bool AllowElement(Element elem)
        {
            // Null elements and elements without a category are rejected before the category id is
            // read.
            if (elem == null || elem.Category == null)
                return false;
            // The category id is cast to the built-in enum, so custom or unlisted categories fall
            // to the default case and are rejected.
            switch ((BuiltInCategory)elem.Category.Id.IntegerValue)
            {
                case BuiltInCategory.OST_Conduit:
                    return isAllowConnectable;
                case BuiltInCategory.OST_ConduitFitting:
                    return isAllowConnectableFitting;
                case BuiltInCategory.OST_ConduitRun:
                    return isAllowConduitRun;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Only whole elements can be picked; references such as faces or edges are always refused.
        /// </summary>
        public bool AllowReference(Reference refer, XYZ pos)
        {
            return false;
        }

        private bool isAllowConnectable;
        private bool isAllowConnectableFitting;
        private bool isAllowConduitRun;
    }
}
