using System.Linq;
using Autodesk.Revit.DB;

namespace ObroLix.HELPERS.Families
{
    /// <summary>
    /// A family type chosen in settings (a titleblock or a tag), kept by its family and type name
    /// so that it can be found again in any model, with its size on paper (feet, from the type's
    /// bounds when it has geometry).
    /// </summary>
    public class FamilySymbolSize
    {
        public string FamilyName { get; set; }
        public string Name { get; set; }
        public double Height { get; set; }
        public double Width { get; set; }

        public FamilySymbolSize() { }

        public FamilySymbolSize(FamilySymbol symbol)
        {
            FamilyName = symbol.FamilyName;
            Name = symbol.Name;
            BoundingBoxXYZ box = symbol.get_BoundingBox(null);
            if (box != null)
            {
                Height = box.Max.Y - box.Min.Y;
                Width = box.Max.X - box.Min.X;
            }
        }

        /// <summary> The height in the model at a view's scale (an annotation 1/8" high is 4" in a 1:32 view). </summary>
        public double GetScaledHeight(int viewScale) => Height * viewScale;

        public double GetScaledWidth(int viewScale) => Width * viewScale;

        /// <summary> The type of this family and name in doc; null when doc has none. </summary>
        public FamilySymbol GetSymbol(Document doc)
            => new FilteredElementCollector(doc).OfClass(typeof(FamilySymbol)).Cast<FamilySymbol>().FirstOrDefault(x => x.FamilyName == FamilyName && x.Name == Name);
    }
}
