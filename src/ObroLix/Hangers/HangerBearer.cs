using System.Linq;
using Autodesk.Revit.DB;
using BradeLia.Revit.ElementDistillation;

namespace ObroLix.Hangers
{
    internal static class HangerBearer
    {
        /// <summary>
        /// The height of the top of a fabrication hanger's bearer above its origin (negative below
        /// it): the bearer carries its runs, so its top is the lowest underside among the runs at
        /// the hanger's connectors. 0 for a hanger without connectors.
        /// </summary>
        internal static double GetTopOfBearerToOrigin(this FabricationPart hanger)
        {
            var connectors = hanger.GetConnectorsSortedById(true);
            if (connectors == null || connectors.Count == 0)
                return 0;
            double top = connectors.Min(x => x.Origin.Z - (x.Shape == ConnectorProfileType.Round ? x.Radius : x.Height / 2));
            return top - hanger.Origin.Z;
        }
    }
}
