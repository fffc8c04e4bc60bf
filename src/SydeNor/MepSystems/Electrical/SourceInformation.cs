using System.Collections.Generic;
using System.Linq;
using SydeNor.MepSystems.FeederSchedule;
using SydeNor.MepSystems.Model;

namespace SydeNor.MepSystems.Electrical
{
    /// <summary>
    /// Container of information about a Connector.
    /// </summary>
    public class SourceInformationConnector : SourceInformationBase
    {
        /// <summary>
        /// The record's index in the Excel Data Base.
        /// </summary>
        public string RunID { get; set; }

        /// <summary>
        /// The total length in Feet of the conduit run.
        /// </summary>
        public double TotalLength { get; set; }
        /// <summary>
        /// The total number of degrees of change in direction of the pathway.
        /// </summary>
        public double TotalBendAngle { get; set; }
        /// <summary>
        /// The maximum number of degrees of change in direction of the segments comprising the pathway.
        /// </summary>
        public double MaximumBendAngle { get; set; }

        /// <summary>
        /// From Equipment. The label for the equipment.
        /// </summary>
        public string FromName { get; set; }
        /// <summary>
        /// From Equipment. The location for the Feeder Run.
        /// </summary>
        public string FromLocation { get; set; }
        /// <summary>
        /// To Equipment. The label for the equipment.
        /// </summary>
        public string ToName { get; set; }
        /// <summary>
        /// To Equipment. The location for the Feeder Run.
        /// </summary>
        public string ToLocation { get; set; }

        /// <summary>
        /// From Equipment. The size for the equipment.
        /// </summary>
        public string EquipmentSizeLabel { get; set; }
        /// <summary>
        /// From Equipment. The panel type the feeder is going to.
        /// </summary>
        public string PanelType { get; set; }
        /// <summary>
        /// From Equipment. The voltage the feeder is serving.
        /// </summary>
        public string Voltage { get; set; }
        /// <summary>
        /// From Equipment. The available fault current at the panel.
        /// </summary>
        public string PanelAicRating { get; set; }
        /// <summary>
        /// From Equipment. The panel that is serving the equipment.
        /// </summary>
        public string PanelFeedLocation { get; set; }

        /// <summary>
        /// From Equipment. The identifying Tag for the Feeder Run.
        /// </summary>
        public string FeederTag { get; set; }
        /// <summary>
        /// From Equipment. The number of sets of conduit that will be used to carry the wires and, if needed, the transient current for the feeder.
        /// </summary>
        public int FeederSets { get; set; }

        /// <summary>
        /// The type of Carrier to use for the run of feeder conduit
        /// </summary>
        public CarrierType CarrierType { get; set; }
        /// <summary>
        /// With the CarrierType, the size required for the conduit to carry the feeder wires and transient current.
        /// </summary>
        public double CarrierSize { get; set; }
        /// <summary>
        /// With the CarrierType and CarrierSize, describes the full type and size of the conduit required.
        /// </summary>
        public string CarrierTypeString { get; set; }

        /// <summary>
        /// From Equipment. In the Wire Database, the database holding the wire data used for the feeder.
        /// </summary>
        public string WireDatabaseLabel { get; set; }
        /// <summary>
        /// The specified total quantity of wires for the fewwder run.
        /// </summary>
        public int WireQuantity { get; set; }
        /// <summary>
        /// Unimplemented Feature.
        /// The size (in WireWorks, gauge) of wires in the conduit.
        /// In Databases that allow a single feeder to contain both phase and neutral conductors:  The size of the phase and neutral conductors.
        /// </summary>
        public string WireSizeLabel { get; set; }
        /// <summary>
        /// Unimplemented Feature.
        /// In Databases that allow a single feeder to contain both phase and neutral conductors:  The type of the material, copper or aluminum, for the phase and neutral conductors.
        /// </summary>
        public string WireType { get; set; }
        /// <summary>
        /// Unimplemented Feature.
        /// In Databases that allow a single feeder to contain both phase and neutral conductors:  The type of insulation on the phase and neutral conductors.
        /// </summary>
        public string WireInsulation { get; set; }
        /// <summary>
        /// From Equipment. The total number of phase conductors of wires between the From and To locations.
        /// </summary>
        public int PhaseWireQuantity { get; set; }
        /// <summary>
        /// From Equipment, accessible from the PhaseWireSize property. The size of the wires for the Phase wires.
        /// </summary>
        public string PhaseWireSizeLabel { get; set; }
        /// <summary>
        /// From Equipment, accessible from the PhaseWireType property.  The type of the material, copper or aluminum, for the Phase wires.
        /// </summary>
        public string PhaseWireType { get; set; }
        /// <summary>
        /// From Equipment, accessible from the PhaseWireInsulation property.  The type of insulation on the Phase wires.
        /// </summary>
        public string PhaseWireInsulation { get; set; }
        /// <summary>
        /// From Equipment. The total number of neutral conductors of wires between the From and To locations.
        /// </summary>
        public int NeutralWireQuantity { get; set; }
        /// <summary>
        /// From Equipment, accessible from the NeutralWireSize property. The size of the wires for the Neutral wires.
        /// </summary>
        public string NeutralWireSizeLabel { get; set; }
        /// <summary>
        /// From Equipment, accessible from the NeutralWireType property.  The type of the material, copper or aluminum, for the Neutral wires.
        /// </summary>
        public string NeutralWireType { get; set; }
        /// <summary>
        /// From Equipment, accessible from the NeutralWireInsulation property.  The type of insulation on the Neutral wires.
        /// </summary>
        public string NeutralWireInsulation { get; set; }
        /// <summary>
        /// From Equipment. The total number of ground conductors of wires between the From and To locations.
        /// </summary>
        public int GroundQuantity { get; set; }
        /// <summary>
        /// From Equipment, accessible from the GroundSize property. The size of the wires for the Ground wires.
        /// </summary>
        public string GroundSizeLabel { get; set; }
        /// <summary>
        /// From Equipment, accessible from the GroundType property.  The type of the material, copper or aluminum, for the Ground wires.
        /// </summary>
        public string GroundType { get; set; }
        /// <summary>
        /// From Equipment, accessible from the GroundInsulation property.  The type of insulation on the Ground wires.
        /// </summary>
        public string GroundInsulation { get; set; }

        /// <summary>
        /// From Equipment. The installation type specified for the feeder.
        /// </summary>
        public string InstallationType { get; set; }

        /// <summary>
        /// One custom or service developer-specific field per column, up to nine available.
        /// </summary>
        public string Custom1 { get; set; }
        /// <summary>
        /// One custom or service developer-specific field per column, up to nine available.
        /// </summary>
        public string Custom2 { get; set; }
        /// <summary>
        /// One custom or service developer-specific field per column, up to nine available.
        /// </summary>
        public string Custom3 { get; set; }
        /// <summary>
        /// One custom or service developer-specific field per column, up to nine available.
        /// </summary>
        public string Custom4 { get; set; }
        /// <summary>
        /// One custom or service developer-specific field per column, up to nine available.
        /// </summary>
        public string Custom5 { get; set; }
        /// <summary>
        /// One custom or service developer-specific field per column, up to nine available.
        /// </summary>
        public string Custom6 { get; set; }
        /// <summary>
        /// One custom or service developer-specific field per column, up to nine available.
        /// </summary>
        public string Custom7 { get; set; }
        /// <summary>
        /// One custom or service developer-specific field per column, up to nine available.
        /// </summary>
        public string Custom8 { get; set; }
        /// <summary>
        /// One custom or service developer-specific field per column, up to nine available.
        /// </summary>
        public string Custom9 { get; set; }

        /// <summary>
        /// Unimplemented Feature.
        /// </summary>
        public List<SourceInformationConnectorWire> Wires { get; private set; }

        /// <summary>
        /// Set by the record constructor when Wires[1] is not the ground entry.
        /// </summary>
        private bool secondWireIsNotGround;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public SourceInformationConnector() : this(null)
        {
            
        }

        /// <summary>
        /// Constructor that allows association with the Connector that owns the Source Information.
        /// </summary>
        /// <param name="owner"></param>
        public SourceInformationConnector(EquipmentConnector owner)
        {
            // Owner may be null here, since the default constructor passes null; the length
            // methods and Status cast Owner and dereference it, so those calls need an owner set
            // first.
            Owner = owner;
            WireQuantity = 0;
            GroundQuantity = 0;
            // The list is empty here, so TotalWireLength takes its final branch: WireQuantity, or
            // the first Excel record's quantity, or 1.
            Wires = new List<SourceInformationConnectorWire>();
        }

        /// <summary>
        /// Constructor that fills in the object's data fields from specified sources.
        /// </summary>
        /// <param name="owner">The Connector that Source Information about is being stored for.</param>
        /// <param name="r">The row record of an Excel sheet.</param>
        /// <param name="fromName">The name of the Equipment the feeder is starting from.</param>
        /// <param name="toName">The name of the Equipment the feeder is going to.</param>
        public SourceInformationConnector(EquipmentConnector owner, Record r, string fromName, string toName)
        {
            Owner = owner;
            this.RunID = r.RunID;
            this.FromName = fromName;
            this.FromLocation = r.OriginLocation;
            this.ToName = toName;
            this.ToLocation = r.DestinationLocation;
            this.EquipmentSizeLabel = r.EquipmentSizeLabel;
            this.PanelAicRating = r.PanelAicRating;
            this.PanelFeedLocation = r.PanelFeedLocation;
            this.PanelType = r.PanelType;
            this.Voltage = r.Voltage;
            this.CarrierSize = r.CarrierSize;
            this.CarrierType = r.CarrierType;
            this.CarrierTypeString = r.CarrierTypeString;
            this.FeederSets = r.FeederSets;
            this.FeederTag = r.FeederTag;
            this.WireDatabaseLabel = r.WireDatabaseLabel;
            this.WireQuantity = r.WireQuantity;
            // Empty strings stand in for missing wire columns. GetRecordByWireData returns null on
            // any empty argument, so an unfilled wire group adds no entry to Wires.
            this.WireSizeLabel = r.WireSizeLabel ?? string.Empty;
            this.WireType = r.WireType ?? string.Empty;
            this.WireInsulation = r.WireInsulation ?? string.Empty;
            this.PhaseWireQuantity = r.PhaseWireQuantity;
            this.PhaseWireSizeLabel = r.PhaseWireSizeLabel ?? string.Empty;
            this.PhaseWireType = r.PhaseWireType ?? string.Empty;
            this.PhaseWireInsulation = r.PhaseWireInsulation ?? string.Empty;
            this.NeutralWireQuantity = r.NeutralWireQuantity;
            this.NeutralWireSizeLabel = r.NeutralWireSizeLabel ?? string.Empty;
            this.NeutralWireType = r.NeutralWireType ?? string.Empty;
            this.NeutralWireInsulation = r.NeutralWireInsulation ?? string.Empty;
            this.GroundQuantity = r.GroundQuantity;
            this.GroundSizeLabel = r.GroundSizeLabel ?? string.Empty;
            this.GroundType = r.GroundType ?? string.Empty;
            this.GroundInsulation = r.GroundInsulation ?? string.Empty;
            this.InstallationType = r.InstallationType;
            this.Custom1 = r.Custom1;
            this.Custom2 = r.Custom2;
            this.Custom3 = r.Custom3;
            this.Custom4 = r.Custom4;
            this.Custom5 = r.Custom5;
            this.Custom6 = r.Custom6;
            this.Custom7 = r.Custom7;
            this.Custom8 = r.Custom8;
            this.Custom9 = r.Custom9;
            this.SourceType = SourceType.Excel;
            this.SourceDocumentIndex = r.SourceDocumentIndex;
            // The row's RecordIndex is kept as the single unique id of this Excel-sourced record.
            this.UniqueIds = new List<string> { r.RecordIndex };
            this.Wires = new List<SourceInformationConnectorWire>();

            // Add wire lines
            WireRecord wr = WireDatabase.GetRecordByWireData(WireDatabaseLabel, WireType, WireSizeLabel, WireInsulation);
            if (wr != null)
            {
                // Reel tension is not known from the schedule row, so it is stored as 0.
                Wires.Add(new SourceInformationConnectorWire(wr, WireQuantity, 0));
            }
            // Only found records are added, so with two entries Wires[1] is the ground only when
            // exactly the general-wire and ground lookups both succeed. Any other pair of hits
            // puts a different wire at that index.
            wr = WireDatabase.GetRecordByWireData(WireDatabaseLabel, GroundType, GroundSizeLabel, GroundInsulation);
            if (wr != null)
            {
                Wires.Add(new SourceInformationConnectorWire(wr, GroundQuantity, 0));
            }
            secondWireIsNotGround = Wires.Count != 2;
            wr = WireDatabase.GetRecordByWireData(WireDatabaseLabel, PhaseWireType, PhaseWireSizeLabel, PhaseWireInsulation);
            if (wr != null)
            {
                Wires.Add(new SourceInformationConnectorWire(wr, PhaseWireQuantity, 0));
            }
            wr = WireDatabase.GetRecordByWireData(WireDatabaseLabel, NeutralWireType, NeutralWireSizeLabel, NeutralWireInsulation);
            if (wr != null)
            {
                Wires.Add(new SourceInformationConnectorWire(wr, NeutralWireQuantity, 0));
            }
        }

        /// <summary>
        /// Calculates the total wire length for a feeder conduit run as specified by this SourceInformation.
        /// </summary>
        /// <param name="bForOneWireOnly">if true, calculates only for 1 wire length, else multiplies by wire quantity.</param>
        /// <returns>The total wire length (at least cable length)</returns>
        public double TotalWireLength(bool bForOneWireOnly = false)
        {
            // Make sure the Connector has assigned From and To names - trace them if not.
            string from, to;
            ((Owner as EquipmentConnector)).ValidateSicFromAndToNames(this, out from, out to);
            // Get the cable from and to data from all matching ConductorRun Connections.
            double totalWireMakeupLength = (Owner as EquipmentConnector).GetTotalWireMakeupLength(from, to);
            double totalLength = 0.0;
            if (bForOneWireOnly)
            {
                // Quantity is ignored here, so the result is one run length plus makeup.
                totalLength = TotalLength + totalWireMakeupLength;
            }
            else if (Wires.Count == 2 && !secondWireIsNotGround) // Legacy<2> implementation using wire and ground data
            {
                // Only Wires[0] counts here; the second entry is billed by TotalGroundLength, so
                // the two are not added together.
                totalLength += (TotalLength + totalWireMakeupLength) * Wires[0].Quantity;
            }
            else if (Wires.Count > 0) // Wires count of more than 2, or 2 without a ground second - Unimplemented feature
            {
                foreach (SourceInformationConnectorWire wire in Wires)
                {
                    // Every entry, ground included, is multiplied by its own quantity and summed.
                    // For example, quantities 3, 1 and 1 on a 110 ft total give 550 ft.
                    totalLength += (TotalLength + totalWireMakeupLength) * wire.Quantity;
                }
            }
            else // Legacy<1> implemenation using the other direction, pulling WireQuantity from the other source information
            {
                SourceInformationConnector first = null;
                // The fallback to the Excel record applies only to Revit-sourced information.
                // Excel-sourced information relies on its own WireQuantity.
                if (SourceType == SourceType.Revit)
                {
                    if (Owner != null)
                    {
                        if (Owner.ExcelSourceInformation.FirstOrDefault() != null)
                        {
                            first = Owner.ExcelSourceInformation.FirstOrDefault() as SourceInformationConnector;
                        }
                    }
                }
                int nWQ = WireQuantity;
                // The borrowed quantity is used only when this record has none and the Excel
                // record has a positive one.
                if(nWQ == 0 && first != null && first.WireQuantity > 0)
                {
                    nWQ = first.WireQuantity;
                }

                // If the total wire quantity is zero, set it as one wire since no more wires than that one are likely.
                if (nWQ == 0)
                {
                    // The result is never zero for a non-zero length, which is why the return is
                    // described as at least the cable length.
                    nWQ = 1;
                }
                totalLength = (TotalLength + totalWireMakeupLength) * nWQ;
            }
            return totalLength;
        }

        /// <summary>
        /// Calculates the total ground length for a feeder conduit run as specified by this SourceInformation.
        /// </summary>
        /// <returns>The total ground conductor length</returns>
        public double TotalGroundLength()
        {
            // Make sure the Connector has assigned From and To names - trace them if not.
            string from, to;
            (Owner as EquipmentConnector).ValidateSicFromAndToNames(this, out from, out to);
            // Get the cable from and to data from all matching ConductorRun Connections.
            double totalWireMakeupLength = (Owner as EquipmentConnector).GetTotalWireMakeupLength(from, to);
            double totalLength = 0.0;
            // The index-1 rule depends on the order of lookups in the record constructor.
            if (Wires.Count == 2 && !secondWireIsNotGround) // Legacy<2> implementation using wire and ground data
            {
                totalLength += (TotalLength + totalWireMakeupLength) * Wires[1].Quantity;
            }
            else // Legacy<1> implemenation using the other direction, pulling WireQuantity from the other source information
            {
                SourceInformationConnector first = null;
                if (SourceType == SourceType.Revit)
                {
                    if (Owner != null)
                    {
                        if (Owner.ExcelSourceInformation.FirstOrDefault() != null)
                        {
                            first = Owner.ExcelSourceInformation.FirstOrDefault() as SourceInformationConnector;
                        }
                    }
                }
                // Unlike the wire count, no minimum of 1 is applied here, so a ground quantity of
                // 0 on both sources gives a total of 0.
                int nGQ = GroundQuantity;
                if (nGQ == 0 && first != null && first.GroundQuantity > 0)
                {
                    nGQ = first.GroundQuantity;
                }

                totalLength = (TotalLength + totalWireMakeupLength) * nGQ;
            }
            return totalLength;
        }

        /// <summary>
        /// The same as EquipmentConnector.Status, left in for WinForms UI databinding compatibility.
        /// </summary>
        public string Status
        {
            get { return ((Owner as EquipmentConnector)).Status; }
        }

        /// <summary>
        /// Returns a string showing the information of the Source Information of an EquipmentConnector and its matching Source, to see whether it is Found or Not in
        /// the current Docment.
        /// </summary>
        public string StatusForTooltip
        {
            get
            {
                // An owner that is not an EquipmentConnector, or a source type other than Excel or
                // Revit, yields an empty string.
                string s = "";
                EquipmentConnector conn = Owner as EquipmentConnector;
                if (conn != null)
                {
                    switch (SourceType)
                    {
                        case SourceType.Excel:
                            // A match is by RunID on the opposite source list. The cast assumes
                            // every entry there is a SourceInformationConnector, otherwise the
                            // lambda throws on null.
                            SourceInformationBase r = conn.RevitSourceInformation.FirstOrDefault(x => (x as SourceInformationConnector).RunID == RunID);
                            SourceInformationConnector revit = r as SourceInformationConnector;
                            if (revit != null)
                            {
                                s = "Found";
                            }
                            else
                            {
                                s = "Not in Revit";
                            }
                            break;
                        case SourceType.Revit:
                            SourceInformationBase e = conn.ExcelSourceInformation.FirstOrDefault(x => (x as SourceInformationConnector).RunID == RunID);
                            SourceInformationConnector excel = e as SourceInformationConnector;
                            if (excel != null)
                            {
                                s = "Found";
                            }
                            else
                            {
                                s = "Not in Excel";
                            }
                            break;
                    }
                }
                return s;
            }
        }
    }

    /// <summary>
    /// Unimplemented Feature.
    /// </summary>
    public class SourceInformationConnectorWire : IWire
    {
        public SourceInformationConnectorWire()
        {
            this.Database = string.Empty;
            this.Gauge = string.Empty;
            this.ID = string.Empty;
            this.Insulation = string.Empty;
            this.Material = string.Empty;
            this.Quantity = 0;
            this.ReelTension = 0.0;
            this.WireType = WireType.Wire;
        }
        public SourceInformationConnectorWire(IWire wire)
        {
            this.Database = wire.Database;
            this.Gauge = wire.Gauge;
            this.ID = wire.ID;
            this.Insulation = wire.Insulation;
            this.Material = wire.Material;
            this.Quantity = wire.Quantity;
            this.ReelTension = wire.ReelTension;
            this.WireType = wire.WireType;
        }
        /// <summary>
        /// Quantity and reel tension come from the caller, not the record, so one WireRecord can
        /// back several entries with different counts.
        /// </summary>
        public SourceInformationConnectorWire(WireRecord wire, int quantity, double reelTension)
        {
            this.Database = wire.Database;
            this.Gauge = wire.Gauge;
            this.ID = wire.ID;
            this.Insulation = wire.Insulation;
            this.Material = wire.Material;
            this.Quantity = quantity;
            this.ReelTension = reelTension;
            this.WireType = wire.WireType;
        }
        public string Database { get; set; }
        public string Gauge { get; set; }
        public string ID { get; set; }
        public string Insulation { get; set; }
        public string Material { get; set; }
        public int Quantity { get; set; }
        public double ReelTension { get; set; }
        public WireType WireType { get; set; }
    }

    /// <summary>
    /// Unimplemented Feature.
    /// </summary>
    public class SourceInformationNode : SourceInformationBase
    {
        /// <summary>
        /// Unimplemented Feature.
        /// </summary>
        public string ElementId { get; set; }
        /// <summary>
        /// Unimplemented Feature.
        /// </summary>
        public bool IsSpliced { get; set; }
        
        /// <summary>
        /// From Equipment. The size for the equipment.
        /// </summary>
        public string EquipmentSizeLabel { get; set; }
        /// <summary>
        /// From Equipment. The panel type the feeder is going to.
        /// </summary>
        public string PanelType { get; set; }
        /// <summary>
        /// From Equipment. The voltage the feeder is serving.
        /// </summary>
        public string Voltage { get; set; }
        /// <summary>
        /// From Equipment. The available fault current at the panel.
        /// </summary>
        public string PanelAicRating { get; set; }
        /// <summary>
        /// From Equipment. The panel that is serving the equipment.
        /// </summary>
        public string PanelFeedLocation { get; set; }

        /// <summary>
        /// Unimplemented Feature.
        /// </summary>
        public double TotalWireMakeupLength { get; set; }

        /// <summary>
        /// Default constructor.
        /// </summary>
        public SourceInformationNode() : this(null)
        {
            // The chained constructor already sets IsSpliced, so this repeat has no further
            // effect.
            this.IsSpliced = true;
        }

        /// <summary>
        /// Contructor permitting the reference to the instance of EquipmentNode the object will be holding information for.
        /// </summary>
        /// <param name="node">The EquipmentNode the object will be holding information for.</param>
        public SourceInformationNode(EquipmentNode node)
        {
            Owner = node;
            // The default makeup length is 10, which matches the worked length examples above.
            this.TotalWireMakeupLength = 10;
            this.IsSpliced = true;
        }
    }
}
