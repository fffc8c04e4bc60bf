/*
 * Holds two internal enums: SelectionType, labelled scopes from model to view, and UnitType, the
 * quantity kinds that IUnitFormatter formats and reads.
 */
using Autodesk.Revit.DB;
using ObroLix;
using BradeLia.Geometry;
using BradeLia.Common.Enumerations;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.ComponentModel;
using ObroLix.DrawingAndProductivity;

namespace ObroLix.HELPERS
{
    internal enum SelectionType
    {
        [Description("None")]
        None = 0,
        [Description("Model")]
        Model = 1,
        [Description("Specific Elements")]
        SpecificElements = 2,
        [Description("View")]
        View = 3,
    }

    /// <summary>
    /// Only PipeLength is numbered explicitly; the rest count up from it, so Length is 1 and Angle
    /// is 14, and inserting a member renumbers all later ones.
    /// </summary>
    internal enum UnitType
    {
        PipeLength = 0,
        Length,
        LengthInches,
        Weight,
        Diameter,
        Pressure,
        Volume,
        Flow,
        Velocity,
        Density,
        Area,
        PipeSize,
        Number,
        Kfactor,
        Angle,
    }
}
