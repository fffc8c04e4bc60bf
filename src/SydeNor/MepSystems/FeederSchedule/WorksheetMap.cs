/*
 * Describes how one named worksheet is laid out for the feeder schedule. It records two header-row
 * settings, both defaulting to 1, and one optional Mapping for each report field. The fields cover
 * run id, equipment endpoints, panel data, feeder tag, carrier, general, neutral, phase and ground
 * wire data, totals, status and nine custom slots. GetAllMappedParameterNames walks those mappings
 * in a fixed order and returns the ParameterName of each mapping that is present and non-empty.
 * The class holds only data and performs no spreadsheet access.
 */
using System.Collections.Generic;

namespace SydeNor.MepSystems.FeederSchedule
{
    public class WorksheetMap
    {
        /// <summary>
        /// A fixed label that callers can compare a worksheet name against; nothing in this class
        /// reads it.
        /// </summary>
        public const string ALL_WORKSHEETS = "<Select All>";

        /// <summary>
        /// Name of the worksheet this map describes; not checked or used by
        /// GetAllMappedParameterNames.
        /// </summary>
        public string WorksheetName {  get; set; }

        /// <summary>
        /// Both header settings default to 1 in the constructor; this class stores them but never
        /// reads them.
        /// </summary>
        public int ColumnHeaderRowCount { get; set; }
        public int ColumnHeaderStartRow { get; set; }

        /// <summary>
        /// Every Mapping property may be left null; GetAllMappedParameterNames skips nulls and
        /// mappings with an empty ParameterName.
        /// </summary>
        public Mapping RunIDMapping { get; set; }

        /// <summary>
        /// Endpoint and equipment mappings; in the parameter-name list they follow RunID in this
        /// declaration order.
        /// </summary>
        public Mapping EquipmentOriginMapping { get; set; }
        public Mapping OriginLocationMapping { get; set; }
        public Mapping EquipmentDestinationMapping { get; set; }
        public Mapping DestinationLocationMapping { get; set; }
        public Mapping EquipmentSizeMapping { get; set; }

        /// <summary>
        /// Panel-related mappings, listed after equipment size.
        /// </summary>
        public Mapping PanelTypeMapping { get; set; }
        public Mapping VoltageMapping { get; set; }
        public Mapping PanelAicRatingMapping { get; set; }
        public Mapping PanelFeedLocationMapping { get; set; }

        /// <summary>
        /// Feeder tag and sets mappings, listed after the panel group.
        /// </summary>
        public Mapping FeederTagMapping { get; set; }
        public Mapping FeederSetsMapping { get; set; }

        /// <summary>
        /// Carrier mappings, listed after the feeder group.
        /// </summary>
        public Mapping CarrierSizeMapping { get; set; }
        public Mapping CarrierTypeMapping { get; set; }

        /// <summary>
        /// General wire mappings, listed before the neutral, phase and ground groups.
        /// </summary>
        public Mapping WireDatabaseMapping { get; set; }
        public Mapping WireQuantityMapping { get; set; }
        public Mapping WireSizeMapping { get; set; }
        public Mapping WireTypeMapping { get; set; }
        public Mapping WireInsulationMapping { get; set; }

        /// <summary>
        /// Neutral conductor mappings, each gathered separately from the general wire mappings.
        /// </summary>
        public Mapping NeutralWireQuantityMapping { get; set; }
        public Mapping NeutralWireSizeMapping { get; set; }
        public Mapping NeutralWireTypeMapping { get; set; }
        public Mapping NeutralWireInsulationMapping { get; set; }

        /// <summary>
        /// Phase conductor mappings, listed after the neutral group.
        /// </summary>
        public Mapping PhaseWireQuantityMapping { get; set; }
        public Mapping PhaseWireSizeMapping { get; set; }
        public Mapping PhaseWireTypeMapping { get; set; }
        public Mapping PhaseWireInsulationMapping { get; set; }

        /// <summary>
        /// Ground conductor mappings, listed after the phase group.
        /// </summary>
        public Mapping GroundQuantityMapping { get; set; }
        public Mapping GroundSizeMapping { get; set; }
        public Mapping GroundTypeMapping { get; set; }
        public Mapping GroundInsulationMapping { get; set; }

        /// <summary>
        /// Totals, installation type and status mappings, listed after the ground group.
        /// </summary>
        public Mapping InstallationTypeMapping { get; set; }
        public Mapping TotalConduitLengthMapping { get; set; }
        public Mapping TotalWireLengthMapping { get; set; }
        public Mapping TotalConduitBendAnglesMapping { get; set; }
        public Mapping StatusMapping { get; set; }

        /// <summary>
        /// Nine custom slots, gathered last in numeric order.
        /// </summary>
        public Mapping Custom1Mapping { get; set; }
        public Mapping Custom2Mapping { get; set; }
        public Mapping Custom3Mapping { get; set; }
        public Mapping Custom4Mapping { get; set; }
        public Mapping Custom5Mapping { get; set; }
        public Mapping Custom6Mapping { get; set; }
        public Mapping Custom7Mapping { get; set; }
        public Mapping Custom8Mapping { get; set; }
        public Mapping Custom9Mapping { get; set; }


        /// <summary>
        /// Only the header settings get defaults; every Mapping stays null until a caller assigns
        /// it.
        /// </summary>
        public WorksheetMap()
        {
            this.ColumnHeaderRowCount = 1;
            this.ColumnHeaderStartRow = 1;     
        }

        /// <summary>
        /// Builds a fresh list on each call, so callers may change it freely. Order follows the
        /// checks below, not alphabetical order. Names are not de-duplicated, so if RunID and
        /// Custom1 both map to "Run" the result is ["Run", "Run"]. With no usable mappings it
        /// returns an empty list, never null.
        /// </summary>
        public List<string> GetAllMappedParameterNames()
        {
            List<string> output = new List<string>();

            // Each check below applies the same rule: the mapping must exist and its ParameterName
            // must be non-null and non-empty. Whitespace-only names still pass.
            if (this.RunIDMapping != null && !string.IsNullOrEmpty(this.RunIDMapping.ParameterName))
            {
                output.Add(this.RunIDMapping.ParameterName);
            }

            if (this.EquipmentOriginMapping != null && !string.IsNullOrEmpty(this.EquipmentOriginMapping.ParameterName))
            {
                output.Add(this.EquipmentOriginMapping.ParameterName);
            }

            if (this.OriginLocationMapping != null && !string.IsNullOrEmpty(this.OriginLocationMapping.ParameterName))
            {
                output.Add(this.OriginLocationMapping.ParameterName);
            }

            if (this.EquipmentDestinationMapping != null && !string.IsNullOrEmpty(this.EquipmentDestinationMapping.ParameterName))
            {
                output.Add(this.EquipmentDestinationMapping.ParameterName);
            }

            if (this.DestinationLocationMapping != null && !string.IsNullOrEmpty(this.DestinationLocationMapping.ParameterName))
            {
                output.Add(this.DestinationLocationMapping.ParameterName);
            }

            if (this.EquipmentSizeMapping != null && !string.IsNullOrEmpty(this.EquipmentSizeMapping.ParameterName))
            {
                output.Add(this.EquipmentSizeMapping.ParameterName);
            }

            // The panel group starts here, after the six endpoint and equipment checks.
            if (this.PanelTypeMapping != null && !string.IsNullOrEmpty(this.PanelTypeMapping.ParameterName))
            {
                output.Add(this.PanelTypeMapping.ParameterName);
            }

            if (this.VoltageMapping != null && !string.IsNullOrEmpty(this.VoltageMapping.ParameterName))
            {
                output.Add(this.VoltageMapping.ParameterName);
            }

            if (this.PanelAicRatingMapping != null && !string.IsNullOrEmpty(this.PanelAicRatingMapping.ParameterName))
            {
                output.Add(this.PanelAicRatingMapping.ParameterName);
            }

            if (this.PanelFeedLocationMapping != null && !string.IsNullOrEmpty(this.PanelFeedLocationMapping.ParameterName))
            {
                output.Add(this.PanelFeedLocationMapping.ParameterName);
            }

            // Feeder tag and sets checks.
            if (this.FeederTagMapping != null && !string.IsNullOrEmpty(this.FeederTagMapping.ParameterName))
            {
                output.Add(this.FeederTagMapping.ParameterName);
            }

            if (this.FeederSetsMapping != null && !string.IsNullOrEmpty(this.FeederSetsMapping.ParameterName))
            {
                output.Add(this.FeederSetsMapping.ParameterName);
            }

            // Carrier size and type checks.
            if (this.CarrierSizeMapping != null && !string.IsNullOrEmpty(this.CarrierSizeMapping.ParameterName))
            {
                output.Add(this.CarrierSizeMapping.ParameterName);
            }

            if (this.CarrierTypeMapping != null && !string.IsNullOrEmpty(this.CarrierTypeMapping.ParameterName))
            {
                output.Add(this.CarrierTypeMapping.ParameterName);
            }

            // General wire checks, kept separate from the neutral, phase and ground checks that
            // follow.
            if (this.WireDatabaseMapping != null && !string.IsNullOrEmpty(this.WireDatabaseMapping.ParameterName))
            {
                output.Add(this.WireDatabaseMapping.ParameterName);
            }

            if (this.WireQuantityMapping != null && !string.IsNullOrEmpty(this.WireQuantityMapping.ParameterName))
            {
                output.Add(this.WireQuantityMapping.ParameterName);
            }

            if (this.WireSizeMapping != null && !string.IsNullOrEmpty(this.WireSizeMapping.ParameterName))
            {
                output.Add(this.WireSizeMapping.ParameterName);
            }

            if (this.WireTypeMapping != null && !string.IsNullOrEmpty(this.WireTypeMapping.ParameterName))
            {
                output.Add(this.WireTypeMapping.ParameterName);
            }

            if (this.WireInsulationMapping != null && !string.IsNullOrEmpty(this.WireInsulationMapping.ParameterName))
            {
                output.Add(this.WireInsulationMapping.ParameterName);
            }

            // Neutral conductor checks.
            if (this.NeutralWireQuantityMapping != null && !string.IsNullOrEmpty(this.NeutralWireQuantityMapping.ParameterName))
            {
                output.Add(this.NeutralWireQuantityMapping.ParameterName);
            }

            if (this.NeutralWireSizeMapping != null && !string.IsNullOrEmpty(this.NeutralWireSizeMapping.ParameterName))
            {
                output.Add(this.NeutralWireSizeMapping.ParameterName);
            }

            if (this.NeutralWireTypeMapping != null && !string.IsNullOrEmpty(this.NeutralWireTypeMapping.ParameterName))
            {
                output.Add(this.NeutralWireTypeMapping.ParameterName);
            }

            if (this.NeutralWireInsulationMapping != null && !string.IsNullOrEmpty(this.NeutralWireInsulationMapping.ParameterName))
            {
                output.Add(this.NeutralWireInsulationMapping.ParameterName);
            }

            // Phase conductor checks.
            if (this.PhaseWireQuantityMapping != null && !string.IsNullOrEmpty(this.PhaseWireQuantityMapping.ParameterName))
            {
                output.Add(this.PhaseWireQuantityMapping.ParameterName);
            }

            if (this.PhaseWireSizeMapping != null && !string.IsNullOrEmpty(this.PhaseWireSizeMapping.ParameterName))
            {
                output.Add(this.PhaseWireSizeMapping.ParameterName);
            }

            if (this.PhaseWireTypeMapping != null && !string.IsNullOrEmpty(this.PhaseWireTypeMapping.ParameterName))
            {
                output.Add(this.PhaseWireTypeMapping.ParameterName);
            }

            if (this.PhaseWireInsulationMapping != null && !string.IsNullOrEmpty(this.PhaseWireInsulationMapping.ParameterName))
            {
                output.Add(this.PhaseWireInsulationMapping.ParameterName);
            }

            // Ground conductor checks.
            if (this.GroundQuantityMapping != null && !string.IsNullOrEmpty(this.GroundQuantityMapping.ParameterName))
            {
                output.Add(this.GroundQuantityMapping.ParameterName);
            }

            if (this.GroundSizeMapping != null && !string.IsNullOrEmpty(this.GroundSizeMapping.ParameterName))
            {
                output.Add(this.GroundSizeMapping.ParameterName);
            }

            if (this.GroundTypeMapping != null && !string.IsNullOrEmpty(this.GroundTypeMapping.ParameterName))
            {
                output.Add(this.GroundTypeMapping.ParameterName);
            }

            if (this.GroundInsulationMapping != null && !string.IsNullOrEmpty(this.GroundInsulationMapping.ParameterName))
            {
                output.Add(this.GroundInsulationMapping.ParameterName);
            }

            // Installation type and the three total mappings.
            if (this.InstallationTypeMapping != null && !string.IsNullOrEmpty(this.InstallationTypeMapping.ParameterName))
            {
                output.Add(this.InstallationTypeMapping.ParameterName);
            }

            if (this.TotalConduitLengthMapping != null && !string.IsNullOrEmpty(this.TotalConduitLengthMapping.ParameterName))
            {
                output.Add(this.TotalConduitLengthMapping.ParameterName);
            }

            if (this.TotalWireLengthMapping != null && !string.IsNullOrEmpty(this.TotalWireLengthMapping.ParameterName))
            {
                output.Add(this.TotalWireLengthMapping.ParameterName);
            }

            if (this.TotalConduitBendAnglesMapping != null && !string.IsNullOrEmpty(this.TotalConduitBendAnglesMapping.ParameterName))
            {
                output.Add(this.TotalConduitBendAnglesMapping.ParameterName);
            }

            // Status is the last fixed field before the custom slots.
            if (this.StatusMapping != null && !string.IsNullOrEmpty(this.StatusMapping.ParameterName))
            {
                output.Add(this.StatusMapping.ParameterName);
            }

            // Custom slots are appended in numeric order, 1 through 9.
            if (this.Custom1Mapping != null && !string.IsNullOrEmpty(this.Custom1Mapping.ParameterName))
            {
                output.Add(this.Custom1Mapping.ParameterName);
            }

            if (this.Custom2Mapping != null && !string.IsNullOrEmpty(this.Custom2Mapping.ParameterName))
            {
                output.Add(this.Custom2Mapping.ParameterName);
            }

            if (this.Custom3Mapping != null && !string.IsNullOrEmpty(this.Custom3Mapping.ParameterName))
            {
                output.Add(this.Custom3Mapping.ParameterName);
            }

            if (this.Custom4Mapping != null && !string.IsNullOrEmpty(this.Custom4Mapping.ParameterName))
            {
                output.Add(this.Custom4Mapping.ParameterName);
            }

            if (this.Custom5Mapping != null && !string.IsNullOrEmpty(this.Custom5Mapping.ParameterName))
            {
                output.Add(this.Custom5Mapping.ParameterName);
            }

            if (this.Custom6Mapping != null && !string.IsNullOrEmpty(this.Custom6Mapping.ParameterName))
            {
                output.Add(this.Custom6Mapping.ParameterName);
            }

            if (this.Custom7Mapping != null && !string.IsNullOrEmpty(this.Custom7Mapping.ParameterName))
            {
                output.Add(this.Custom7Mapping.ParameterName);
            }

            if (this.Custom8Mapping != null && !string.IsNullOrEmpty(this.Custom8Mapping.ParameterName))
            {
                output.Add(this.Custom8Mapping.ParameterName);
            }

            if (this.Custom9Mapping != null && !string.IsNullOrEmpty(this.Custom9Mapping.ParameterName))
            {
                output.Add(this.Custom9Mapping.ParameterName);
            }

            // The list holds at most one entry per Mapping property checked above.
            return output;
        }
    }
}
