/*
 * Pipe straights and fittings, modelled or fabrication, become connectables of SystemType.Pipe.
 * The factory hands the elements to ConnectableBase.CreateConnectables with a PipeFilter that lets
 * through both straights and fittings, and with a delegate that builds a PipeConnectable. The
 * filter decides by the element's built-in category.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace MelleVik.MepSystems
{
    /// <summary>
    /// A pipe straight or fitting, modelled or fabrication.
    /// </summary>
    public class PipeConnectable : ConnectableBase
    {
        public PipeConnectable(Element element, SystemGraphCollection systemGraphCollection, ISystemMappingManager systemMappingManager, IProjectSettings projectSettings)
            : base(element, SystemType.Pipe, systemGraphCollection, systemMappingManager, projectSettings)
        {
        }
    }

    public class PipeConnectableFactory : IConnectableFactory
    {
        public List<ConnectableBase> CreateConnectables(List<Element> elements, SystemGraphCollection systemGraphCollection,
            ISystemMappingManager systemMappingManager, IProjectSettings projectSettings)
        {
            // Both flags are true, so straights and fittings alike pass the filter; the shared
            // collection, mapping manager and settings are captured for each new connectable.
            return ConnectableBase.CreateConnectables(elements, new PipeFilter(true, true), systemGraphCollection,
                e => new PipeConnectable(e, systemGraphCollection, systemMappingManager, projectSettings));
        }
    }

    /// <summary>
    /// Lets the user pick pipes and pipe fittings, modelled or fabrication pipework.
    /// </summary>
    public class PipeFilter : ISelectionFilter
    {
        public PipeFilter(bool isAllowConnectable = true, bool isAllowConnectableFitting = true)
        {
            this.isAllowConnectable = isAllowConnectable;
            this.isAllowConnectableFitting = isAllowConnectableFitting;
        }

        public bool AllowElement(Element elem)
        {
            if (elem == null || elem.Category == null)
                return false;
            // The category id is cast to BuiltInCategory, so a category that matches no case below
            // falls to default and is rejected.
            switch ((BuiltInCategory)elem.Category.Id.IntegerValue)
            {
                case BuiltInCategory.OST_PipeCurves:
                    return isAllowConnectable;
                case BuiltInCategory.OST_PipeFitting:
                    return isAllowConnectableFitting;
                case BuiltInCategory.OST_FabricationPipework:
                    // A fabrication part counts as a straight when IsAStraight() is true and as a
                    // fitting otherwise; an element of this category that is not a FabricationPart
                    // is rejected.
                    return elem is FabricationPart part && (part.IsAStraight() ? isAllowConnectable : isAllowConnectableFitting);
                default:
                    return false;
            }
        }

        /// <summary>
        /// Returning false allows only whole elements to be picked, not faces or edges of them.
        /// </summary>
        public bool AllowReference(Reference refer, XYZ pos)
        {
            return false;
        }

        private bool isAllowConnectable;
        private bool isAllowConnectableFitting;
    }
}
