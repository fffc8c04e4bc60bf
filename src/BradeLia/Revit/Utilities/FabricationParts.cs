using Autodesk.Revit.DB;

namespace BradeLia.Revit.Utilities
{
    public static class FabricationParts
    {
        /// <summary> The family a fabrication part shows (its Family parameter), or its name when it has none. </summary>
        public static string GetFabPartFamilyName(FabricationPart fabPart)
            => fabPart.get_Parameter(BuiltInParameter.ELEM_FAMILY_PARAM)?.AsValueString() ?? fabPart.Name;
    }
}
