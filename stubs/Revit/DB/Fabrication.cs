// Stand-in for the host's API (Revit): fabrication parts and configuration (no fabrication database is loaded here).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum ConnectorDomainType { Undefined, Hvac, Electrical, Piping, CableTrayConduit }

    public class FabricationConnectorInfo : APIObject
    {
        readonly Connector c;
        internal FabricationConnectorInfo(Connector c) { this.c = c; }
        public int BodyConnectorId => c.Id;
        public int DoubleWallConnectorId => -1;
        public bool IsBodyConnectorLocked => false;
        public bool IsValid() => true;
    }


    public class FabricationDimensionDefinition : APIObject
    {
        internal FabricationDimensionDefinition(string name) { Name = name; }
        public string Name { get; }
        public bool IsLocked => false;
    }

    /// <summary>A fabrication part: an element with connectors, named dimensions and the fabrication properties the model gives it.</summary>
    public class FabricationPart : Element, IConnectable
    {
        internal readonly Dictionary<string, double> dimensions = new Dictionary<string, double>();
        internal ConnectorManager connectors = null;
        public ConnectorManager ConnectorManager => connectors;
        public XYZ Origin => (Location as LocationPoint)?.Point ?? (Location as LocationCurve)?.Curve.GetEndPoint(0) ?? XYZ.Zero;
        public int ServiceId { get; set; } = -1;
        public string ServiceName { get; set; } = "";
        public string ServiceAbbreviation { get; set; } = "";
        public string ServiceType => "";
        public string SpoolName { get; set; } = "";
        public string ItemNumber { get; set; } = "";
        public int ItemCustomId { get; set; }
        public int CutType => 0;
        public int Material { get; set; }
        public double MaterialThickness { get; set; }
        public int InsulationSpecification { get; set; }
        /// <summary>
        /// HasInsulation and HasLining are always false in this stub, while Revit reports whether
        /// the part really carries insulation or a lining.
        /// </summary>
        public bool HasInsulation => false;
        public bool HasLining => false;
        public double Weight { get; set; }
        public string ProductCode { get; set; } = "";
        public string Alias { get; set; } = "";
        public string Vendor { get; set; } = "";
        public string VendorCode { get; set; } = "";
        public int PartStatus { get; set; }
        public string ProductInstallType => "";
        public int ValidationStatus => 0;
        public ConnectorDomainType DomainType { get { var d = connectors?.all.FirstOrDefault()?.Domain ?? Domain.DomainUndefined; return d == Domain.DomainHvac ? ConnectorDomainType.Hvac : d == Domain.DomainPiping ? ConnectorDomainType.Piping : d == Domain.DomainElectrical ? ConnectorDomainType.Electrical : d == Domain.DomainCableTrayConduit ? ConnectorDomainType.CableTrayConduit : ConnectorDomainType.Undefined; } }
        public double CenterlineLength => (Location as LocationCurve)?.Curve.Length ?? 0;
        public bool IsAStraight() => Location is LocationCurve;
        /// <summary>
        /// Always false here, so a part is never treated as a tap; Revit reports true for parts
        /// that are taps.
        /// </summary>
        public bool IsATap() => false;
        public bool IsAHanger() => Category?.BuiltInCategory == BuiltInCategory.OST_FabricationHangers;
        public bool IsStraight() => IsAStraight();
        public IList<FabricationDimensionDefinition> GetDimensions() => dimensions.Keys.Select(k => new FabricationDimensionDefinition(k)).ToList();
        public double GetDimensionValue(FabricationDimensionDefinition d) => dimensions.TryGetValue(d.Name, out var v) ? v : 0;
        public bool SetDimensionValue(FabricationDimensionDefinition d, double v) { Document.Changing(this); dimensions[d.Name] = v; return true; }
        public ISet<ElementId> GetPartAncillaryUsage() => new HashSet<ElementId>();
        /// <summary>
        /// The body is empty, so the tap stays where it is; Revit rotates a connected tap around
        /// its main part.
        /// </summary>
        public static void RotateConnectedTap(Document doc, FabricationPart tap, double angle, double rotationOffset) { }
        public static FabricationPart PlaceAsTap(Document doc, Connector tapConnector, Connector mainConnector, double distance, double rotation, double rotationOffset) =>
            throw new Autodesk.Revit.Exceptions.InvalidOperationException("Fabrication taps need a fabrication configuration, which this host has none of.");
        public static void ConnectAndCouple(Document doc, Connector a, Connector b) => a.ConnectTo(b);
        public static bool SaveAsFabricationJob(Document doc, ISet<ElementId> ids, string filename, Fabrication.FabricationSaveJobOptions options)
        {
            // Writes one line per fabrication part, holding its unique id and its item number
            // separated by a tab, and ignores the options; Revit writes a fabrication job file
            // instead.
            System.IO.File.WriteAllLines(filename, ids.Select(i => doc.GetElement(i)).OfType<FabricationPart>().Select(p => p.UniqueId + "\t" + p.ItemNumber));
            return true;
        }
        internal override double HalfSize() => 0.25;
    }

    /// <summary>The document's fabrication configuration: none is loaded in this host.</summary>
    public class FabricationConfiguration : APIObject
    {
        FabricationConfiguration() { }
        public static FabricationConfiguration GetFabricationConfiguration(Document doc) => null;
        public IList<FabricationService> GetAllLoadedServices() => new List<FabricationService>();
        public IList<FabricationService> GetAllServices() => new List<FabricationService>();
        public bool HasValidConfiguration() => false;
        public string GetFabricationConnectorGroup(int id) => "";
        public string GetFabricationConnectorName(int id) => "";
        public string GetMaterialName(int id) => "";
        public string GetInsulationSpecificationName(int id) => "";
        public string GetInsulationSpecificationGroup(int id) => "";
    }

    public class FabricationService : APIObject
    {
        public int ServiceId => -1;
        public string Name => "";
        public string Abbreviation => "";
        public int PaletteCount => 0;
    }
}

namespace Autodesk.Revit.DB.Fabrication
{
    public class FabricationSaveJobOptions : APIObject
    {
        public FabricationSaveJobOptions() { }
        public FabricationSaveJobOptions(bool includeCopyOfCostDatabase) { }
    }
}
