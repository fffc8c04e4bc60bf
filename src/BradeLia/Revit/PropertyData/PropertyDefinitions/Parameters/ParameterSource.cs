/*
 * Distinguishes instance, type and family parameter sources; None is zero.
 */
namespace BradeLia.Revit.PropertyData.PropertyDefinitions.Parameters
{
    public enum ParameterSource
    {
        None = 0,
        Instance = 1,
        Type = 2,
        Family = 3
    }
}
