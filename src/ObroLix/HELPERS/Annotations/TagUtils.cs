using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using ObroLix.HELPERS.Families;
using Tags.Model;
using ViewFrames_Revit.Views;

namespace ObroLix.HELPERS.Annotations
{
    /// <summary> Tag categories of the element categories, and tags placed in a view: in the cells of a view grid, or beside elements. </summary>
    internal static class TagUtils
    {
        /// <summary> The tag category of each element category that can be tagged. </summary>
        internal static readonly Dictionary<BuiltInCategory, BuiltInCategory> ElementTagCategoryMappings = new Dictionary<BuiltInCategory, BuiltInCategory>
        {
            { BuiltInCategory.OST_PipeCurves, BuiltInCategory.OST_PipeTags },
            { BuiltInCategory.OST_PipeFitting, BuiltInCategory.OST_PipeFittingTags },
            { BuiltInCategory.OST_PipeAccessory, BuiltInCategory.OST_PipeAccessoryTags },
            { BuiltInCategory.OST_DuctCurves, BuiltInCategory.OST_DuctTags },
            { BuiltInCategory.OST_DuctFitting, BuiltInCategory.OST_DuctFittingTags },
            { BuiltInCategory.OST_DuctAccessory, BuiltInCategory.OST_DuctAccessoryTags },
            { BuiltInCategory.OST_Conduit, BuiltInCategory.OST_ConduitTags },
            { BuiltInCategory.OST_ConduitFitting, BuiltInCategory.OST_ConduitFittingTags },
            { BuiltInCategory.OST_CableTray, BuiltInCategory.OST_CableTrayTags },
            { BuiltInCategory.OST_CableTrayFitting, BuiltInCategory.OST_CableTrayFittingTags },
            { BuiltInCategory.OST_FabricationPipework, BuiltInCategory.OST_FabricationPipeworkTags },
            { BuiltInCategory.OST_FabricationDuctwork, BuiltInCategory.OST_FabricationDuctworkTags },
            { BuiltInCategory.OST_FabricationContainment, BuiltInCategory.OST_FabricationContainmentTags },
            { BuiltInCategory.OST_FabricationHangers, BuiltInCategory.OST_FabricationHangerTags },
            { BuiltInCategory.OST_GenericModel, BuiltInCategory.OST_GenericModelTags },
            { BuiltInCategory.OST_MechanicalEquipment, BuiltInCategory.OST_MechanicalEquipmentTags },
        };

        /// <summary> The element category each tag category tags. </summary>
        internal static readonly Dictionary<BuiltInCategory, BuiltInCategory> TagElementCategoryMappings = ElementTagCategoryMappings.ToDictionary(x => x.Value, x => x.Key);

        /// <summary> Tags each of the elements that the grid holds at the centre of its cell, the leader as the rule says. </summary>
        internal static void AddQuickTagNodeTags(List<BIMProElement_Revit> bimProElements, BIMProViewGrid grid, FamilySymbol tagSymbol, QuickTagRule rule)
        {
            var ids = new HashSet<string>(bimProElements.Select(x => x.Id));
            foreach (var cell in grid.Contents.Where(x => ids.Contains(x.Value.Id) && x.Value is BIMProElement_Revit))
            {
                Element element = ((BIMProElement_Revit)cell.Value).Element;
                IndependentTag.Create(element.Document, tagSymbol.Id, grid.View.Id, new Reference(element), rule.AddLeader, TagOrientation.Horizontal, grid.GetCellCenter(cell.Key));
            }
        }

        /// <summary> Tags each element with the tag type at the side of its box that position names (its centre for none). </summary>
        internal static void PlaceElementRelativeTags(View view, List<Element> elements, FamilySymbolSize tagSymbol, bool addLeader, bool addLeaderElbow, bool addLeaderGap, ViewFrames.AnnotationPositionType position)
        {
            FamilySymbol symbol = tagSymbol?.GetSymbol(view.Document);
            if (symbol == null)
                return;
            foreach (Element element in elements)
            {
                BoundingBoxXYZ box = element.get_BoundingBox(view);
                if (box != null)
                    IndependentTag.Create(view.Document, symbol.Id, view.Id, new Reference(element), addLeader, TagOrientation.Horizontal, tagPoint(box, position));
            }
        }

        /// <summary> The side or corner of the box that position names, its centre for none. </summary>
        private static XYZ tagPoint(BoundingBoxXYZ box, ViewFrames.AnnotationPositionType position)
        {
            XYZ centre = (box.Min + box.Max) / 2;
            string name = position.ToString();
            return new XYZ(name.EndsWith("Left") ? box.Min.X : name.EndsWith("Right") ? box.Max.X : centre.X,
                           name.StartsWith("Top") ? box.Max.Y : name.StartsWith("Bottom") ? box.Min.Y : centre.Y, centre.Z);
        }
    }
}
