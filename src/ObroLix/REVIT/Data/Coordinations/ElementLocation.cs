using Autodesk.Revit.DB;

namespace ObroLix.REVIT.Data.Coordinations
{
    /// <summary> Where elements lie in the model. </summary>
    internal static class ElementLocation
    {
        /// <summary> The line an element is drawn along (a run's location line); null for an element placed at a point or on a curve that isn't straight. </summary>
        internal static Line GetLocationCurveLine(Element element)
        {
            return (element?.Location as LocationCurve)?.Curve as Line;
        }
    }
}
