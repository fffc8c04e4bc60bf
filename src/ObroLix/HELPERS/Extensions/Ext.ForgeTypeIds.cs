/*
 * Two lists of Revit display units and unit types with no explicit numbers, so each value equals
 * its position in the list.
 */
using Autodesk.Revit.DB;

namespace ObroLix.HELPERS.Extensions
{
    /// <summary>
    /// DecimalFeet is 0 and SquareFeet is 15; any stored integer depends on this order staying
    /// fixed.
    /// </summary>
    enum RevitDisplayUnitType
    {
        DecimalFeet,
        DecimalInches,
        FeetPerSecond,
        FractionalFootInches,
        FractionalInches,
        Gallons,
        GallonsPerMinute,
        KilogramsMass,
        KilogramsMassPerSquareMeter,
        Millimeters,
        PoundsForce,
        PoundsForcePerSquareInch,
        PoundsMass,
        PoundsMassPerCubicFoot,
        PoundsMassPerSquareFoot,
        SquareFeet,
    }


    /// <summary>
    /// Angle is 0 and Weight is 14, counted in list order, so inserting a member shifts every later
    /// value.
    /// </summary>
    enum RevitUnitType
    {
        Angle,
        Area,
        HVAC_Density,
        Length,
        Mass,
        MassPerUnitArea,
        MassPerUnitLength,
        Number,
        PipeSize,
        Piping_Density,//: Piping general properties density
        Piping_Flow,
        Piping_Pressure,
        Piping_Velocity,
        Piping_Volume,
        Weight,
    }
}
