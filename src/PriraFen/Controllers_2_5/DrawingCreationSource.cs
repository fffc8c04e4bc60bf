/*
 * Lowercase string tokens for drawing creation sources: none, fabcadmep and revit.
 */
namespace PriraFen.Controllers_2_5
{
    public static class DrawingCreationSource
    {
        public const string
            None = "none",
            FabCADmep = "fabcadmep",
            Revit = "revit";
    }
}
