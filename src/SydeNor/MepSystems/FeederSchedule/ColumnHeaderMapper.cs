/*
 * Defines a fixed catalogue of feeder schedule fields: string keys as public constants, and a list
 * of mapping entries that pairs each key with a display name, a description and a flag. A new
 * mapper fills its list in one constructor pass, in the same order the constants are declared, so
 * Run ID sits at index 0 and Custom 9 at index 44. Every key constant is added exactly once. The
 * instance holds no other state, so each mapper starts with its own complete list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SydeNor.MepSystems.FeederSchedule
{
    public class ColumnHeaderMapper
    {
        /// <summary>
        /// The key strings are all distinct, so each one picks out a single entry in
        /// ColumnHeaderMap. Most end in "Column", but Status and the nine custom keys do not, so a
        /// key cannot be built from a field name by adding a suffix; use the constants.
        /// </summary>
        public const string COLUMN_KEY_RUN_ID = "RunIDColumn";
        public const string COLUMN_KEY_EQUIPMENT_ORIGIN = "EquipmentOriginColumn";
        public const string COLUMN_KEY_ORIGIN_LOCATION = "OriginLocationColumn";
        public const string COLUMN_KEY_EQUIPMENT_DESTINATION = "EquipmentDestinationColumn";
        public const string COLUMN_KEY_DESTINATION_LOCATION = "DestinationLocationColumn";
        public const string COLUMN_KEY_EQUIPMENT_SIZE = "EquipmentSizeColumn";
        public const string COLUMN_KEY_PANEL_TYPE = "PanelTypeColumn";
        public const string COLUMN_KEY_VOLTAGE = "VoltageColumn";
        public const string COLUMN_KEY_PANEL_AIC_RATING = "PanelAicRatingColumn";
        public const string COLUMN_KEY_PANEL_FEED_LOCATION = "PanelFeedLocationColumn";
        public const string COLUMN_KEY_FEEDER_TAG = "FeederTagColumn";
        public const string COLUMN_KEY_FEEDER_SETS = "FeederSetsColumn";
        public const string COLUMN_KEY_CARRIER_SIZE = "CarrierSizeColumn";
        public const string COLUMN_KEY_CARRIER_TYPE = "CarrierTypeColumn";
        public const string COLUMN_KEY_WIRE_DATABASE = "WireDatabaseColumn";
        public const string COLUMN_KEY_WIRE_QUANTITY = "WireQuantityColumn";
        public const string COLUMN_KEY_WIRE_SIZE = "WireSizeColumn";
        public const string COLUMN_KEY_WIRE_TYPE = "WireTypeColumn";
        public const string COLUMN_KEY_WIRE_INSULATION = "WireInsulationColumn";
        public const string COLUMN_KEY_PHASE_QUANTITY = "PhaseWireQuantityColumn";
        public const string COLUMN_KEY_PHASE_SIZE = "PhaseWireSizeColumn";
        public const string COLUMN_KEY_PHASE_TYPE = "PhaseWireTypeColumn";
        public const string COLUMN_KEY_PHASE_INSULATION = "PhaseWireInsulationColumn";
        public const string COLUMN_KEY_NEUTRAL_QUANTITY = "NeutralWireQuantityColumn";
        public const string COLUMN_KEY_NEUTRAL_SIZE = "NeutralWireSizeColumn";
        public const string COLUMN_KEY_NEUTRAL_TYPE = "NeutralWireTypeColumn";
        public const string COLUMN_KEY_NEUTRAL_INSULATION = "NeutralWireInsulationColumn";
        public const string COLUMN_KEY_GROUND_QUANTITY = "GroundQuantityColumn";
        public const string COLUMN_KEY_GROUND_SIZE = "GroundSizeColumn";
        public const string COLUMN_KEY_GROUND_TYPE = "GroundTypeColumn";
        public const string COLUMN_KEY_GROUND_INSULATION = "GroundInsulationColumn";
        public const string COLUMN_KEY_INSTALLATION_TYPE = "InstallationTypeColumn";
        public const string COLUMN_KEY_TOTAL_CONDUIT_LENGTH = "TotalConduitLengthColumn";
        public const string COLUMN_KEY_TOTAL_WIRE_LENGTH = "TotalWireLengthColumn";
        public const string COLUMN_KEY_TOTAL_CONDUIT_BEND_ANGLES = "TotalConduitBendAnglesColumn";
        /// <summary>
        /// Status is the only key that is also used as its own display name.
        /// </summary>
        public const string COLUMN_KEY_STATUS = "Status";
        /// <summary>
        /// The nine custom keys carry no fixed meaning here; their entries describe them only as
        /// user defined fields 1 to 9.
        /// </summary>
        public const string COLUMN_KEY_CUSTOM1 = "Custom1";
        public const string COLUMN_KEY_CUSTOM2 = "Custom2";
        public const string COLUMN_KEY_CUSTOM3 = "Custom3";
        public const string COLUMN_KEY_CUSTOM4 = "Custom4";
        public const string COLUMN_KEY_CUSTOM5 = "Custom5";
        public const string COLUMN_KEY_CUSTOM6 = "Custom6";
        public const string COLUMN_KEY_CUSTOM7 = "Custom7";
        public const string COLUMN_KEY_CUSTOM8 = "Custom8";
        public const string COLUMN_KEY_CUSTOM9 = "Custom9";

        /// <summary>
        /// The private setter keeps the list reference fixed after construction, but the List
        /// itself stays mutable, so callers can still add, remove or reorder entries and every
        /// holder of this mapper sees that change.
        /// </summary>
        public List<Mapping> ColumnHeaderMap { get; private set; }

        /// <summary>
        /// The order of the Add calls sets the list order. Inserting a new field in the middle
        /// shifts the index of every later entry, which matters to any code that reads entries by
        /// position rather than by key.
        /// </summary>
        public ColumnHeaderMapper()
        {
            // Each mapper creates a fresh list, so two instances never share entries.
            ColumnHeaderMap = new List<Mapping>();
            // The last argument is true for four entries only: Run ID, Equipment Origin, Equipment
            // Destination and Feeder Sets. Three of those descriptions say the mapping is
            // required; the Run ID description says instead that it defaults to the schedule row
            // number.
            ColumnHeaderMap.Add(new Mapping(COLUMN_KEY_RUN_ID, "Run ID", "An identifier for the run, defaults to feeder schedule row number", true));
            // Descriptions contain "\n" to split their text onto separate lines.
            ColumnHeaderMap.Add(new Mapping(COLUMN_KEY_EQUIPMENT_ORIGIN, "Equipment Origin", "The name of the equipment at the feeder origin \nThis mapping is required.", true));
            ColumnHeaderMap.Add(new Mapping(COLUMN_KEY_ORIGIN_LOCATION, "Origin Location", "The location of the equipment at the feeder origin", false));
            ColumnHeaderMap.Add(new Mapping(COLUMN_KEY_EQUIPMENT_DESTINATION, "Equipment Destination", "The name of the equipment at the feeder destination \nThis mapping is required.", true));
            ColumnHeaderMap.Add(new Mapping(COLUMN_KEY_DESTINATION_LOCATION, "Destination Location", "The location of the equipment at the feeder destination", false));
            ColumnHeaderMap.Add(new Mapping(COLUMN_KEY_EQUIPMENT_SIZE, "Equipment Size", "The size of equipment load or capability", false));
            ColumnHeaderMap.Add(new Mapping(COLUMN_KEY_PANEL_TYPE, "Panel Type", "Type of panel (MLO / MCB)", false));
            ColumnHeaderMap.Add(new Mapping(COLUMN_KEY_VOLTAGE, "Voltage", "Equipment voltage", false));
            ColumnHeaderMap.Add(new Mapping(COLUMN_KEY_PANEL_AIC_RATING, "Panel AIC Rating", "Panel AIC rating", false));
            ColumnHeaderMap.Add(new Mapping(COLUMN_KEY_PANEL_FEED_LOCATION, "Panel Feed Location", "Panel feed location (top / bottom)", false));
            ColumnHeaderMap.Add(new Mapping(COLUMN_KEY_FEEDER_TAG, "Feeder Tag", "Feeder tag (size)", false));
            ColumnHeaderMap.Add(new Mapping(COLUMN_KEY_FEEDER_SETS, "Feeder Sets", "Number of feeder sets \nThis mapping is required.", true));
            // The Carrier Size description says Set In Revit is disabled for this field and that
            // Change Type in Revit should be used; its flag is false, and nothing in this class
            // enforces that rule.
            ColumnHeaderMap.Add(new Mapping(COLUMN_KEY_CARRIER_SIZE, "Carrier Size", "Conduit or cable tray size \nSet In Revit is disabled for Carrier Size.\nUse Change Type in Revit to properly update conduit and elbow radius.", false));
            ColumnHeaderMap.Add(new Mapping(COLUMN_KEY_CARRIER_TYPE, "Carrier Type", "Conduit or cable tray type description", false));
            // Per this description, one wire database name serves both the wire and the ground
            // fields.
            ColumnHeaderMap.Add(new Mapping(COLUMN_KEY_WIRE_DATABASE, "Wire Database", "Wire database name for wire and ground", false));
            // The general Wire group and the separate Phase, Neutral and Ground groups each have
            // the same four fields (quantity, size, type, insulation); size, type and insulation
            // are described as having to match the wire database.
            ColumnHeaderMap.Add(new Mapping(COLUMN_KEY_WIRE_QUANTITY, "Wire Quantity", "Wire quantity", false));
            ColumnHeaderMap.Add(new Mapping(COLUMN_KEY_WIRE_SIZE, "Wire Size", "Wire size or gauge to match wire database", false));
            ColumnHeaderMap.Add(new Mapping(COLUMN_KEY_WIRE_TYPE, "Wire Type", "Wire type (AL / CU) to match wire database", false));
            ColumnHeaderMap.Add(new Mapping(COLUMN_KEY_WIRE_INSULATION, "Wire Insulation", "Wire insulation name or abbreviation to match wire database", false));
            ColumnHeaderMap.Add(new Mapping(COLUMN_KEY_PHASE_QUANTITY, "Phase Wire Quantity", "Phase wire wire quantity", false));
            ColumnHeaderMap.Add(new Mapping(COLUMN_KEY_PHASE_SIZE, "Phase Wire Size", "Phase wire size or gauge to match wire database", false));
            ColumnHeaderMap.Add(new Mapping(COLUMN_KEY_PHASE_TYPE, "Phase Wire Type", "Phase wire type (AL / CU) to match wire database", false));
            ColumnHeaderMap.Add(new Mapping(COLUMN_KEY_PHASE_INSULATION, "Phase Wire Insulation", "Phase wire insulation name or abbreviation to match wire database", false));
            ColumnHeaderMap.Add(new Mapping(COLUMN_KEY_NEUTRAL_QUANTITY, "Neutral Wire Quantity", "Neutral wire quantity", false));
            ColumnHeaderMap.Add(new Mapping(COLUMN_KEY_NEUTRAL_SIZE, "Neutral Wire Size", "Neutral wire size or gauge to match wire database", false));
            ColumnHeaderMap.Add(new Mapping(COLUMN_KEY_NEUTRAL_TYPE, "Neutral Wire Type", "Neutral wire type (AL / CU) to match wire database", false));
            ColumnHeaderMap.Add(new Mapping(COLUMN_KEY_NEUTRAL_INSULATION, "Neutral Wire Insulation", "Neutral wire insulation name or abbreviation to match wire database", false));
            ColumnHeaderMap.Add(new Mapping(COLUMN_KEY_GROUND_QUANTITY, "Ground Wire Quantity", "Ground wire quantity", false));
            ColumnHeaderMap.Add(new Mapping(COLUMN_KEY_GROUND_SIZE, "Ground Wire Size", "Ground size or gauge to match wire database", false));
            ColumnHeaderMap.Add(new Mapping(COLUMN_KEY_GROUND_TYPE, "Ground Wire Type", "Ground wire type (AL / CU) to match wire database", false));
            ColumnHeaderMap.Add(new Mapping(COLUMN_KEY_GROUND_INSULATION, "Ground Wire Insulation", "Ground insulation name or abbreviation to match wire database", false));
            ColumnHeaderMap.Add(new Mapping(COLUMN_KEY_INSTALLATION_TYPE, "Installation Type", "Overhead or underground installation", false));
            // These three totals are described as calculated from Revit. With Set In Revit
            // checked, the value comes from that calculation rather than from the Excel file; this
            // class does not make that choice.
            ColumnHeaderMap.Add(new Mapping(COLUMN_KEY_TOTAL_CONDUIT_LENGTH, "Total Conduit Length", "Total length of conduit run calculated from Revit \nWhen Set In Revit is checked, the parameter is set based on calculation, not Excel file.", false));
            ColumnHeaderMap.Add(new Mapping(COLUMN_KEY_TOTAL_WIRE_LENGTH, "Total Wire Length", "Total length of wire for conduit run calculated from Revit \nWhen Set In Revit is checked, the parameter is set based on calculation, not Excel file.", false));
            // The display name "Total Bend Angles" drops the word Conduit that the key carries.
            ColumnHeaderMap.Add(new Mapping(COLUMN_KEY_TOTAL_CONDUIT_BEND_ANGLES, "Total Bend Angles", "Total bend angles of conduit calculated run from Revit \nWhen Set In Revit is checked, the parameter is set based on calculation, not Excel file.", false));
            // Status is described as output only, unlike the input fields above it.
            ColumnHeaderMap.Add(new Mapping(COLUMN_KEY_STATUS, COLUMN_KEY_STATUS, "Status of connection description for output only", false));
            // Custom 1 through Custom 9 share one pattern: key CustomN, display "Custom N" with a
            // space, and description "User defined field N".
            ColumnHeaderMap.Add(new Mapping(COLUMN_KEY_CUSTOM1, "Custom 1", "User defined field 1", false));
            ColumnHeaderMap.Add(new Mapping(COLUMN_KEY_CUSTOM2, "Custom 2", "User defined field 2", false));
            ColumnHeaderMap.Add(new Mapping(COLUMN_KEY_CUSTOM3, "Custom 3", "User defined field 3", false));
            ColumnHeaderMap.Add(new Mapping(COLUMN_KEY_CUSTOM4, "Custom 4", "User defined field 4", false));
            ColumnHeaderMap.Add(new Mapping(COLUMN_KEY_CUSTOM5, "Custom 5", "User defined field 5", false));
            ColumnHeaderMap.Add(new Mapping(COLUMN_KEY_CUSTOM6, "Custom 6", "User defined field 6", false));
            ColumnHeaderMap.Add(new Mapping(COLUMN_KEY_CUSTOM7, "Custom 7", "User defined field 7", false));
            ColumnHeaderMap.Add(new Mapping(COLUMN_KEY_CUSTOM8, "Custom 8", "User defined field 8", false));
            ColumnHeaderMap.Add(new Mapping(COLUMN_KEY_CUSTOM9, "Custom 9", "User defined field 9", false));
        }
    }
}
