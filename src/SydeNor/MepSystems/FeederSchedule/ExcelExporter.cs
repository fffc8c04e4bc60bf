/*
 * Reads feeder records through ExcelImporter, fills them from the Revit source information held by
 * a Project, and hands them to ExportRecords together with the file path. ExportFeederSchedule
 * creates one record list and two column maps, one for existing rows and one for new rows. It runs
 * three Prepare steps in a fixed order, and they share that state. Each step registers the columns
 * it will fill under string keys in both maps, then writes values into the records. Connectors are
 * matched to records by origin key, destination key and an optional RunID.
 */
using BradeLia.Logging;
using SydeNor.MepSystems.Electrical;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace SydeNor.MepSystems.FeederSchedule
{
    /// <summary>
    /// Holds no fields, so every call to ExportFeederSchedule starts from fresh lists and maps, and
    /// separate calls do not share state.
    /// </summary>
    public class ExcelExporter
    {
        public ExcelExporter()
        {
        }

        /// <summary>
        /// The steps run in order: the new-row step first, then totals, then wire pull. Any records
        /// the first step appends therefore also pass through the totals and wire-pull loops. The
        /// two column maps start empty on each call, and each step only adds to them.
        /// </summary>
        public void ExportFeederSchedule(Project project, ExcelImportConfiguration configuration, string excelFilePath, ExcelExportConfiguration options)
        {
            if (project == null) throw new ArgumentNullException(nameof(project));
            if (configuration == null) throw new ArgumentNullException(nameof(configuration));
            // An empty path is rejected here as well as a null one, and both raise
            // ArgumentNullException.
            if (string.IsNullOrEmpty(excelFilePath)) throw new ArgumentNullException(nameof(excelFilePath));
            if (options == null) throw new ArgumentNullException(nameof(options));

            // Load the Excel records
            ExcelImporter importer = new ExcelImporter();
            WorksheetMap map = configuration.WorksheetMap;
            // The same WorksheetMap, held in map, is passed on to every Prepare step, so all of
            // them work from the column layout this read used.
            List<Record> records = importer.ReadFeederRecords(configuration.WorksheetMap, excelFilePath, 0);
            // Keys written by the three Prepare steps must stay distinct. The totals and wire-pull
            // steps use Dictionary.Add, which throws ArgumentException on a key that is already
            // present.
            Dictionary<string, ColumnHeader> updateExistingRecordsColumnMap = new Dictionary<string, ColumnHeader>();
            Dictionary<string, ColumnHeader> updateNewRecordsColumnMap = new Dictionary<string, ColumnHeader>();

            // Prepare the new Revit-only records
            PrepareNewRevitOnlyRecords(options, project, configuration, excelFilePath, map, records, updateExistingRecordsColumnMap, updateNewRecordsColumnMap);

            // Prepare the total data
            PrepareSummaryTotalsRecords(options, project, configuration, excelFilePath, map, records, updateExistingRecordsColumnMap, updateNewRecordsColumnMap);

            // Prepare the wire pull data
            PrepareWirePullRecords(options, project, configuration, excelFilePath, map, records, updateExistingRecordsColumnMap, updateNewRecordsColumnMap);

            // Export the records to Excel
            ExportRecords(records, updateExistingRecordsColumnMap, updateNewRecordsColumnMap, excelFilePath);
        }

        /// <summary>
        /// Does nothing unless the option is on and both equipment columns are mapped. When it does
        /// run, it copies every mapped column into the new-row map and appends a record for each
        /// qualifying connector that has no Excel source. Existing rows are left untouched, and the
        /// existing-row map gets no keys from this step.
        /// </summary>
        private void PrepareNewRevitOnlyRecords(ExcelExportConfiguration options, Project project, ExcelImportConfiguration configuration, string excelFilePath, WorksheetMap map, List<Record> records, Dictionary<string, ColumnHeader> updateExistingRecordsColumnMap, Dictionary<string, ColumnHeader> updateNewRecordsColumnMap)
        {
            if (options.AppendNewRevitOnlyRows)
            {
                // Origin and destination equipment are the minimum a new row needs. If either
                // column is unmapped, the whole step is skipped and no keys are added.
                if (map.EquipmentOriginMapping.Target != null && map.EquipmentDestinationMapping.Target != null)
                {
                    // Get a list of columns we should look for
                    Dictionary<string, ColumnHeader> newColumnHeaders = new Dictionary<string, ColumnHeader>();
                    // These two entries are always present once the guard passes. Every other
                    // entry below is added only when its mapping has a target, so the dictionary
                    // holds between 2 and 25 columns.
                    newColumnHeaders.Add("EquipmentOriginColumn", map.EquipmentOriginMapping.Target);
                    newColumnHeaders.Add("EquipmentDestinationColumn", map.EquipmentDestinationMapping.Target);
                    if (map.RunIDMapping.Target != null) newColumnHeaders.Add("RunIDColumn", map.RunIDMapping.Target);
                    if (map.OriginLocationMapping.Target != null) newColumnHeaders.Add("OriginLocationColumn", map.OriginLocationMapping.Target);
                    if (map.DestinationLocationMapping.Target != null) newColumnHeaders.Add("DestinationLocationColumn", map.DestinationLocationMapping.Target);
                    if (map.CarrierSizeMapping.Target != null) newColumnHeaders.Add("CarrierSizeColumn", map.CarrierSizeMapping.Target);
                    if (map.CarrierTypeMapping.Target != null) newColumnHeaders.Add("CarrierTypeColumn", map.CarrierTypeMapping.Target);
                    if (map.FeederSetsMapping.Target != null) newColumnHeaders.Add("FeederSetsColumn", map.FeederSetsMapping.Target);
                    if (map.FeederTagMapping.Target != null) newColumnHeaders.Add("FeederTagColumn", map.FeederTagMapping.Target);
                    if (map.EquipmentSizeMapping.Target != null) newColumnHeaders.Add("EquipmentSizeColumn", map.EquipmentSizeMapping.Target);
                    if (map.InstallationTypeMapping.Target != null) newColumnHeaders.Add("InstallationTypeColumn", map.InstallationTypeMapping.Target);
                    if (map.PanelAicRatingMapping.Target != null) newColumnHeaders.Add("PanelAicRatingColumn", map.PanelAicRatingMapping.Target);
                    if (map.PanelFeedLocationMapping.Target != null) newColumnHeaders.Add("PanelFeedLocationColumn", map.PanelFeedLocationMapping.Target);
                    if (map.PanelTypeMapping.Target != null) newColumnHeaders.Add("PanelTypeColumn", map.PanelTypeMapping.Target);
                    if (map.VoltageMapping.Target != null) newColumnHeaders.Add("VoltageColumn", map.VoltageMapping.Target);

                    // The custom keys carry no "Column" suffix, unlike the fixed fields above.
                    // Anything that looks these keys up must use exactly these strings.
                    if (map.Custom1Mapping.Target != null) newColumnHeaders.Add("Custom1", map.Custom1Mapping.Target);
                    if (map.Custom2Mapping.Target != null) newColumnHeaders.Add("Custom2", map.Custom2Mapping.Target);
                    if (map.Custom3Mapping.Target != null) newColumnHeaders.Add("Custom3", map.Custom3Mapping.Target);
                    if (map.Custom4Mapping.Target != null) newColumnHeaders.Add("Custom4", map.Custom4Mapping.Target);
                    if (map.Custom5Mapping.Target != null) newColumnHeaders.Add("Custom5", map.Custom5Mapping.Target);
                    if (map.Custom6Mapping.Target != null) newColumnHeaders.Add("Custom6", map.Custom6Mapping.Target);
                    if (map.Custom7Mapping.Target != null) newColumnHeaders.Add("Custom7", map.Custom7Mapping.Target);
                    if (map.Custom8Mapping.Target != null) newColumnHeaders.Add("Custom8", map.Custom8Mapping.Target);
                    if (map.Custom9Mapping.Target != null) newColumnHeaders.Add("Custom9", map.Custom9Mapping.Target);

                    // Get the corresponding indexes of the columns we're looking for (for ease of looking things up later)
                    int[] columnIndices = newColumnHeaders.Values.Where(x => x != null).Select(x => x.ColumnIndex + 1).ToArray();

                    // Read the spreadsheet's parameters regarding the worksheet and starting row for new records
                    if (TryReadNewRecordParameters(configuration, excelFilePath, columnIndices, out int startingRowIndex, out string sheetName))
                    {
                        // Update the column map of new records with the equipment keys (so that parameter info will be exported)
                        foreach (var kvp in newColumnHeaders)
                        {
                            // Uses the indexer instead of Add, so a repeated key would overwrite
                            // rather than throw. The keys added here are disjoint from those the
                            // later steps add with Add.
                            updateNewRecordsColumnMap[kvp.Key] = kvp.Value;
                        }

                        // Export new records for any Revit elements not found in Excel
                        AppendNewExcelRecordsForRevitOnlyItems(records, project, sheetName, startingRowIndex);
                    }
                    else
                    {
                        // When the parameters cannot be read, no new-row columns are registered
                        // and no records are appended. The later steps still run on the imported
                        // records.
                        Log.Instance.Info($"Could not determine parameters for the next new row in the Excel file:\r\n{excelFilePath}");
                    }
                }
            }
        }

        /// <summary>
        /// Registers whichever of the three total columns and the status column apply, then
        /// recomputes their values for each record that has matching connector information. Records
        /// without a match keep whatever values they were imported with.
        /// </summary>
        private void PrepareSummaryTotalsRecords(ExcelExportConfiguration options, Project project, ExcelImportConfiguration configuration, string excelFilePath, WorksheetMap map, List<Record> records, Dictionary<string, ColumnHeader> updateExistingRecordsColumnMap, Dictionary<string, ColumnHeader> updateNewRecordsColumnMap)
        {
            // Each total runs only when the option is set and its column is mapped. Status needs
            // only a mapping, with no option, so it is refreshed whenever the Status column
            // exists.
            bool setConduitAngles = options.SetTotalConduitBendAngles && map.TotalConduitBendAnglesMapping.Target != null;
            bool setConduitLength = options.SetTotalConduitLength && map.TotalConduitLengthMapping.Target != null;
            bool setWireLength = options.SetTotalWireLength && map.TotalWireLengthMapping.Target != null;
            // Because status has no option of its own, this step can register columns and loop
            // over records even when all three total options are off.
            bool setStatus = map.StatusMapping.Target != null;
            if (setConduitAngles)
            {
                updateExistingRecordsColumnMap.Add("TotalConduitBendAnglesColumn", map.TotalConduitBendAnglesMapping.Target);
                updateNewRecordsColumnMap.Add("TotalConduitBendAnglesColumn", map.TotalConduitBendAnglesMapping.Target);
            }
            if (setConduitLength)
            {
                updateExistingRecordsColumnMap.Add("TotalConduitLengthColumn", map.TotalConduitLengthMapping.Target);
                updateNewRecordsColumnMap.Add("TotalConduitLengthColumn", map.TotalConduitLengthMapping.Target);
            }
            if (setWireLength)
            {
                updateExistingRecordsColumnMap.Add("TotalWireLengthColumn", map.TotalWireLengthMapping.Target);
                updateNewRecordsColumnMap.Add("TotalWireLengthColumn", map.TotalWireLengthMapping.Target);
            }
            if (setStatus)
            {
                updateExistingRecordsColumnMap.Add("Status", map.StatusMapping.Target);
                updateNewRecordsColumnMap.Add("Status", map.StatusMapping.Target);
            }

            // The non-short-circuit | evaluates all four flags. The flags are plain booleans with
            // no side effects, so the outcome is the same as with ||.
            if (setConduitAngles | setConduitLength | setWireLength | setStatus)
            {
                // Calculate the requested summary totals
                foreach (Record record in records)
                {
                    // Get the Revit connector with the corresponding origin/destination
                    List<SourceInformationConnector> matchingSourceInformation = FindConnectorRevitSourceInformation(project, record);
                    // ReSharper disable once InvertIf - disable suggestion
                    if (matchingSourceInformation.Count > 0)
                    {
                        // Totals are reset only for records that matched at least one connector.
                        // They are then summed across all matches, so the result replaces the
                        // imported value instead of adding to it.
                        if (setConduitAngles) record.TotalConduitBendAngles = 0.0;
                        if (setConduitLength) record.TotalConduitLength = 0.0;
                        if (setWireLength) record.TotalWireLength = 0.0;
                        if (setStatus) record.Status = string.Empty;
                        foreach (SourceInformationConnector connectorInformation in matchingSourceInformation)
                        {
                            if (setConduitAngles)
                            {
                                // TotalBendAngle is converted from radians to degrees before
                                // summing. For example, two connectors at π/2 and π/4 give 90 + 45
                                // = 135.
                                double value = connectorInformation.TotalBendAngle * 180.0 / Math.PI;
                                record.TotalConduitBendAngles = record.TotalConduitBendAngles + value;
                            }
                            if (setConduitLength) record.TotalConduitLength = record.TotalConduitLength + connectorInformation.TotalLength;
                            // Wire length counts conductor and ground lengths together for each
                            // connector. For example, connectors with 100 + 20 and 50 + 10 give a
                            // total of 180.
                            if (setWireLength) record.TotalWireLength = record.TotalWireLength + connectorInformation.TotalWireLength() + connectorInformation.TotalGroundLength();
                            if (setStatus)
                            {
                                // The first connector's status is always taken. After that, a
                                // later status replaces it only if it does not start with "Valid".
                                // With statuses "Valid", "Open", "Valid", the record ends as
                                // "Open". If the first status is an empty string, the next
                                // connector's status is taken unconditionally.
                                if (string.IsNullOrEmpty(record.Status) || !connectorInformation.Status.StartsWith("Valid"))
                                {
                                    record.Status = connectorInformation.Status;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Records with no match are only logged. Their imported totals and status
                        // stay as they were.
                        Log.Instance.Info($"Could not find a connector with Revit source information between {record.OriginKey} and {record.DestinationKey} for record {record.RecordIndex}");
                    }
                }
            }
        }

        /// <summary>
        /// Fills wire and ground fields from every matching connector without resetting them first,
        /// so values imported from Excel take part in the result. The step registers the wire
        /// columns and the ground columns as separate groups.
        /// </summary>
        private void PrepareWirePullRecords(ExcelExportConfiguration options, Project project, ExcelImportConfiguration configuration, string excelFilePath, WorksheetMap map, List<Record> records, Dictionary<string, ColumnHeader> updateExistingRecordsColumnMap, Dictionary<string, ColumnHeader> updateNewRecordsColumnMap)
        {
            // Wire data needs the option plus all five wire mappings, including the database
            // column. Ground data needs the option, the database mapping and its own four
            // mappings.
            bool setWireData = options.SetWirePullData && map.WireDatabaseMapping.Target != null && map.WireQuantityMapping.Target != null && map.WireSizeMapping.Target != null && map.WireTypeMapping.Target != null && map.WireInsulationMapping.Target != null;
            bool setGroundData = options.SetWirePullData && map.WireDatabaseMapping.Target != null && map.GroundQuantityMapping.Target != null && map.GroundSizeMapping.Target != null && map.GroundTypeMapping.Target != null && map.GroundInsulationMapping.Target != null;
            if (setWireData)
            {
                updateExistingRecordsColumnMap.Add("WireDatabaseColumn", map.WireDatabaseMapping.Target);
                updateExistingRecordsColumnMap.Add("WireQuantityColumn", map.WireQuantityMapping.Target);
                updateExistingRecordsColumnMap.Add("WireSizeColumn", map.WireSizeMapping.Target);
                updateExistingRecordsColumnMap.Add("WireTypeColumn", map.WireTypeMapping.Target);
                updateExistingRecordsColumnMap.Add("WireInsulationColumn", map.WireInsulationMapping.Target);
                updateNewRecordsColumnMap.Add("WireDatabaseColumn", map.WireDatabaseMapping.Target);
                updateNewRecordsColumnMap.Add("WireQuantityColumn", map.WireQuantityMapping.Target);
                updateNewRecordsColumnMap.Add("WireSizeColumn", map.WireSizeMapping.Target);
                updateNewRecordsColumnMap.Add("WireTypeColumn", map.WireTypeMapping.Target);
                updateNewRecordsColumnMap.Add("WireInsulationColumn", map.WireInsulationMapping.Target);
            }
            // The ground group does not register WireDatabaseColumn. If only ground data applies,
            // the database column is left out of both maps even though its mapping must exist.
            if (setGroundData)
            {
                updateExistingRecordsColumnMap.Add("GroundQuantityColumn", map.GroundQuantityMapping.Target);
                updateExistingRecordsColumnMap.Add("GroundSizeColumn", map.GroundSizeMapping.Target);
                updateExistingRecordsColumnMap.Add("GroundTypeColumn", map.GroundTypeMapping.Target);
                updateExistingRecordsColumnMap.Add("GroundInsulationColumn", map.GroundInsulationMapping.Target);
                updateNewRecordsColumnMap.Add("GroundQuantityColumn", map.GroundQuantityMapping.Target);
                updateNewRecordsColumnMap.Add("GroundSizeColumn", map.GroundSizeMapping.Target);
                updateNewRecordsColumnMap.Add("GroundTypeColumn", map.GroundTypeMapping.Target);
                updateNewRecordsColumnMap.Add("GroundInsulationColumn", map.GroundInsulationMapping.Target);
            }

            // ReSharper disable once InvertIf - disable suggestion
            if (setWireData | setGroundData)
            {
                // Find the most common wire sizes per feeder
                foreach (Record record in records)
                {
                    // Get the Revit connector with the corresponding origin/destination
                    List<SourceInformationConnector> matchingSourceInformation = FindConnectorRevitSourceInformation(project, record);
                    // ReSharper disable once InvertIf - disable suggestion
                    if (matchingSourceInformation.Count > 0)
                    {
                        // Connectors are visited in the order the lookup returned them. For each
                        // text field, the first non-empty value wins, and the record's own
                        // non-empty value outranks every connector.
                        foreach (SourceInformationConnector connectorInformation in matchingSourceInformation)
                        {
                            if (setWireData)
                            {
                                if (string.IsNullOrEmpty(record.WireDatabaseLabel) && !string.IsNullOrEmpty(connectorInformation.WireDatabaseLabel))
                                    record.WireDatabaseLabel = connectorInformation.WireDatabaseLabel;
                                // Quantity keeps the largest value seen, counting the record's
                                // own. For example, a record at 3 with connectors at 4 and 2 ends
                                // at 4. A record at 5 stays at 5.
                                if (connectorInformation.WireQuantity > record.WireQuantity)
                                    record.WireQuantity = connectorInformation.WireQuantity;
                                if (string.IsNullOrEmpty(record.WireSizeLabel) && !string.IsNullOrEmpty(connectorInformation.WireSizeLabel))
                                    record.WireSizeLabel = connectorInformation.WireSizeLabel;
                                if (string.IsNullOrEmpty(record.WireType) && !string.IsNullOrEmpty(connectorInformation.WireType))
                                    record.WireType = connectorInformation.WireType;
                                if (string.IsNullOrEmpty(record.WireInsulation) && !string.IsNullOrEmpty(connectorInformation.WireInsulation))
                                    record.WireInsulation = connectorInformation.WireInsulation;
                            }
                            if (setGroundData)
                            {
                                // Same maximum rule as wire quantity, applied to the ground
                                // conductor count.
                                if (connectorInformation.GroundQuantity > record.GroundQuantity)
                                    record.GroundQuantity = connectorInformation.GroundQuantity;
                                if (string.IsNullOrEmpty(record.GroundSizeLabel) && !string.IsNullOrEmpty(connectorInformation.GroundSizeLabel))
                                    record.GroundSizeLabel = connectorInformation.GroundSizeLabel;
                                if (string.IsNullOrEmpty(record.GroundType) && !string.IsNullOrEmpty(connectorInformation.GroundType))
                                    record.GroundType = connectorInformation.GroundType;
                                if (string.IsNullOrEmpty(record.GroundInsulation) && !string.IsNullOrEmpty(connectorInformation.GroundInsulation))
                                    record.GroundInsulation = connectorInformation.GroundInsulation;
                            }
                        }
                    }
                    else
                    {
                        // Same log text as in the totals step. A record with no match can
                        // therefore be logged once by each step that runs.
                        Log.Instance.Info($"Could not find a connector with Revit source information between {record.OriginKey} and {record.DestinationKey} for record {record.RecordIndex}");
                    }
                }
            }
        }

        private bool TryReadNewRecordParameters(ExcelImportConfiguration configuration, string excelFilePath, int[] columnIndices, out int startingRowIndex, out string worksheetName)
        {
            // The out values are set before anything else, so every return path leaves them
            // defined: row 0 and an empty worksheet name.
            startingRowIndex = 0;
            worksheetName = string.Empty;

            try
            {
                throw new Exception("Excel disabled");
            }
            catch (Exception exc)
            {
                Log.Instance.Error(exc, "Error reading excel file.");
            }
            return false;
        }

        /// <summary>
        /// Builds one new record for each project connector that has no Excel source, has both ends
        /// set, and has no end whose name Project.IsJBoxName accepts. Each record is filled from
        /// that connector's first Revit source information and marked IsNew.
        /// </summary>
        private void AppendNewExcelRecordsForRevitOnlyItems(List<Record> records, Project project, string sheetName, int startingRowIndex)
        {
            // Try to match up Excel records with Revit records
            foreach (EquipmentConnector connector in project.AllEquipmentConnectors.Values.Where(x => !x.SourceInfoContainsExcel && x.Origin != null && x.Destination != null && !Project.IsJBoxName(x.Origin.Name) && !Project.IsJBoxName(x.Destination.Name)))
            {
                // Only the first Revit source entry is considered. If it is not a
                // SourceInformationConnector, or the list is empty, the connector produces no
                // record, even when later entries would qualify.
                if (connector.RevitSourceInformation.FirstOrDefault() is SourceInformationConnector revitInformation)
                {
                    // RecordIndex takes the form S[sheet]R[row], and the post-increment gives each
                    // new record the next row. With sheet Feeders and a starting row of 12, the
                    // first two records become S[Feeders]R[12] and S[Feeders]R[13]. A missing
                    // location yields an empty string. CarrierSize is rounded to four decimals, so
                    // 1.23456 becomes 1.2346.
                    Record record = new Record
                    {
                        RecordIndex = $"S[{sheetName}]R[{startingRowIndex++}]",
                        IsNew = true,
                        RunID = revitInformation.RunID,
                        EquipmentOrigin = connector.Origin.Name,
                        OriginLocation = connector.Origin.Location != null ? connector.Origin.Location.Room : string.Empty,
                        EquipmentDestination = connector.Destination.Name,
                        DestinationLocation = connector.Destination.Location != null ? connector.Destination.Location.Room : string.Empty,
                        CarrierSize = Math.Round(revitInformation.CarrierSize, 4),
                        CarrierType = revitInformation.CarrierType,
                        CarrierTypeString = revitInformation.CarrierTypeString,
                        Custom1 = revitInformation.Custom1,
                        Custom2 = revitInformation.Custom2,
                        Custom3 = revitInformation.Custom3,
                        Custom4 = revitInformation.Custom4,
                        Custom5 = revitInformation.Custom5,
                        Custom6 = revitInformation.Custom6,
                        Custom7 = revitInformation.Custom7,
                        Custom8 = revitInformation.Custom8,
                        Custom9 = revitInformation.Custom9,
                        EquipmentSizeLabel = revitInformation.EquipmentSizeLabel,
                        FeederSets = revitInformation.FeederSets,
                        FeederTag = revitInformation.FeederTag,
                        InstallationType = revitInformation.InstallationType,
                        PanelAicRating = revitInformation.PanelAicRating,
                        PanelFeedLocation = revitInformation.PanelFeedLocation,
                        PanelType = revitInformation.PanelType,
                        Voltage = revitInformation.Voltage,
                        WireDatabaseLabel = revitInformation.WireDatabaseLabel,
                        WireInsulation = revitInformation.WireInsulation,
                        WireQuantity = revitInformation.WireQuantity,
                        WireSizeLabel = revitInformation.WireSizeLabel,
                        WireType = revitInformation.WireType,
                        GroundInsulation = revitInformation.GroundInsulation,
                        GroundQuantity = revitInformation.GroundQuantity,
                        GroundSizeLabel = revitInformation.GroundSizeLabel,
                        GroundType = revitInformation.GroundType,
                    };
                    // Appending to the shared list is what lets the totals and wire-pull steps
                    // process these new records afterwards.
                    records.Add(record);
                }
            }
        }

        private void ExportRecords(List<Record> records, Dictionary<string, ColumnHeader> updateExistingRecordsColumnMap, Dictionary<string, ColumnHeader> updateNewRecordsColumnMap, string excelFilePath)
        {
            try
            {
                throw new Exception("Excel disabled");
            }
            catch (Exception exc)
            {
                Log.Instance.Error(exc, "Error reading excel file.");
            }
        }
    
        private object ReadValue(Record record, string columnKey)
        {
            switch (columnKey)
            {
                case "RunIDColumn": return record.RunID;
                case "EquipmentOriginColumn": return record.EquipmentOrigin;
                case "OriginLocationColumn": return record.OriginLocation;
                case "EquipmentDestinationColumn": return record.EquipmentDestination;
                case "DestinationLocationColumn": return record.DestinationLocation;
                case "EquipmentSizeColumn": return record.EquipmentSizeLabel;
                case "PanelTypeColumn": return record.PanelType;
                case "VoltageColumn": return record.Voltage;
                case "PanelAicRatingColumn": return record.PanelAicRating;
                case "PanelFeedLocationColumn": return record.PanelFeedLocation;
                case "FeederTagColumn": return record.FeederTag;
                case "FeederSetsColumn": return record.FeederSets;
                case "CarrierSizeColumn": return record.CarrierSize;
                case "CarrierTypeColumn": return record.CarrierTypeString;
                case "WireDatabaseColumn": return record.WireDatabaseLabel;
                case "WireQuantityColumn": return record.WireQuantity;
                case "WireSizeColumn": return record.WireSizeLabel;
                case "WireTypeColumn": return record.WireType;
                case "WireInsulationColumn": return record.WireInsulation;
                case "GroundQuantityColumn": return record.GroundQuantity;
                case "GroundSizeColumn": return record.GroundSizeLabel;
                case "GroundTypeColumn": return record.GroundType;
                case "GroundInsulationColumn": return record.GroundInsulation;
                case "InstallationTypeColumn": return record.InstallationType;
                case "TotalConduitLengthColumn": return record.TotalConduitLength;
                case "TotalWireLengthColumn": return record.TotalWireLength;
                case "TotalConduitBendAnglesColumn": return record.TotalConduitBendAngles;
                case "Status": return record.Status;

                    // Custom1 ... Custom9
                case "Custom1": return record.Custom1;
                case "Custom2": return record.Custom2;
                case "Custom3": return record.Custom3;
                case "Custom4": return record.Custom4;
                case "Custom5": return record.Custom5;
                case "Custom6": return record.Custom6;
                case "Custom7": return record.Custom7;
                case "Custom8": return record.Custom8;
                case "Custom9": return record.Custom9;

                default: throw new ArgumentOutOfRangeException("Unexpected columnKey passed to ExcelExporter.ReadValue(): " + columnKey);
            }
        }

        private static Regex recordIndexExpression = new Regex(@"^S\[(.*)\]R\[(.*)\]$", RegexOptions.Compiled);

        private bool TryParseRecordIndex(Record record, out string worksheetName, out uint rowNumber)
        {
            worksheetName = null;
            rowNumber = 0u;

            Match match = recordIndexExpression.Match(record.RecordIndex);
            if (match.Groups.Count == 3)
            {
                worksheetName = match.Groups[1].Value;
                if (uint.TryParse(match.Groups[2].Value, out rowNumber))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Collects the connector source information for every project connector whose ends match
        /// the record's keys, across all matching connectors. An empty or null origin or
        /// destination key logs the gap and returns an empty list, never null.
        /// </summary>
        private List<SourceInformationConnector> FindConnectorRevitSourceInformation(Project project, Record record)
        {
            List<SourceInformationConnector> rval = new List<SourceInformationConnector>();
            string runID = record.RunID;
            string originKey = record.OriginKey;
            string destinationKey = record.DestinationKey;
            // ReSharper disable once ConvertIfStatementToConditionalTernaryExpression - disable suggestion
            if (!string.IsNullOrEmpty(originKey) && !string.IsNullOrEmpty(destinationKey))
            {
                // Match to the origin, destination and RunID if the RunID was specified
                // ReSharper disable once InvertIf - disable suggestion
                foreach (EquipmentConnector equipmentConnector in project.AllEquipmentConnectors.Values)
                {
                    // The origin side compares Origin.Key when an Origin object exists and falls
                    // back to OriginName otherwise. The destination side always uses
                    // DestinationKey. Both comparisons are exact, case-sensitive string equality.
                    if ((equipmentConnector.Origin != null ? equipmentConnector.Origin.Key : equipmentConnector.OriginName) == originKey && equipmentConnector.DestinationKey == destinationKey)
                    {
                        foreach (SourceInformationBase sourceInformation in equipmentConnector.RevitSourceInformation)
                        {
                            // Match to the RunID if it was specified
                            // ReSharper disable once SuggestVarOrType_Elsewhere
                            if (sourceInformation is SourceInformationConnector informationConnector)
                            {
                                // An empty RunID on the record accepts every connector entry
                                // between the two ends. A non-empty RunID keeps only entries with
                                // exactly that RunID, so a record with RunID "F1" skips entries
                                // marked "F2".
                                if (string.IsNullOrEmpty(runID) || informationConnector.RunID == runID)
                                {
                                    rval.Add(informationConnector);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // Both checks run independently, so a record missing both keys produces two log
                // lines.
                if (string.IsNullOrEmpty(originKey)) Log.Instance.Info($"Empty origin key for record {record.RecordIndex}");
                if (string.IsNullOrEmpty(destinationKey)) Log.Instance.Info($"Empty destination key for record {record.RecordIndex}");
            }
            return rval;
        }
    }
}
