/*
 * Copies a Revit ConnectorSet into a List<Connector>, so LINQ and indexing can be used on its
 * connectors.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace MelleVik.HELPERS.Extensions
{
    internal static class ConnectorSetExtensions
    {
        public static List<Connector> ToList(this ConnectorSet connectorSet)
        {
            return connectorSet.Cast<Connector>().Select(c => c).ToList();
        }
    }
}
