using System;
using System.Linq;
using Autodesk.Revit.DB;
using BradeLia.Common.Enumerations;
using Elements;

namespace BradeLia.Revit.ElementDistillation
{
    /// <summary> What a model element is: the content it comes from and its form type. </summary>
    public static class ElementIdentification
    {
        /// <summary> Fabrication parts, families by their vendor's name in the family name (custom families else), and None for the rest. </summary>
        public static RevitElementType GetRevitElementType(this Element element)
        {
            if (element is FabricationPart)
                return RevitElementType.FabricationPart;
            if (!(element is FamilyInstance instance))
                return RevitElementType.None;
            string family = (instance.Symbol?.FamilyName ?? string.Empty).ToLowerInvariant();
            if (family.Contains("sysque")) return RevitElementType.SysQueFamily;
            if (family.Contains("victaulic")) return RevitElementType.VictaulicFamily;
            if (family.Contains("bimobject")) return RevitElementType.BimObjectFamily;
            if (family.Contains("unifi")) return RevitElementType.UnifiFamily;
            if (family.Contains("cadworks")) return RevitElementType.CadWorksFamily;
            if (family.Contains("engworks")) return RevitElementType.EngWorksFamily;
            if (family.Contains("evolve")) return RevitElementType.EvolveFamily;
            return RevitElementType.CustomFamily;
        }

        /// <summary>
        /// The form type of element: runs (pipes, ducts, conduits, trays) are straights; hangers
        /// and walls, floors, framing and the like are told by their category; fittings and parts
        /// by FormTypes.GetFormType from their part type, name and connectors.
        /// compoundStructureValid is taken for hosts with layers, which are classed by category
        /// either way.
        /// </summary>
        public static FormType GetFormType(Element element, RevitElementType revitElementType, bool compoundStructureValid)
        {
            if (element == null)
                return FormType.None;
            if (element is MEPCurve)
                return FormType.Straight;
            if (element is FabricationPart fabricationPart && fabricationPart.IsAStraight())
                return FormType.Straight;

            FormType? byCategory = fromCategory(element.Category?.BuiltInCategory);
            if (byCategory.HasValue)
                return byCategory.Value;

            string partType = ((element as FamilyInstance)?.MEPModel as MechanicalFitting)?.PartType.ToString();
            string description = element is FamilyInstance instance ? instance.Symbol?.FamilyName + " " + instance.Name : element.Name;
            int connectorCount = element.GetConnectorManager()?.Connectors.Size ?? 0;
            int cadTypeId = (element as FabricationPart)?.ItemCustomId ?? -1;
            return FormTypes.GetFormType(string.Empty, connectorCount, element.Id.IntegerValue, cadTypeId, description,
                                         revitElementType.ToString(), partType, "Default");
        }

        private static FormType? fromCategory(BuiltInCategory? category)
        {
            switch (category)
            {
                case BuiltInCategory.OST_FabricationHangers: return FormType.Hanger;
                case BuiltInCategory.OST_Walls: return FormType.Wall;
                case BuiltInCategory.OST_Floors: return FormType.Floor;
                case BuiltInCategory.OST_Ceilings: return FormType.Ceiling;
                case BuiltInCategory.OST_Doors: return FormType.Door;
                case BuiltInCategory.OST_Windows: return FormType.Window;
                case BuiltInCategory.OST_Columns: return FormType.Column;
                case BuiltInCategory.OST_StructuralColumns: return FormType.StructuralColumn;
                case BuiltInCategory.OST_StructuralFraming: return FormType.StructuralFraming;
                case BuiltInCategory.OST_StructuralFoundation: return FormType.StructuralFoundation;
                case BuiltInCategory.OST_StructConnections: return FormType.StructuralConnection;
                case BuiltInCategory.OST_Rebar: return FormType.StructuralRebar;
                case BuiltInCategory.OST_MechanicalEquipment: return FormType.Equipment;
                case BuiltInCategory.OST_DuctTerminal: return FormType.Diffuser;
                case BuiltInCategory.OST_Sprinklers: return FormType.Outlet;
                default: return null;
            }
        }
    }
}
