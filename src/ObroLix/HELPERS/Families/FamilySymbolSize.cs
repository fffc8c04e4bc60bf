using Autodesk.Revit.DB;

namespace ObroLix.HELPERS.Families
{
    /// <summary>
    /// A family type chosen in settings (a titleblock or a tag), kept by its family and type name
    /// so that it can be found again in any model.
    /// </summary>
    public class FamilySymbolSize
    {
        public string FamilyName { get; set; }
        public string Name { get; set; }

        public FamilySymbolSize() { }

        public FamilySymbolSize(FamilySymbol symbol)
        {
            FamilyName = symbol.FamilyName;
            Name = symbol.Name;
        }
    }
}
