/*
 * Turns a project's equipment connectors into flat wire-length report rows for export. For each
 * connector, every source information connector becomes either one row per branching wire, or one
 * conductor row plus an optional ground row. Endpoints found in the junction-box dictionary are
 * relabeled with the box's element id and carry its splice flag. The rows of one connector are
 * then compacted by merging pairs that match in run and conductor specs and meet at an unspliced
 * junction box. Merged rows sum their lengths and counts and reroute the shared endpoint to the
 * far end. Each connector's compacted rows are appended to a single list, which is returned.
 */
using System;
using System.Collections.Generic;
using SydeNor.MepSystems.Electrical;

namespace SydeNor.MepSystems.FeederSchedule
{
    //Helper class that converts feeder system data to report data to send to Excel
    public class WireLengthReportGenerator
    {
        /// <summary>
        /// The class has no fields, so one instance can serve any number of GenerateItems calls.
        /// </summary>
        public WireLengthReportGenerator()
        {

        }
        /*Convert the FeederSystemData to a list of WireResultItems that are ready to be exported.*/
        public IEnumerable<WireLengthReportItem> GenerateItems(Project project, Dictionary<string,JunctionBoxData> junctionBoxElementInfo)
        {
            // Collects rows across all connectors in the enumeration order of
            // project.AllEquipmentConnectors.Values.
            List<WireLengthReportItem> wireresultitems = new List<WireLengthReportItem>();

            // A 1-based count of connectors processed so far. Rows built from a connector without
            // branching wires and with a blank RunID use it as their Run. Rows built from
            // branching wires always take sic.RunID as it is.
            int workSheetQTY = 0;

            // Add all Feeder, Branch Circuit, and ITEM Systems
            foreach (EquipmentConnector ec in project.AllEquipmentConnectors.Values)
            {
                workSheetQTY = workSheetQTY + 1;

                // The source connectors that will be converted into result items (and wireresultitems)
                List<WireLengthReportItem> results = new List<WireLengthReportItem>();

                foreach (SourceInformationConnector sic in ec.RevitSourceInformation)
                {
                    string from;
                    string to;

                    // Produces the endpoint names. The raw names are still used for the Owner
                    // lookups of connector count and makeup length below, even when the labels are
                    // replaced by junction-box element ids.
                    ec.ValidateSicFromAndToNames(sic, out from, out to);

                    string fromLabel = from;
                    string toLabel = to;
                    // Endpoints that are not recognized junction boxes default to spliced and
                    // not-a-box. The merge test requires an unspliced junction box, so such
                    // endpoints can never be merge points.
                    bool isFromSpliced = true;
                    bool isToSpliced = true;
                    bool isJBoxFrom = false;
                    bool isJBoxTo = false;

                    // A name is relabeled only if it both looks like a junction-box name and has
                    // an entry in the dictionary; otherwise the name is kept and the endpoint is
                    // treated as a plain endpoint.
                    if (Project.IsJBoxName(from) && junctionBoxElementInfo.ContainsKey(from))
                    {
                        fromLabel = junctionBoxElementInfo[from].ElementId;
                        isFromSpliced = junctionBoxElementInfo[from].IsSpliced;
                        isJBoxFrom = true;
                    }

                    if (Project.IsJBoxName(to) && junctionBoxElementInfo.ContainsKey(to))
                    {
                        toLabel = junctionBoxElementInfo[to].ElementId;
                        isToSpliced = junctionBoxElementInfo[to].IsSpliced;
                        isJBoxTo = true;
                    }

                    //Handle branching wires:
                    bool hasBranchingWires = sic.Wires.Count > 0;
                    // If wire entries exist, each one becomes its own row and the connector-level
                    // wire, ground and run-fallback fields are not used.
                    if (hasBranchingWires)
                    {
                        // Position within sic.Wires. Only the entry at index 1 is flagged as
                        // ground, so three wires give "No", "Yes", "No".
                        int i = 0;
                        
                        foreach (SourceInformationConnectorWire sicw in sic.Wires)
                        {
                            // Couplings apply to conduit only and equal floor((length-0.001)/10),
                            // so exact multiples of 10 do not add one: 10 gives 0, 10.5 gives 1,
                            // 25 gives 2 and 30 gives 2. WireLength adds the makeup length between
                            // the two raw endpoint names. TotalWireLength multiplies that by the
                            // quantity: a length of 100 with 6 of makeup and 3 wires gives 106 and
                            // 318.
                            results.Add(new WireLengthReportItem()
                            {
                                Run = sic.RunID,
                                Carrier = sic.CarrierType.ToString(),
                                Type = sic.CarrierTypeString,
                                Length = sic.TotalLength,
                                Size = sic.CarrierSize,
                                From = fromLabel,
                                To = toLabel,
                                Couplings = sic.CarrierType == CarrierType.Conduit ? Convert.ToInt32(Math.Floor((sic.TotalLength - 0.001) / 10)) : 0,
                                Connectors = ec.Owner.GetTotalConnectors(from, to),
                                //the wire length and wire quantities are adjusted by the total wire makeup length for this SIC
                                WireLength = sic.TotalLength + ec.Owner.GetTotalWireMakeupLength(from, to), //we do NOT want to multiply wire length by the number of conductors
                                WireMaterial = sicw.Material,
                                WireInsulation = sicw.Insulation,
                                WireSize = sicw.Gauge,
                                WireQuantity = sicw.Quantity, //cant find a use for preserving the "Sets"
                                WireDatabase = sicw.Database,
                                WireType = sicw.WireType.ToString(),
                                TotalWireLength = (sic.TotalLength + ec.Owner.GetTotalWireMakeupLength(from, to))* (sicw.Quantity),
                                Ground = i == 1 ? "Yes" : "No", //i==1 is the second wire in the same branch set. We are using that to determine ground conductors
                                Status = ec.Status, //we will track per system, not per branch wire
                                IsSplicedFrom = isFromSpliced,
                                IsSplicedTo = isToSpliced,
                                IsJBoxFrom = isJBoxFrom,
                                IsJBoxTo = isJBoxTo,
                                JunctionsVisited = ""
                            });

                            // Advances the index that decides which branch wire is flagged as
                            // ground.
                            i++;
                        }
                    } else
                    {
                        // Builds a single conductor row from the connector's own wire fields, with
                        // the same coupling and length arithmetic as the branching case.
                        results.Add(new WireLengthReportItem()
                        {
                            Run = string.IsNullOrWhiteSpace(sic.RunID) ? workSheetQTY.ToString() : sic.RunID,
                            Carrier = sic.CarrierType.ToString(),
                            Type = sic.CarrierTypeString,
                            Length = sic.TotalLength,
                            Size = sic.CarrierSize,
                            From = fromLabel,
                            To = toLabel,
                            Couplings = sic.CarrierType == CarrierType.Conduit ? Convert.ToInt32(Math.Floor((sic.TotalLength - 0.001) / 10)) : 0,
                            Connectors = ec.Owner.GetTotalConnectors(from, to),
                            //the wire length and wire quantities are adjusted by the total wire makeup length for this SIC
                            WireLength = sic.TotalLength + ec.Owner.GetTotalWireMakeupLength(from, to), //we do NOT want to multiply wire length by the number of conductors
                            WireMaterial = sic.WireType,
                            WireInsulation = sic.WireInsulation,
                            WireSize = sic.WireSizeLabel,
                            WireQuantity = sic.WireQuantity, //cant find a use for preserving the "Sets"
                            WireDatabase = sic.WireDatabaseLabel,
                            WireType = sic.WireType.ToString(),
                            TotalWireLength = (sic.TotalLength + ec.Owner.GetTotalWireMakeupLength(from, to)) * (sic.WireQuantity),
                            Ground = "No",
                            Status = ec.Status, //we will track per system, not per branch wire
                            IsSplicedFrom = isFromSpliced,
                            IsSplicedTo = isToSpliced,
                            IsJBoxFrom = isJBoxFrom,
                            IsJBoxTo = isJBoxTo,
                            JunctionsVisited = ""
                        });
                        //If this conductor also has ground wire(s):
                        if (!string.IsNullOrEmpty(sic.GroundSizeLabel) && sic.GroundQuantity > 0)
                        {
                            // Added only when a ground size label is present and the ground
                            // quantity is positive. It shares the conductor row's lengths and
                            // couplings. It takes its material, insulation, size and quantity from
                            // the ground fields, but its database label and WireType from the
                            // conductor fields.
                            results.Add(new WireLengthReportItem()
                            {
                                Run = string.IsNullOrWhiteSpace(sic.RunID) ? workSheetQTY.ToString() : sic.RunID,
                                Carrier = sic.CarrierType.ToString(),
                                Type = sic.CarrierTypeString,
                                Length = sic.TotalLength,
                                Size = sic.CarrierSize,
                                From = fromLabel,
                                To = toLabel,
                                Couplings = sic.CarrierType == CarrierType.Conduit ? Convert.ToInt32(Math.Floor((sic.TotalLength - 0.001) / 10)) : 0,
                                Connectors = ec.Owner.GetTotalConnectors(from, to),
                                //the wire length and wire quantities are adjusted by the total wire makeup length for this SIC
                                WireLength = sic.TotalLength + ec.Owner.GetTotalWireMakeupLength(from, to), //we do NOT want to multiply wire length by the number of conductors
                                WireMaterial = sic.GroundType,
                                WireInsulation = sic.GroundInsulation,
                                WireSize = sic.GroundSizeLabel,
                                WireQuantity = sic.GroundQuantity, //cant find a use for preserving the "Sets"
                                WireDatabase = sic.WireDatabaseLabel,
                                WireType = sic.WireType.ToString(),
                                TotalWireLength = (sic.TotalLength + ec.Owner.GetTotalWireMakeupLength(from, to)) * (sic.GroundQuantity),
                                Ground = "Yes",
                                Status = ec.Status, //we will track per system, not per branch wire
                                IsSplicedFrom = isFromSpliced,
                                IsSplicedTo = isToSpliced,
                                IsJBoxFrom = isJBoxFrom,
                                IsJBoxTo = isJBoxTo,
                                JunctionsVisited = ""
                            });
                        }
                    }
                }

                //Simplify the worksheetresultsitems for any duplicate wire lengths split by splices/junction boxes
                for (int i=0; i < results.Count-1; i++)
                {
                    // Compares row i with every later row. Row i stays in place and absorbs
                    // matches, so after its endpoint is rerouted it can match a further row and
                    // chain through several junctions.
                    for (int j=i+1; j < results.Count; j++)
                    {
                        if (WiresAreCompatibleAndConnectedAtJunction(results[i], results[j], out string junctionName, out string destinationName))
                        {
                            // results[j] is the source folded into results[i]. Removing j and
                            // stepping j back re-examines the row that shifted into slot j. The
                            // outer bound results.Count-1 is re-read each pass, so removals
                            // shorten the scan.
                            CombineWireResultItems(results[j], results[i], junctionName, destinationName);
                            results.RemoveAt(j);
                            j--;
                        }
                    }
                }

                // Merging happens only within one connector's rows, never across connectors.
                wireresultitems.AddRange(results);
            }

            return wireresultitems;
        }

        /// <summary>
        /// Two rows are compatible when run, ground flag, wire size, material, insulation and
        /// quantity all match. They must also share an endpoint label that both rows mark as an
        /// unspliced junction box, in any of the four From/To pairings. The junction and
        /// destination are then taken by checking name equality in the order From/From, From/To,
        /// To/From, To/To. The destination is always item2's opposite end. Example: item1 A→J and
        /// item2 J→B give junction J and destination B.
        /// </summary>
        private bool WiresAreCompatibleAndConnectedAtJunction(WireLengthReportItem item1, WireLengthReportItem item2, out string junctionName, out string destinationName)
        {
            junctionName = string.Empty;
            destinationName = string.Empty;
            if (item1.Run == item2.Run &&
                item1.Ground == item2.Ground &&
                item1.WireSize == item2.WireSize &&
                item1.WireMaterial == item2.WireMaterial &&
                item1.WireInsulation == item2.WireInsulation &&
                item1.WireQuantity == item2.WireQuantity &&
                ( (!item1.IsSplicedFrom && item1.IsJBoxFrom && item1.From == item2.From && item2.IsJBoxFrom && !item2.IsSplicedFrom) || //Wire-Source-Junction * Junction-Source-Wire
                (!item1.IsSplicedFrom && item1.IsJBoxFrom && item1.From == item2.To && item2.IsJBoxTo && !item2.IsSplicedTo) || //Wire-Source-Junction * Wire-Destination-Junction
                (!item1.IsSplicedTo && item1.IsJBoxTo && item1.To == item2.From && item2.IsJBoxFrom && !item2.IsSplicedFrom) || //Wire-Destination-Junction * Junction-Source-Wire
                (!item1.IsSplicedTo && item1.IsJBoxTo && item1.To == item2.To && item2.IsJBoxTo && !item2.IsSplicedTo))) //Wire-Destination-Junction * Wire-Destination-Junction
            {
                if (item1.From == item2.From)
                {
                    junctionName = item2.From;
                    destinationName = item2.To;
                }
                else if (item1.From == item2.To)
                {
                    junctionName = item2.To;
                    destinationName = item2.From;
                }
                else if (item1.To == item2.From)
                {
                    junctionName = item2.From;
                    destinationName = item2.To;
                }
                else if (item1.To == item2.To)
                {
                    junctionName = item2.To;
                    destinationName = item2.From;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Adds the source's connectors, couplings, carrier length, wire length and total wire
        /// length into the destination. A destination whose status starts with "Valid" takes the
        /// source's status when the source's does not, so a non-valid status survives the merge.
        /// Junction labels are appended comma-separated in merge order. Whichever destination
        /// endpoint equals the junction is replaced by the destination name, checking From first.
        /// The destination's junction and splice flags are left unchanged.
        /// </summary>
        private void CombineWireResultItems(WireLengthReportItem itemSource, WireLengthReportItem itemDestination, string junctionName, string destinationName)
        {
            itemDestination.Connectors += itemSource.Connectors;
            itemDestination.Couplings += itemSource.Couplings;
            itemDestination.Length += itemSource.Length;
            itemDestination.TotalWireLength += itemSource.TotalWireLength;
            itemDestination.WireLength += itemSource.WireLength;
            if (itemDestination.Status.StartsWith("Valid") && !itemSource.Status.StartsWith("Valid"))
            {
                itemDestination.Status = itemSource.Status;
            }
            if (!string.IsNullOrEmpty(itemDestination.JunctionsVisited))
            {
                itemDestination.JunctionsVisited += ", ";
            }
            itemDestination.JunctionsVisited += junctionName;
            if (itemDestination.From == junctionName)
            {
                itemDestination.From = destinationName;
            }
            else if (itemDestination.To == junctionName)
            {
                itemDestination.To = destinationName;
            }
        }
    }

    //Results object that contains all of the parameter values that need to be exported to Excel:
    public class WireLengthReportItem
    {
        /// <summary>
        /// RunID, or the connector count as text when a non-branching row has no RunID; rows merge
        /// only when this matches exactly.
        /// </summary>
        public string Run { get; set; }
        public string From { get; set; }
        public string To { get; set; }
        public string Carrier { get; set; }
        /// <summary>
        /// Carrier size copied from the source information connector.
        /// </summary>
        public double Size { get; set; }
        public string Type { get; set; }
        /// <summary>
        /// Carrier run length; after merges it is the sum over all joined segments.
        /// </summary>
        public double Length { get; set; }
        /// <summary>
        /// Non-zero only for conduit carriers; summed on merge.
        /// </summary>
        public int Couplings { get; set; }
        /// <summary>
        /// Connector count from the project owner for the raw endpoint pair; summed on merge.
        /// </summary>
        public int Connectors { get; set; }
        /// <summary>
        /// Length of one conductor including makeup, not multiplied by quantity.
        /// </summary>
        public double WireLength { get; set; }
        public string WireMaterial { get; set; }
        public string WireInsulation { get; set; }
        /// <summary>
        /// Conductor count for this row; must match exactly for two rows to merge.
        /// </summary>
        public int WireQuantity { get; set; }
        public string WireSize { get; set; }
        public string WireDatabase { get; set; }
        public string WireType { get; set; }
        /// <summary>
        /// WireLength times WireQuantity when created; merges add the source's total rather than
        /// recomputing it.
        /// </summary>
        public double TotalWireLength { get; set; }
        /// <summary>
        /// The string "Yes" or "No"; compared as text when matching rows for a merge.
        /// </summary>
        public string Ground { get; set; }
        /// <summary>
        /// The connector's status; a value starting with "Valid" is replaced by a non-valid status
        /// on merge.
        /// </summary>
        public string Status { get; set; }
        /// <summary>
        /// True only when the From endpoint was found in the junction-box dictionary.
        /// </summary>
        public bool IsJBoxFrom { get; set; }
        public bool IsJBoxTo { get; set; }
        /// <summary>
        /// Defaults to true for endpoints that are not junction boxes, which excludes them from
        /// merging.
        /// </summary>
        public bool IsSplicedFrom { get; set; }
        public bool IsSplicedTo { get; set; }
        /// <summary>
        /// Comma-separated junction labels merged through; empty until the first merge.
        /// </summary>
        public string JunctionsVisited { get; set; }
    }
}
