using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Dimensions_Revit
{
    public static class DimensionHelpers_4_4_2_2
    {
        /// <summary>
        /// Draws each definition in the view: a dimension between its two references along the line
        /// joining them, in the rule's dimension type when the model has it. Needs an open transaction.
        /// </summary>
        public static void CreateDimensionsByView(IEnumerable<DimensionDefinition_4_4_2_2> definitions, SketchableView_4_4_2_2 view, Document doc)
        {
            var types = DimensionExtensions_4_4_2_2.GetFilteredDimensionTypes(doc);
            foreach (var definition in definitions)
            {
                XYZ left = definition.LeftReference.Coord, right = definition.RightReference.Coord;
                if (left.IsAlmostEqualTo(right) || definition.LeftReference.Reference == null || definition.RightReference.Reference == null)
                    continue;
                var references = new ReferenceArray();
                references.Append(definition.LeftReference.Reference);
                references.Append(definition.RightReference.Reference);
                DimensionType type = types.FirstOrDefault(t => t.Name == definition.Rule?.DimensionType);
                definition.Dimension = type == null
                    ? doc.Create.NewDimension(view.View, Line.CreateBound(left, right), references)
                    : doc.Create.NewDimension(view.View, Line.CreateBound(left, right), references, type);
            }
        }
    }
}
