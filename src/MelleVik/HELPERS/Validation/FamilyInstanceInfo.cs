using Autodesk.Revit.DB;
namespace MelleVik.HELPERS.Validation
{
  /// <summary>
  /// Class that contains additional information for a <see cref="Autodesk.Revit.DB.FamilyInstance"/>
  /// not stored within that element.
  /// </summary>
  internal class FamilyInstanceInfo
  {
    public FamilyInstanceInfo(FamilyInstance familyInstance)
    {
      // Starts empty rather than null; the instance is fixed at construction.
      EditedBy = string.Empty;
      Instance = familyInstance;
    }
    public string EditedBy { get; set; }
    public FamilyInstance Instance { get; private set; }
  }
}
