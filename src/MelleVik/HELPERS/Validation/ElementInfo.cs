using Autodesk.Revit.DB;
namespace MelleVik.HELPERS.Validation
{
  /// <summary>
  /// Class that contains additional information for a <see cref="Autodesk.Revit.DB.Element"/>
  /// not stored within that element.
  /// </summary>
  internal class ElementInfo
  {
    public ElementInfo(Element element)
    {
      // Starts empty rather than null, so callers can read it without a null check.
      EditedBy = string.Empty;
      Element = element;
    }
    public string EditedBy { get; set; }
    public Element Element { get; private set; }
  }
}
