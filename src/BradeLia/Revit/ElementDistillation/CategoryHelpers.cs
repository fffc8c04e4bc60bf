/*
 * Groups built-in categories into fixed sets that decide which elements the tools look at. One set
 * holds the parts that MEP traversal steps through; a wider set holds those that may join a spool
 * assembly, which is the traversable parts plus hangers, generic models and mechanical equipment.
 * A third set holds the tag categories used on spool views. A private table lists the categories
 * of each trade, and two methods expose it from either side. The sets are static fields, so every
 * caller shares the same instances and any change to them is seen everywhere.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using BradeLia.Common.Enumerations;

namespace BradeLia.Revit.ElementDistillation
{
    /// <summary> The model categories the add-in works with, and the trade each belongs to. </summary>
    public static class CategoryHelpers
    {
        /// <summary> Categories of the parts of MEP runs, which traversal follows from part to part. </summary>
        public static readonly HashSet<BuiltInCategory> MEPTraversableCategories = new HashSet<BuiltInCategory>
        {
            BuiltInCategory.OST_PipeCurves, BuiltInCategory.OST_PipeFitting, BuiltInCategory.OST_PipeAccessory, BuiltInCategory.OST_FlexPipeCurves,
            BuiltInCategory.OST_DuctCurves, BuiltInCategory.OST_DuctFitting, BuiltInCategory.OST_DuctAccessory, BuiltInCategory.OST_FlexDuctCurves,
            BuiltInCategory.OST_Conduit, BuiltInCategory.OST_ConduitFitting, BuiltInCategory.OST_CableTray, BuiltInCategory.OST_CableTrayFitting,
            BuiltInCategory.OST_FabricationPipework, BuiltInCategory.OST_FabricationDuctwork, BuiltInCategory.OST_FabricationContainment,
            BuiltInCategory.OST_Sprinklers,
        };

        /// <summary> Categories whose elements may be members of a spool assembly. </summary>
        public static readonly HashSet<BuiltInCategory> AssemblyCategories = new HashSet<BuiltInCategory>(MEPTraversableCategories)
        {
            BuiltInCategory.OST_FabricationHangers, BuiltInCategory.OST_GenericModel, BuiltInCategory.OST_MechanicalEquipment,
        };

        /// <summary> Categories of the tags placed on spool views. </summary>
        public static readonly HashSet<BuiltInCategory> SpoolAnnotationTagsCategories = new HashSet<BuiltInCategory>
        {
            BuiltInCategory.OST_MultiCategoryTags, BuiltInCategory.OST_Tags, BuiltInCategory.OST_GenericAnnotation,
        };

        /// <summary>
        /// Lists each trade's categories, and a category may appear under several trades:
        /// fabrication hangers and generic models sit under pipe, duct and electrical, and floors
        /// under both structure and architecture. GetTradeCategoryMappings copies each array into a
        /// new list, so callers may change the result without touching this table.
        /// GetCategoryTradeMappings inverts the table by pairing every category with its trade and
        /// grouping by category, so mechanical equipment maps to both Pipe and Duct. Categories
        /// listed under no trade get no key in the inverted map.
        /// </summary>
        private static readonly Dictionary<Trade, BuiltInCategory[]> categoriesOfTrades = new Dictionary<Trade, BuiltInCategory[]>
        {
            { Trade.Pipe, new[] { BuiltInCategory.OST_PipeCurves, BuiltInCategory.OST_PipeFitting, BuiltInCategory.OST_PipeAccessory, BuiltInCategory.OST_FlexPipeCurves,
                                  BuiltInCategory.OST_FabricationPipework, BuiltInCategory.OST_Sprinklers, BuiltInCategory.OST_PipeInsulations, BuiltInCategory.OST_FabricationHangers,
                                  BuiltInCategory.OST_GenericModel, BuiltInCategory.OST_MechanicalEquipment } },
            { Trade.Duct, new[] { BuiltInCategory.OST_DuctCurves, BuiltInCategory.OST_DuctFitting, BuiltInCategory.OST_DuctAccessory, BuiltInCategory.OST_FlexDuctCurves,
                                  BuiltInCategory.OST_FabricationDuctwork, BuiltInCategory.OST_DuctTerminal, BuiltInCategory.OST_DuctInsulations, BuiltInCategory.OST_FabricationHangers,
                                  BuiltInCategory.OST_GenericModel, BuiltInCategory.OST_MechanicalEquipment } },
            { Trade.Electrical, new[] { BuiltInCategory.OST_Conduit, BuiltInCategory.OST_ConduitFitting, BuiltInCategory.OST_CableTray, BuiltInCategory.OST_CableTrayFitting,
                                        BuiltInCategory.OST_FabricationContainment, BuiltInCategory.OST_FabricationHangers, BuiltInCategory.OST_GenericModel } },
            { Trade.Structure, new[] { BuiltInCategory.OST_StructuralFraming, BuiltInCategory.OST_StructuralColumns, BuiltInCategory.OST_StructuralFoundation,
                                       BuiltInCategory.OST_StructuralTruss, BuiltInCategory.OST_StructConnections, BuiltInCategory.OST_Floors, BuiltInCategory.OST_Rebar } },
            { Trade.Architecture, new[] { BuiltInCategory.OST_Walls, BuiltInCategory.OST_Floors, BuiltInCategory.OST_Ceilings, BuiltInCategory.OST_Roofs, BuiltInCategory.OST_Doors,
                                          BuiltInCategory.OST_Windows, BuiltInCategory.OST_Columns, BuiltInCategory.OST_Stairs, BuiltInCategory.OST_Ramps } },
        };

        /// <summary> The categories of each trade (a category may belong to several). </summary>
        public static Dictionary<Trade, List<BuiltInCategory>> GetTradeCategoryMappings()
            => categoriesOfTrades.ToDictionary(x => x.Key, x => x.Value.ToList());

        /// <summary> The trades of each category. </summary>
        public static Dictionary<BuiltInCategory, List<Trade>> GetCategoryTradeMappings()
            => categoriesOfTrades.SelectMany(x => x.Value.Select(c => (c, x.Key)))
                                 .GroupBy(x => x.c).ToDictionary(g => g.Key, g => g.Select(x => x.Key).ToList());
    }
}
