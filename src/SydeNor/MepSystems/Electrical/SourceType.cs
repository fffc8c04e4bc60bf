/*
 * Marks an electrical source as Excel or Revit, with Excel as the default zero value.
 */
namespace SydeNor.MepSystems.Electrical
{
    public enum SourceType
    {
        Excel,
        Revit
    }
}
