using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace MelleVik.MepSystems
{
    /// <summary>
    /// A cable tray straight or fitting.
    /// </summary>
    public class CableTrayConnectable : ConnectableBase
    {
        public CableTrayConnectable(Element element, SystemGraphCollection systemGraphCollection, ISystemMappingManager systemMappingManager, IProjectSettings projectSettings)
            : base(element, SystemType.CableTray, systemGraphCollection, systemMappingManager, projectSettings)
        {
        }
    }

    public class CableTrayConnectableFactory : IConnectableFactory
    {
        public List<ConnectableBase> CreateConnectables(List<Element> elements, SystemGraphCollection systemGraphCollection,
            ISystemMappingManager systemMappingManager, IProjectSettings projectSettings)
        {
            // Both straights and fittings pass. Elements of other categories are dropped, and any
            // element the graph collection already holds is reused rather than built again.
            return ConnectableBase.CreateConnectables(elements, new CableTrayFilter(true, true), systemGraphCollection,
                e => new CableTrayConnectable(e, systemGraphCollection, systemMappingManager, projectSettings));
        }
    }

    /// <summary>
    /// Lets the user pick cable trays and cable tray fittings.
    /// </summary>
    public class CableTrayFilter : ISelectionFilter
    {
        public CableTrayFilter(bool isAllowConnectable = true, bool isAllowConnectableFitting = true)
        {
            this.isAllowConnectable = isAllowConnectable;
            this.isAllowConnectableFitting = isAllowConnectableFitting;
        }

        public bool AllowElement(Element elem)
        {
            // A null element or one without a category is refused before the cast below.
            if (elem == null || elem.Category == null)
                return false;
            // The category is matched by its built-in id. A category with no built-in value falls
            // to the default and is refused.
            switch ((BuiltInCategory)elem.Category.Id.IntegerValue)
            {
                case BuiltInCategory.OST_CableTray:
                    return isAllowConnectable;
                case BuiltInCategory.OST_CableTrayFitting:
                    return isAllowConnectableFitting;
                default:
                    return false;
            }
        }

        public bool AllowReference(Reference refer, XYZ pos)
        {
            // Only whole elements can be picked; references to faces or edges never pass.
            return false;
        }

        private bool isAllowConnectable;
        private bool isAllowConnectableFitting;
    }
}
