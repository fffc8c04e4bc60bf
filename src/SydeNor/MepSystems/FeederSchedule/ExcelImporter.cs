/*
 * Turns feeder schedule records into an electrical project graph. ImportFeederSchedule gets Record
 * objects from ReadFeederRecords and passes them to BuildProject. BuildProject creates a node for
 * each origin that no record names as its destination, then walks down from each of these roots,
 * creating destination nodes and the EquipmentConnectors between them. AllEquipmentNodes is keyed
 * by origin name for roots and by Record.DestinationKey for destinations, and BuildConnections
 * recurses only when a connector gains a new RunID, so repeated runs are not walked twice. Mapping
 * ties a Record field to a worksheet column and raises change notifications for binding, and
 * Record holds one parsed row.
 */
using BradeLia.Logging;
using SydeNor.MepSystems.Electrical;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;

namespace SydeNor.MepSystems.FeederSchedule
{
    /// <summary>
    /// Holds no fields, so each ImportFeederSchedule call builds an independent Project and one
    /// instance can serve several imports.
    /// </summary>
    public class ExcelImporter
    {
        public ExcelImporter()
        {
        }

        #region global methods

        //returns project based on connection source
        public Electrical.Project ImportFeederSchedule(ExcelImportConfiguration config, string filePath, bool useLegacySchematicAppearance, out string connectionErrors)
        {
            // A null configuration is rejected before any project is created, since config
            // supplies both the worksheet map and the project configuration.
            if (config == null)
            {
                throw new ArgumentNullException("config");
            }

            Electrical.Project project = new Electrical.Project();
            // Name is set to filePath because SetDocumentTimeStamp finds this document by
            // comparing Name with filePath; with any other name its First call would throw.
            Electrical.SourceDocument sourceDocument = new Electrical.SourceDocument { Name = filePath, Configuration = config };

            project.SourceDocuments.Add(sourceDocument);

            int sourceDocumentIndex = 0;

            List<Record> records = ReadFeederRecords(config.WorksheetMap, filePath, sourceDocumentIndex);

            BuildProject(project, records, sourceDocumentIndex, useLegacySchematicAppearance, out connectionErrors);

            project.SetConfiguration(config);

            // Set the datetime stamp
            SetDocumentTimeStamp(project, filePath);

            return project;
        }

        /// <summary>
        /// Fill a project with the equipment nodes and connections of the given records.
        /// </summary>
        /// <param name="project"></param>
        /// <param name="records"></param>
        /// <param name="sourceDocumentIndex"></param>
        /// <param name="useLegacySchematicAppearance"></param>
        /// <param name="connectionErrors"></param>
        private void BuildProject(SydeNor.MepSystems.Electrical.Project project, List<Record> records, int sourceDocumentIndex, bool useLegacySchematicAppearance, out string connectionErrors)
        {
            // Starts empty and gets one line appended for each root whose connection build throws.
            connectionErrors = string.Empty;

            // Records with no origin name or no destination key cannot form an edge, so both
            // passes leave them out. Where is deferred, so this filter runs again on every
            // enumeration, including the nested loop below and every BuildConnections call.
            IEnumerable<Record> records_v = records.Where(x => !String.IsNullOrEmpty(x.EquipmentOrigin) && !String.IsNullOrEmpty(x.DestinationKey));

            // Create all EquipmentNodes without connectors
            foreach (Record record in records_v)
            {
                bool isDestinationNode = false;

                //check if node is the destination of any other record
                foreach (Record otherRecord in records_v)
                {
                    // An origin is a root only if no record names it as EquipmentDestination.
                    // Example: with rows P1->P2 and P2->P3, P1 is a root and P2 is not. The
                    // comparison uses EquipmentDestination, not DestinationKey, so an origin that
                    // matches another row only through its DestinationLocation still counts as a
                    // root.
                    if (record.EquipmentOrigin == otherRecord.EquipmentDestination)
                    {
                        isDestinationNode = true;
                        break;
                    }
                }

                // Only root origins get nodes here; other nodes are created later by
                // BuildConnections when a record reaches them as a destination.
                if (!isDestinationNode)
                {
                    // An origin can head several records: the first creates the node and later
                    // ones only merge their source information into it, so one origin name never
                    // maps to two nodes.
                    if (project.AllEquipmentNodes.ContainsKey(record.EquipmentOrigin))
                    {
                        EquipmentNode node = project.AllEquipmentNodes[record.EquipmentOrigin];
                        SourceInformationNode sourceInfo = CreateSourceInformationNode(node, record, false);

                        AddUniqueSourceInformation(node, sourceInfo);
                    }
                    else
                    {
                        project.AllEquipmentNodes[record.EquipmentOrigin] = CreateEquipmentNode(project, record, false);
                    }
                }
            }

            // Build connections using the root nodes.
            foreach (SydeNor.MepSystems.Electrical.EquipmentNode originNode in project.RootEquipmentNodes().Values)
            {
                // Each root is built in its own try block, so a circular reference stops only that
                // root's tree; nodes and connectors added before the exception stay in the
                // project.
                try
                {
                    BuildConnections(project, originNode, records_v, useLegacySchematicAppearance);
                }
                catch (Exception ex)
                {
                    Log.Instance.Error(ex);
                    string error = String.Format("There was a problem building connections for {0}: {1}.", originNode.Key, ex.Message);
                    Log.Instance.Error(ex, error);
                    connectionErrors += error + Environment.NewLine;
                }
            }
        }

        /// <summary>
        /// Create an EquipmentNode given a record.  A child connector should not be created during this method.
        /// </summary>
        /// <param name="project"></param>
        /// <param name="record"></param>
        /// <returns></returns>
        private EquipmentNode CreateEquipmentNode(Electrical.Project project, Record record, bool isDestination)
        {
            // The node is not stored in AllEquipmentNodes here; the caller stores it under the
            // origin name for roots or under DestinationKey for destinations.
            EquipmentNode node = new EquipmentNode(project);

            //origin: name = tag, location = connectedLocation
            //destination: name = connectedTo, location = location

            if (isDestination)
            {
                node.Name = record.EquipmentDestination;
                node.Location.Room = record.DestinationLocation;
            }
            else
            {
                node.Name = record.EquipmentOrigin;
                node.Location.Room = record.OriginLocation;
            }

            node.SourceInformation.Add(CreateSourceInformationNode(node, record, isDestination));

            // A null record field leaves Name null; it becomes empty so that BuildConnections,
            // which compares node names with EquipmentOrigin, has a value to compare.
            if (node.Name == null) { node.Name = string.Empty; }

            return node;
        }

        /// <summary>
        /// Create an source information node given an equipment node and a feeder schedule record
        /// </summary>
        /// <param name="node"></param>
        /// <param name="record"></param>
        /// <returns></returns>
        private SourceInformationNode CreateSourceInformationNode(EquipmentNode node, Record record, bool isDestination)
        {
            SourceInformationNode sourceInfoNode;

            // Destination entries copy the record's size label, AIC rating, feed location, panel
            // type and voltage; origin entries leave those unset.
            if (isDestination)
            {
                sourceInfoNode = new SourceInformationNode(node);
                sourceInfoNode.EquipmentSizeLabel = record.EquipmentSizeLabel;
                sourceInfoNode.PanelAicRating = record.PanelAicRating;
                sourceInfoNode.PanelFeedLocation = record.PanelFeedLocation;
                sourceInfoNode.PanelType = record.PanelType;
                sourceInfoNode.Voltage = record.Voltage;
                sourceInfoNode.SourceType = SourceType.Excel;
                sourceInfoNode.SourceDocumentIndex = record.SourceDocumentIndex;
                // Each new entry starts with one id, the record's RecordIndex;
                // AddUniqueSourceInformation may append it to a matching entry instead of keeping
                // this one.
                sourceInfoNode.UniqueIds = new List<string>(new string[] { record.RecordIndex });

                return sourceInfoNode;
            }
            else
            {
                sourceInfoNode = new SourceInformationNode(node);
                sourceInfoNode.SourceType = SourceType.Excel;
                sourceInfoNode.SourceDocumentIndex = record.SourceDocumentIndex;
                sourceInfoNode.UniqueIds = new List<string>(new string[] { record.RecordIndex });

                return sourceInfoNode;
            }
        }

        /// <summary>
        /// Walks up from originNode through each node's first incoming connector and reports
        /// whether destinationNode's key is reached, meaning origin-&gt;destination would close a
        /// loop. Example: with A-&gt;B-&gt;C built, a record C-&gt;A walks C, B, A and returns
        /// true, while C-&gt;D walks C, B, A and returns false. An origin equal to the destination
        /// returns true on the first step.
        /// </summary>
        private bool HasCircularParentConnection(EquipmentNode originNode, EquipmentNode destinationNode)
        {
            if (originNode == null || destinationNode == null) { return false; }

            string destinationNodeKey = destinationNode.Key;

            EquipmentNode loopNode = originNode;

            while (loopNode != null)
            {
                if (loopNode.Key == destinationNodeKey)
                {
                    return true;
                }

                // Only InConnectors[0] is followed; in legacy mode that slot holds the most
                // recently connected origin.
                if (loopNode.InConnectors != null && loopNode.InConnectors.Count > 0)
                {
                    loopNode = loopNode.InConnectors[0].Origin;
                }
                else
                {
                    loopNode = null;
                }
            }

            return false;
        }

        /// <summary>
        /// Depth-first: for each record whose EquipmentOrigin equals originNode's Name, finds or
        /// creates the destination node and the single connector between the two nodes, attaches
        /// the record to that connector and then recurses into the destination.
        /// </summary>
        private void BuildConnections(SydeNor.MepSystems.Electrical.Project project, EquipmentNode originNode, IEnumerable<Record> records, bool useLegacySchematicAppearance)
        {
            foreach (Record record in records.Where(x => x.EquipmentOrigin == originNode.Name))
            {
                EquipmentNode destinationNode = null;

                // Create the destination node and its connectors.
                if (project.AllEquipmentNodes.ContainsKey(record.DestinationKey))
                {
                    destinationNode = project.AllEquipmentNodes[record.DestinationKey];

                    /* 192 - Add check for circular parent/child references */
                    if (HasCircularParentConnection(originNode, destinationNode))
                    {
                        // Not caught here; it unwinds every recursive level up to BuildProject,
                        // which logs it against the root being built.
                        throw new Exception($"Circular Reference\n" +
                            $"FROM: {originNode.Key}" +
                            $" TO: {destinationNode.Key}");
                    }

                    SourceInformationNode sourceInfo = CreateSourceInformationNode(destinationNode, record, true);

                    AddUniqueSourceInformation(destinationNode, sourceInfo);

                    // Conflicting rooms are only logged; the node keeps the room of the record
                    // that created it.
                    if (destinationNode.Location.Room != record.DestinationLocation)
                    {
                        Log.Instance.Info("BuildConnections: Destination " + record.EquipmentDestination + " contains conflicting room information " + destinationNode.Location.Room + " vs. " + record.DestinationLocation);
                    }
                }
                else
                {
                    // Stored under DestinationKey, which falls back to DestinationLocation when
                    // EquipmentDestination is blank, so rows naming the same destination or
                    // location share one node.
                    destinationNode = CreateEquipmentNode(project, record, true);
                    project.AllEquipmentNodes[record.DestinationKey] = destinationNode;
                }

                // Get the equipment connector
                EquipmentConnector connector = originNode.OutConnectors.FirstOrDefault(x => x.Destination == destinationNode);

                if (connector == null)
                {
                    // Create the connector
                    connector = new EquipmentConnector(project)
                    {
                        Name = Guid.NewGuid().ToString(),
                        Origin = originNode,
                        Destination = destinationNode
                    };

                    // Registered under its GUID name, so each new connector gets its own key.
                    project.AllEquipmentConnectors[connector.Name] = connector;
                    originNode.OutConnectors.Add(connector);

                    // By default a destination fed from several origins keeps one incoming
                    // connector per origin. In legacy mode it keeps one: a later origin replaces
                    // InConnectors[0], while the replaced connector stays in its origin's
                    // OutConnectors and in AllEquipmentConnectors.
                    if (!useLegacySchematicAppearance)
                    {
                        // Add support for multiple incoming connectors
                        destinationNode.InConnectors.Add(connector);
                    }
                    else
                    {
                        // Remove the old connector and replace with the new one, this is incorrect but mimics how the schematic pre-21.4 chart looked
                        if (destinationNode.InConnectors.Count == 0)
                        {
                            destinationNode.InConnectors.Add(connector);
                        }
                        else
                        {
                            destinationNode.InConnectors[0] = connector;
                        }
                    }
                }

                // Recursion happens only for a RunID that is new on this connector. Example: rows
                // P1->P2 with RunIDs R1 and R2 add two entries and walk P2's children twice. The
                // second walk finds every child connector already holding its RunID and goes no
                // deeper. A repeated RunID neither adds an entry nor recurses.
                if (connector.SourceInformation.FirstOrDefault(x => (x as SourceInformationConnector)?.RunID == record.RunID) == null)
                {
                    connector.SourceInformation.Add(new SourceInformationConnector(connector, record, originNode.Key, destinationNode.Key));

                    // Build the child connections
                    BuildConnections(project, destinationNode, records, useLegacySchematicAppearance);
                }
            }
        }

        /// <summary>
        /// Appends the new ids to the first entry whose size label, AIC rating, feed location,
        /// panel type, document index and source type all match; otherwise adds the new entry.
        /// Voltage is not compared, so an entry that differs only in voltage merges and its voltage
        /// is dropped. Example: two origin entries from one document carry the same unset panel
        /// fields and merge into one entry with two ids.
        /// </summary>
        private void AddUniqueSourceInformation(EquipmentNode equipmentNode, SourceInformationNode newSourceInfo)
        {
            foreach (SourceInformationNode sourceInfo in equipmentNode.SourceInformation)
            {
                if (sourceInfo.EquipmentSizeLabel == newSourceInfo.EquipmentSizeLabel
                    && sourceInfo.PanelAicRating == newSourceInfo.PanelAicRating
                    && sourceInfo.PanelFeedLocation == newSourceInfo.PanelFeedLocation
                    && sourceInfo.PanelType == newSourceInfo.PanelType
                    && sourceInfo.SourceDocumentIndex == newSourceInfo.SourceDocumentIndex
                    && sourceInfo.SourceType == newSourceInfo.SourceType)
                {
                    sourceInfo.UniqueIds.AddRange(newSourceInfo.UniqueIds);
                    return;
                }
            }

            equipmentNode.SourceInformation.Add(newSourceInfo);
        }
        #endregion

        #region internal methods

        /// <summary>
        /// Reads feeder records from an excel file. Excel reading is disabled, so the list stays empty.
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        internal List<Record> ReadFeederRecords(WorksheetMap map, string filePath, int sourceDocumentIndex)
        {
            List<Record> records = new List<Record>();

            try
            {
                throw new Exception("Excel disabled");
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex, "Error reading excel file.");
            }

            return records;
        }

        /// <summary>
        /// Parses a data table from an excel worksheet.
        /// </summary>
        /// <param name="dataTable"></param>
        /// <param name="records"></param>
        private void ParseRecords(string worksheetName, DataTable dataTable, List<Record> records, WorksheetMap map, int sourceDocumentIndex)
        {
            // Each index is the mapped column plus one, or -1 when the field has no target;
            // GetString and GetInteger turn -1 into null and 0, so unmapped fields never fail a
            // row.
            int runIdIdx = GetDataTableColumnIndex(map.RunIDMapping);
            int eqOriginIdx = GetDataTableColumnIndex(map.EquipmentOriginMapping);
            int origLocIdx = GetDataTableColumnIndex(map.OriginLocationMapping);
            int eqDestIdx = GetDataTableColumnIndex(map.EquipmentDestinationMapping);
            int destLocIdx = GetDataTableColumnIndex(map.DestinationLocationMapping);
            int eqSizeLabelIdx = GetDataTableColumnIndex(map.EquipmentSizeMapping);
            int panelTypeIdx = GetDataTableColumnIndex(map.PanelTypeMapping);
            int voltageIdx = GetDataTableColumnIndex(map.VoltageMapping);
            int panelAicRatingIdx = GetDataTableColumnIndex(map.PanelAicRatingMapping);
            int panelFeedLocIdx = GetDataTableColumnIndex(map.PanelFeedLocationMapping);
            int tagIdx = GetDataTableColumnIndex(map.FeederTagMapping);
            int feederSetsIdx = GetDataTableColumnIndex(map.FeederSetsMapping);
            int carrierSizeIdx = GetDataTableColumnIndex(map.CarrierSizeMapping);
            int carrierTypeLabelIdx = GetDataTableColumnIndex(map.CarrierTypeMapping);
            int wireDatabaseLabelIdx = GetDataTableColumnIndex(map.WireDatabaseMapping);
            int wireQtyIdx = GetDataTableColumnIndex(map.WireQuantityMapping);
            int wireSizeLabelIdx = GetDataTableColumnIndex(map.WireSizeMapping);
            int wireTypeIdx = GetDataTableColumnIndex(map.WireTypeMapping);
            int wireInsulationIdx = GetDataTableColumnIndex(map.WireInsulationMapping);
            int phaseWireQtyIdx = GetDataTableColumnIndex(map.PhaseWireQuantityMapping);
            int phaseSizeIdx = GetDataTableColumnIndex(map.PhaseWireSizeMapping);
            int phaseTypeIdx = GetDataTableColumnIndex(map.PhaseWireTypeMapping);
            int phaseInsulationIdx = GetDataTableColumnIndex(map.PhaseWireInsulationMapping);
            int neutralWireQtyIdx = GetDataTableColumnIndex(map.NeutralWireQuantityMapping);
            int neutralSizeIdx = GetDataTableColumnIndex(map.NeutralWireSizeMapping);
            int neutralTypeIdx = GetDataTableColumnIndex(map.NeutralWireTypeMapping);
            int neutralInsulationIdx = GetDataTableColumnIndex(map.NeutralWireInsulationMapping);
            int groundWireQtyIdx = GetDataTableColumnIndex(map.GroundQuantityMapping);
            int groundSizeIdx = GetDataTableColumnIndex(map.GroundSizeMapping);
            int groundTypeIdx = GetDataTableColumnIndex(map.GroundTypeMapping);
            int groundInsulationIdx = GetDataTableColumnIndex(map.GroundInsulationMapping);
            int installationTypeIdx = GetDataTableColumnIndex(map.InstallationTypeMapping);
            int custom1Idx = GetDataTableColumnIndex(map.Custom1Mapping);
            int custom2Idx = GetDataTableColumnIndex(map.Custom2Mapping);
            int custom3Idx = GetDataTableColumnIndex(map.Custom3Mapping);
            int custom4Idx = GetDataTableColumnIndex(map.Custom4Mapping);
            int custom5Idx = GetDataTableColumnIndex(map.Custom5Mapping);
            int custom6Idx = GetDataTableColumnIndex(map.Custom6Mapping);
            int custom7Idx = GetDataTableColumnIndex(map.Custom7Mapping);
            int custom8Idx = GetDataTableColumnIndex(map.Custom8Mapping);
            int custom9Idx = GetDataTableColumnIndex(map.Custom9Mapping);

            // Rows shorter than the largest of these six indices are skipped. Every DataRow has
            // one item per table column, so this passes or skips all rows of a sheet together.
            // Example: carrier size at index 6 and a 5-column table skips the sheet. If none of
            // the six is mapped, the maximum is -1 and nothing is skipped for length.
            int requiredCellRange = FindMax(eqOriginIdx, origLocIdx, eqDestIdx, destLocIdx, tagIdx, carrierSizeIdx);

            foreach (DataRow row in dataTable.Rows)
            {
                try
                {
                    if (row.ItemArray.Length < requiredCellRange) { continue; }

                    // A row needs an origin name plus a destination name or location, the two
                    // sources of Record.DestinationKey; other rows are skipped without logging.
                    if (String.IsNullOrEmpty(GetString(row, eqOriginIdx))) { continue; }
                    if (String.IsNullOrEmpty(GetString(row, eqDestIdx)) && String.IsNullOrEmpty(GetString(row, destLocIdx))) { continue; }

                    double carrierSize;
                    CarrierType carrierType;

                    // Type and size both come from the carrier size column; the carrier type
                    // column is kept only as CarrierTypeString.
                    ParseCarrierInformation(GetString(row, carrierSizeIdx), out carrierType, out carrierSize);

                    Record record = new Record
                    {
                        IsNew = false,

                        RunID = GetString(row, runIdIdx),
                        EquipmentOrigin = GetString(row, eqOriginIdx),
                        OriginLocation = GetString(row, origLocIdx),
                        EquipmentDestination = GetString(row, eqDestIdx),
                        DestinationLocation = GetString(row, destLocIdx),
                        EquipmentSizeLabel = GetString(row, eqSizeLabelIdx),
                        PanelType = GetString(row, panelTypeIdx),
                        Voltage = GetString(row, voltageIdx),
                        PanelAicRating = GetString(row, panelAicRatingIdx),
                        PanelFeedLocation = GetString(row, panelFeedLocIdx),
                        FeederTag = GetString(row, tagIdx),
                        FeederSets = GetInteger(row, feederSetsIdx),

                        CarrierType = carrierType,
                        CarrierSize = carrierSize,
                        CarrierTypeString = GetString(row, carrierTypeLabelIdx),

                        WireDatabaseLabel = GetString(row, wireDatabaseLabelIdx),
                        WireQuantity = GetInteger(row, wireQtyIdx),
                        WireSizeLabel = GetString(row, wireSizeLabelIdx),
                        WireType = GetString(row, wireTypeIdx),
                        WireInsulation = GetString(row, wireInsulationIdx),
                        PhaseWireQuantity = GetInteger(row, phaseWireQtyIdx),
                        PhaseWireQuantityString = GetString(row, phaseWireQtyIdx),
                        PhaseWireSizeLabel = GetString(row, phaseSizeIdx),
                        PhaseWireType = GetString(row, phaseTypeIdx),
                        PhaseWireInsulation = GetString(row, phaseInsulationIdx),
                        NeutralWireQuantity = GetInteger(row, neutralWireQtyIdx),
                        NeutralWireQuantityString = GetString(row, neutralWireQtyIdx),
                        NeutralWireSizeLabel = GetString(row, neutralSizeIdx),
                        NeutralWireType = GetString(row, neutralTypeIdx),
                        NeutralWireInsulation = GetString(row, neutralInsulationIdx),
                        GroundQuantity = GetInteger(row, groundWireQtyIdx),
                        GroundQuantityString = GetString(row, groundWireQtyIdx),
                        GroundSizeLabel = GetString(row, groundSizeIdx),
                        GroundType = GetString(row, groundTypeIdx),
                        GroundInsulation = GetString(row, groundInsulationIdx),

                        InstallationType = GetString(row, installationTypeIdx),

                        Custom1 = GetString(row, custom1Idx),
                        Custom2 = GetString(row, custom2Idx),
                        Custom3 = GetString(row, custom3Idx),
                        Custom4 = GetString(row, custom4Idx),
                        Custom5 = GetString(row, custom5Idx),
                        Custom6 = GetString(row, custom6Idx),
                        Custom7 = GetString(row, custom7Idx),
                        Custom8 = GetString(row, custom8Idx),
                        Custom9 = GetString(row, custom9Idx),

                        SourceDocumentIndex = sourceDocumentIndex,
                        RecordIndex = string.Format(Record.RECORD_INDEX_STRING_FORMAT, worksheetName, row[0])
                    };

                    // A row without a run id uses its RecordIndex, e.g. S[Feeders]R[7] for
                    // worksheet Feeders with first cell 7, so it counts as its own run in
                    // BuildConnections.
                    if (String.IsNullOrEmpty(record.RunID)) { record.RunID = record.RecordIndex; }

                    records.Add(record);
                }
                catch (Exception ex)
                {
                    // A failing row is logged and skipped, and parsing goes on with the next row.
                    Log.Instance.Error(ex);
                    Log.Instance.Error(ex, "Error parsing Excel feeder schedule record");
                }
            }
        }

        /// <summary>
        /// Adds one to the mapped column, so mapped column 0 reads table column 1; column 0 is read
        /// directly as row[0] for RecordIndex.
        /// </summary>
        private int GetDataTableColumnIndex(Mapping mapping)
        {
            if (mapping != null && mapping.HasTarget)
            {
                return mapping.Target.ColumnIndex + 1;
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// Derives carrier type from keywords and carrier size in inches. A non-empty label always
        /// gets a type: CT or TRAY gives CableTray and is checked first, MC or FLEX gives Flex,
        /// anything else Conduit. A null or empty label leaves Unspecified and 0.
        /// </summary>
        private void ParseCarrierInformation(string carrierSizeLabel, out CarrierType carrierType, out double carrierSize)
        {
            carrierType = CarrierType.Unspecified;
            carrierSize = 0;

            if (!String.IsNullOrEmpty(carrierSizeLabel))
            {
                string carrierSizeLabelToUpper = carrierSizeLabel.Trim().ToUpper();

                // Determine carrier type
                if (carrierSizeLabelToUpper.Contains("CT") || carrierSizeLabelToUpper.Contains("TRAY"))
                {
                    carrierType = CarrierType.CableTray;
                }
                else if (carrierSizeLabelToUpper.Contains("MC") || carrierSizeLabelToUpper.Contains("FLEX"))
                {
                    carrierType = CarrierType.Flex;
                }
                else
                {
                    carrierType = CarrierType.Conduit;
                }

                // The plain-number attempt strips the quote from the untrimmed original, so 2"
                // parses as 2. The patterns below run on the trimmed upper-case copy, which keeps
                // its quote, and each pattern requires one.
                if (carrierSizeLabel.EndsWith("\""))
                {
                    carrierSizeLabel = carrierSizeLabel.Substring(0, carrierSizeLabel.Length - 1);
                }

                // A failed TryParse sets carrierSize to 0, so the size stays 0 when no pattern
                // matches, as for a label with no quote such as 1.5 MC.
                if (!Double.TryParse(carrierSizeLabel, out carrierSize))
                {
                    // Handle forms like: 2 1/2"
                    Regex regex = new Regex("(\\d+)+[- ?]+(\\d+)+[/]+(\\d+)\"");
                    Match match = regex.Match(carrierSizeLabelToUpper);

                    if (match.Success)
                    {
                        double major, fraction, denominator;

                        // The regex has 4 groups. The entire match, the whole number, the fraction, and the denominator.
                        if (match.Groups.Count == 4
                            && Double.TryParse(match.Groups[1].Value, out major)
                            && Double.TryParse(match.Groups[2].Value, out fraction)
                            && Double.TryParse(match.Groups[3].Value, out denominator)
                            && denominator > 0)
                        {
                            // Example: 2 1/2" yields groups 2, 1 and 2, giving 2 + 1/2 = 2.5; a
                            // zero denominator leaves 0.
                            carrierSize = major + (fraction / denominator);
                        }
                    }
                    else
                    {
                        // Handle forms like: 3/4"
                        Regex regexFraction = new Regex("(\\d+)[/]+(\\d+)\"");
                        Match fractionMatch = regexFraction.Match(carrierSizeLabelToUpper);
                        double fractionNumerator, fractionDenominator;

                        if (fractionMatch.Success
                            && Double.TryParse(fractionMatch.Groups[1].Value, out fractionNumerator)
                            && Double.TryParse(fractionMatch.Groups[2].Value, out fractionDenominator)
                            && fractionDenominator > 0)
                        {
                            // Example: 3/4" gives 0.75. Tried only after the mixed form fails,
                            // since 2 1/2" would also match here as 1/2.
                            carrierSize = fractionNumerator / fractionDenominator;
                        }
                        else
                        {
                            // Handle forms like: 2"
                            Regex regex0 = new Regex("(\\d+)\"");
                            // Takes the digits just before a quote, e.g. CT 12" gives 12.
                            match = regex0.Match(carrierSizeLabelToUpper);

                            if (match.Success && match.Groups.Count == 2)
                            {
                                Double.TryParse(match.Groups[1].Value, out carrierSize);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Anything Int32.TryParse rejects, including null, empty text and decimals such as 3.5,
        /// becomes 0, so a missing quantity reads as zero; ParseRecords keeps the raw text of the
        /// phase, neutral and ground quantities beside these values.
        /// </summary>
        private int GetInteger(DataRow row, int index)
        {
            if (!Int32.TryParse(GetString(row, index), out int value))
            {
                value = 0;
            }

            return value;
        }
        /// <summary>
        /// An index outside the row, including -1 for an unmapped field, gives null. An empty cell
        /// holds DBNull, whose ToString is empty, so it gives an empty string; both count as empty
        /// for the String.IsNullOrEmpty checks.
        /// </summary>
        private string GetString(DataRow row, int index)
        {
            if (index >= 0 && index < row.ItemArray.Length)
            {
                object value = row[index];
                return value == null ? null : value.ToString().Trim();
            }

            return null;
        }

        /// <summary>
        /// Starting at Int32.MinValue lets inputs that are all -1 return -1; an empty argument list
        /// returns Int32.MinValue.
        /// </summary>
        private int FindMax(params int[] list)
        {
            int max = Int32.MinValue;

            foreach (int value in list)
            {
                if (value > max) { max = value; }
            }

            return max;
        }

        #endregion

        /// <summary>
        /// Stamps the matching source document with the file's last write time in UTC, read when
        /// the import runs.
        /// </summary>
        private void SetDocumentTimeStamp(SydeNor.MepSystems.Electrical.Project project, string filePath)
        {
            System.IO.FileInfo info = new System.IO.FileInfo(filePath);
            
            project.SourceDocuments.First(x => x.Name == filePath).LastSavedDateTime = info.LastWriteTimeUtc;
        }
    }

    /// <summary>
    /// Binds one Record field to a worksheet column and an optional parameter name. Setters raise
    /// PropertyChanged only on a real change and also raise the computed properties that depend on
    /// them, so bound views stay in step.
    /// </summary>
    public class Mapping : System.ComponentModel.INotifyPropertyChanged
    {
        private string mappingDescription;
        private string mappingLabel;
        private string mappingProperty;
        private ColumnHeader target;
        private bool isRequired;
        private string parameterName;
        private bool setParameterValue;

        public string MappingDescription
        {
            get
            {
                return mappingDescription;
            }

            set
            {
                if (mappingDescription != value)
                {
                    mappingDescription = value;
                    OnPropertyChanged("MappingDescription");
                }
            }
        }

        public string MappingLabel
        {
            get
            {
                return mappingLabel;
            }

            set
            {
                if (mappingLabel != value)
                {
                    mappingLabel = value;
                    OnPropertyChanged("MappingLabel");
                }
            }
        }

        public string MappingProperty
        {
            get
            {
                return mappingProperty;
            }

            set
            {
                if (mappingProperty != value)
                {
                    mappingProperty = value;
                    OnPropertyChanged("MappingProperty");
                }
            }
        }

        public ColumnHeader Target
        {
            get
            {
                return target;
            }

            set
            {
                if (target != value)
                {
                    target = value;

                    // Clear out the properties
                    if (value == null || String.IsNullOrEmpty(value.HeaderText))
                    {
                        ParameterName = string.Empty;
                        SetParameterValue = false;
                    }

                    // HasTarget, IsValid and both Enabled flags are computed from target, so their
                    // change events are raised here as well.
                    OnPropertyChanged("Target");
                    OnPropertyChanged("HasTarget");
                    OnPropertyChanged("IsValid");
                    OnPropertyChanged("IsParameterNameEnabled");
                    OnPropertyChanged("IsSetParameterValueEnabled");
                }
            }
        }

        /// <summary>
        /// JsonIgnore keeps the computed properties out of JSON, so only the stored settings are
        /// serialized.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public bool HasTarget
        {
            get
            {
                return target != null && !String.IsNullOrEmpty(target.HeaderText);
            }
        }

        [Newtonsoft.Json.JsonIgnore]
        public bool IsValid
        {
            get
            {
                // A mapping that is not required is valid; a required one also needs a target with
                // a non-empty header.
                return !isRequired || (isRequired && target != null && !String.IsNullOrEmpty(target.HeaderText));
            }
        }

        public bool IsRequired
        {
            get
            {
                return isRequired;
            }

            set
            {
                if (isRequired != value)
                {
                    isRequired = value;
                    OnPropertyChanged("IsRequired");
                    OnPropertyChanged("IsValid");
                }
            }
        }

        public string ParameterName
        {
            get
            {
                return parameterName;
            }

            set
            {
                if (parameterName != value)
                {
                    parameterName = value;

                    // Clearing the name also turns SetParameterValue off through its setter.
                    if (String.IsNullOrEmpty(value))
                    {
                        SetParameterValue = false;
                    }

                    OnPropertyChanged("ParameterName");
                    OnPropertyChanged("IsSetParameterValueEnabled");
                }
            }
        }

        [Newtonsoft.Json.JsonIgnore]
        public bool IsParameterNameMappingAllowed
        {
            get
            {
                // For CarrierSizeColumn and WireDatabaseColumn this is false, so
                // IsParameterNameEnabled and IsSetParameterValueEnabled stay false for them.
                return !forbiddenParameterMappings.Contains(mappingProperty);
            }
        }

        [Newtonsoft.Json.JsonIgnore]
        public bool IsParameterNameEnabled
        {
            get
            {
                return IsParameterNameMappingAllowed && target != null && !String.IsNullOrEmpty(target.HeaderText);
            }
        }

        public bool SetParameterValue
        {
            get
            {
                return setParameterValue;
            }

            set
            {
                if (setParameterValue != value)
                {
                    setParameterValue = value;
                    OnPropertyChanged("SetParameterValue");
                }
            }
        }

        [Newtonsoft.Json.JsonIgnore]
        public bool IsSetParameterValueEnabled
        {
            get
            {
                return IsParameterNameEnabled && !String.IsNullOrEmpty(parameterName);
            }
        }

        /// <summary>
        /// A mapping prevents a user from selecting a parameter that can be difficult to use.
        /// </summary>
        private static readonly string[] forbiddenParameterMappings = new string[] { "CarrierSizeColumn", "WireDatabaseColumn" };

        /// <summary>
        /// Starts with no target, no parameter name and SetParameterValue off, so HasTarget is
        /// false and IsValid equals !isRequired.
        /// </summary>
        public Mapping(string mappingProperty, string mappingLabel, string mappingDescription, bool isRequired)
        {
            this.mappingProperty = mappingProperty;
            this.mappingLabel = mappingLabel;
            this.mappingDescription = mappingDescription;
            this.target = null;
            this.isRequired = isRequired;
            this.parameterName = null;
            this.setParameterValue = false;
        }

        #region property changed boilerplate

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null && !String.IsNullOrEmpty(propertyName))
            {
                PropertyChanged.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        /// <summary>
        /// The initializer sets the private fields directly, so building the copy raises no
        /// PropertyChanged events, and handlers attached to this mapping are not attached to the
        /// copy.
        /// </summary>
        public Mapping Clone()
        {
            Mapping mapping = new Mapping(this.MappingProperty, this.MappingLabel, this.MappingDescription, this.IsRequired)
            {
                target = this.target,
                parameterName = this.parameterName,
                setParameterValue = this.setParameterValue
            };

            return mapping;
        }
    }

    /// <summary>
    /// One feeder schedule row: equipment and location at each end, panel and carrier details, wire
    /// counts and labels, totals and custom columns.
    /// </summary>
    public class Record
    {
        /// <summary>
        /// Placeholder 0 is the worksheet name and 1 is the row's first cell; the result is the
        /// record id stored in source information UniqueIds.
        /// </summary>
        public const string RECORD_INDEX_STRING_FORMAT = "S[{0}]R[{1}]";

        public bool IsNew { get; set; }

        public string RunID { get; set; }
        public string EquipmentOrigin { get; set; }
        public string OriginLocation { get; set; }
        public string EquipmentDestination { get; set; }
        public string DestinationLocation { get; set; }
        public string EquipmentSizeLabel { get; set; }
        public string PanelType { get; set; }
        public string Voltage { get; set; }
        public string PanelAicRating { get; set; }
        public string PanelFeedLocation { get; set; }
        public string FeederTag { get; set; }
        public int FeederSets { get; set; }

        public CarrierType CarrierType { get; set; }
        public double CarrierSize { get; set; }
        public string CarrierTypeString { get; set; }

        public string WireDatabaseLabel { get; set; }
        public int WireQuantity { get; set; }
        public string WireSizeLabel { get; set; }
        public string WireType { get; set; }
        public string WireInsulation { get; set; }
        
        public int PhaseWireQuantity { get; set; }
        public string PhaseWireQuantityString { get; set; }
        public string PhaseWireSizeLabel { get; set; }
        public string PhaseWireType { get; set; }
        public string PhaseWireInsulation { get; set; }
                
        public int NeutralWireQuantity { get; set; }
        public string NeutralWireQuantityString { get; set; }
        public string NeutralWireSizeLabel { get; set; }
        public string NeutralWireType { get; set; }
        public string NeutralWireInsulation { get; set; }
        
        public int GroundQuantity { get; set; }
        public string GroundQuantityString { get; set; }
        public string GroundSizeLabel { get; set; }
        public string GroundType { get; set; }
        public string GroundInsulation { get; set; }

        public string InstallationType { get; set; }

        public int SourceDocumentIndex { get; set; }
        public string RecordIndex { get; set; }

        public double? TotalConduitLength { get; set; }
        public double? TotalWireLength { get; set; }
        public double? TotalConduitBendAngles { get; set; }

        public string Status { get; set; }

        public string Custom1 { get; set; }
        public string Custom2 { get; set; }
        public string Custom3 { get; set; }
        public string Custom4 { get; set; }
        public string Custom5 { get; set; }
        public string Custom6 { get; set; }
        public string Custom7 { get; set; }
        public string Custom8 { get; set; }
        public string Custom9 { get; set; }

        /// <summary>
        /// Key for the destination node in AllEquipmentNodes: the equipment name, or the location
        /// when the name is blank; if both are empty BuildProject drops the record.
        /// </summary>
        public string DestinationKey
        {
            get
            {
                if (!String.IsNullOrEmpty(EquipmentDestination))
                {
                    return EquipmentDestination;
                }
                else
                {
                    return DestinationLocation;
                }
            }
        }

        /// <summary>
        /// Same rule as DestinationKey, applied to the origin end.
        /// </summary>
        public string OriginKey
        {
            get
            {
                if (!String.IsNullOrEmpty(EquipmentOrigin))
                {
                    return EquipmentOrigin;
                }
                else
                {
                    return OriginLocation;
                }
            }
        }
    }
}
