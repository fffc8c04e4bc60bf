using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using static BradeLia.Data.KeyDefs.BIMPro;

namespace ObroLix.HELPERS.Families
{
    /// <summary> Sizes and connectors of (non-fabrication) family instances, and the instances that belong to other elements. </summary>
    internal static class FamilyUtils
    {
        private static readonly string[] _diameterParameterNames = { "Nominal Diameter", "Diameter", "Outside Diameter" };

        /// <summary>
        /// The instance's diameter (internal units) from its first diameter parameter, else twice a
        /// "Nominal Radius", else the largest round connector; paramName names where it was read.
        /// False, with 0, when it has none.
        /// </summary>
        internal static bool GetDiameter(FamilyInstance familyInstance, out string paramName, out double diameter)
        {
            foreach (string name in _diameterParameterNames)
            {
                Parameter parameter = familyInstance.LookupParameter(name);
                if (parameter != null && parameter.HasValue && parameter.StorageType == StorageType.Double)
                {
                    paramName = name;
                    diameter = parameter.AsDouble();
                    return true;
                }
            }
            Parameter radius = familyInstance.LookupParameter("Nominal Radius");
            if (radius != null && radius.HasValue && radius.StorageType == StorageType.Double)
            {
                paramName = "Nominal Radius";
                diameter = radius.AsDouble() * 2;
                return true;
            }
            List<Connector> round = (GetConnectors(familyInstance)?.OfType<Connector>() ?? Enumerable.Empty<Connector>())
                .Where(x => x.Shape == ConnectorProfileType.Round).ToList();
            paramName = round.Count > 0 ? "Connector" : string.Empty;
            diameter = round.Count > 0 ? round.Max(x => x.Radius) * 2 : 0;
            return round.Count > 0;
        }

        /// <summary> The instance's "Length" parameter, else the distance between its first two connectors; 0 without either. </summary>
        internal static double GetLength(FamilyInstance familyInstance)
        {
            Parameter length = familyInstance?.LookupParameter("Length");
            if (length != null && length.HasValue && length.StorageType == StorageType.Double)
                return length.AsDouble();
            List<Connector> connectors = (GetConnectors(familyInstance)?.OfType<Connector>() ?? Enumerable.Empty<Connector>()).OrderBy(x => x.Id).ToList();
            return connectors.Count >= 2 ? connectors[0].Origin.DistanceTo(connectors[1].Origin) : 0;
        }

        /// <summary> The "Weight" parameter of the instance or of its type; 0 without one. </summary>
        internal static double GetWeight(FamilyInstance familyInstance)
        {
            Parameter weight = familyInstance?.LookupParameter("Weight") ?? familyInstance?.Symbol?.LookupParameter("Weight");
            return weight != null && weight.HasValue && weight.StorageType == StorageType.Double ? weight.AsDouble() : 0;
        }

        /// <summary> The instance's MEP connectors; null when it has none. </summary>
        internal static ConnectorSet GetConnectors(FamilyInstance familyInstance)
        {
            return familyInstance?.MEPModel?.ConnectorManager?.Connectors;
        }

        /// <summary>
        /// The instances of the generic-model family familyName (e.g. FabPro_Attachment), grouped
        /// by the owner element id their FP Owner ID holds; instances without one are left out.
        /// </summary>
        internal static Dictionary<string, List<FamilyInstance>> GetFamiliesToOwnerMap(Document doc, string familyName)
        {
            return new FilteredElementCollector(doc)
                .OfClass(typeof(FamilyInstance))
                .OfCategory(BuiltInCategory.OST_GenericModel)
                .Cast<FamilyInstance>()
                .Where(x => x.Symbol?.FamilyName == familyName)
                .Select(x => (owner: x.get_Parameter(FpOwnerId.GUID)?.AsString(), instance: x))
                .Where(x => !string.IsNullOrWhiteSpace(x.owner))
                .GroupBy(x => x.owner)
                .ToDictionary(x => x.Key, x => x.Select(y => y.instance).ToList());
        }
    }
}
