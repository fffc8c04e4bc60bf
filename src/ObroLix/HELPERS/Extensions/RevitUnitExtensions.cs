using Autodesk.Revit.DB;

namespace ObroLix.HELPERS.Extensions
{
    /// <summary> Values shown in the document's units, by the add-in's unit types. </summary>
    internal static class RevitUnitExtensions
    {
        /// <summary> The spec of a unit type; Number for the kinds with no spec of their own here. </summary>
        internal static ForgeTypeId GetUnitType(RevitUnitType unitType)
        {
            switch (unitType)
            {
                case RevitUnitType.Angle: return SpecTypeId.Angle;
                case RevitUnitType.Area: return SpecTypeId.Area;
                case RevitUnitType.HVAC_Density: return SpecTypeId.HvacDensity;
                case RevitUnitType.Length: return SpecTypeId.Length;
                case RevitUnitType.Mass: return SpecTypeId.Mass;
                case RevitUnitType.MassPerUnitArea: return SpecTypeId.MassPerUnitArea;
                case RevitUnitType.MassPerUnitLength: return SpecTypeId.MassPerUnitLength;
                case RevitUnitType.PipeSize: return SpecTypeId.PipeSize;
                case RevitUnitType.Piping_Volume: return SpecTypeId.Volume;
                case RevitUnitType.Weight: return SpecTypeId.Force;
                default: return SpecTypeId.Number;
            }
        }

        /// <summary> value (internal units) as text in units; maxAccuracy is kept for the callers written for Revit's older form. </summary>
        internal static string Format(this Units units, RevitUnitType unitType, double value, bool maxAccuracy = false, bool forEditing = false, FormatValueOptions formatValueOptions = null)
        {
            return UnitFormatUtils.Format(units, GetUnitType(unitType), value, forEditing, formatValueOptions);
        }
    }
}
