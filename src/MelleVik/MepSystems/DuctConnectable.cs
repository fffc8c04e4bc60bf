/*
 * Wraps ductwork, both modelled ducts and fabrication parts, as system-graph connectables of the
 * duct system type, and records each one's profile shape from its first end connector. It also
 * defines the insulation and lining parameter names that the shared base class and the hanger code
 * read. The factory and the selection filter here decide which elements become duct connectables,
 * and the factory reuses any connectable the graph collection already holds.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace MelleVik.MepSystems
{
    /// <summary>
    /// A duct straight or fitting, modelled or fabrication. Its shape comes from its end connector.
    /// </summary>
    public class DuctConnectable : ConnectableBase
    {
        /// <summary>
        /// The base constructor reads parameters and geometry and registers the connectable before
        /// this body sets the shape. DuctShape is therefore still Unspecified during that work.
        /// </summary>
        public DuctConnectable(Element element, SystemGraphCollection systemGraphCollection, ISystemMappingManager systemMappingManager, IProjectSettings projectSettings)
            : base(element, SystemType.Duct, systemGraphCollection, systemMappingManager, projectSettings)
        {
            // Only end connectors count, taken in id order, and the first one sets the shape. An
            // element with no end connector keeps Unspecified.
            var connector = BradeLia.Revit.ElementDistillation.Connectors.GetConnectorsSortedById(element, true)
                .Find(c => c.ConnectorType == ConnectorType.End);
            // A null connector, or a profile other than the three listed, matches no case and
            // leaves DuctShape at its initial value.
            switch (connector?.Shape)
            {
                case ConnectorProfileType.Round:
                    DuctShape = DuctShape.Round;
                    break;
                case ConnectorProfileType.Rectangular:
                    DuctShape = DuctShape.Rectangular;
                    break;
                case ConnectorProfileType.Oval:
                    DuctShape = DuctShape.Oval;
                    break;
            }
        }

        /// <summary>
        /// Names of the insulation and lining parameters of ducts and pipes, also the keys their
        /// values have in ParameterDict.
        /// </summary>
        public const string InsulationTypeParameterName = "Insulation Type";
        public const string InsulationThicknessParameterName = "Insulation Thickness";
        public const string LiningTypeParameterName = "Lining Type";
        public const string LiningThicknessParameterName = "Lining Thickness";

        public DuctShape DuctShape { get; private set; } = DuctShape.Unspecified;

        /// <summary>
        /// Ducts report their shape name (for example Round) in place of the schedule parameter
        /// that the base class reads.
        /// </summary>
        public override string GetSectionType()
        {
            return DuctShape.ToString();
        }
    }

    public class DuctConnectableFactory : IConnectableFactory
    {
        public List<ConnectableBase> CreateConnectables(List<Element> elements, SystemGraphCollection systemGraphCollection,
            ISystemMappingManager systemMappingManager, IProjectSettings projectSettings)
        {
            // Both straights and fittings are accepted.
            return ConnectableBase.CreateConnectables(elements, new DuctFilter(true, true), systemGraphCollection,
                e => new DuctConnectable(e, systemGraphCollection, systemMappingManager, projectSettings));
        }
    }

    /// <summary>
    /// Lets the user pick ducts and duct fittings, modelled or fabrication ductwork.
    /// </summary>
    public class DuctFilter : ISelectionFilter
    {
        public DuctFilter(bool isAllowConnectable = true, bool isAllowConnectableFitting = true)
        {
            this.isAllowConnectable = isAllowConnectable;
            this.isAllowConnectableFitting = isAllowConnectableFitting;
        }

        public bool AllowElement(Element elem)
        {
            if (elem == null || elem.Category == null)
                return false;
            switch ((BuiltInCategory)elem.Category.Id.IntegerValue)
            {
                case BuiltInCategory.OST_DuctCurves:
                    return isAllowConnectable;
                case BuiltInCategory.OST_DuctFitting:
                    return isAllowConnectableFitting;
                case BuiltInCategory.OST_FabricationDuctwork:
                    // Fabrication ductwork uses one category for every part, so the part itself
                    // says whether it is a straight. A non-fabrication element in that category is
                    // rejected.
                    return elem is FabricationPart part && (part.IsAStraight() ? isAllowConnectable : isAllowConnectableFitting);
                default:
                    return false;
            }
        }

        public bool AllowReference(Reference refer, XYZ pos)
        {
            return false;
        }

        private bool isAllowConnectable;
        private bool isAllowConnectableFitting;
    }
}
