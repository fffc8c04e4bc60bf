/*
 * Lists view orientation choices with display labels: fit-based options, sheet alignments,
 * elevation faces and compass directions.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;

namespace ViewFrames_Revit
{
    public enum ViewOrientationOptions
    {
        /// <summary>
        /// Default is value 0, so an unset field holds Default.
        /// </summary>
        [Description("Default")]
        Default,
        [Description("Best Fit")]
        BestFit,
        [Description("Perpendicular to Best Fit")]
        PerpendicularElevation,
        [Description("Horizontal On Sheet")]
        HorizontalOnSheet,
        [Description("Vertical On Sheet")]
        VerticalOnSheet,
        [Description("Front")]
        Front,
        [Description("Back")]
        Back,
        [Description("Right")]
        Right,
        [Description("Left")]
        Left,
        /// <summary>
        /// The members from SE to S are abbreviated, and each Description spells out the direction,
        /// for example SE is South East.
        /// </summary>
        [Description("South East")]
        SE,
        [Description("South West")]
        SW,
        [Description("North East")]
        NE,
        [Description("North West")]
        NW,
        [Description("North")]
        N,
        [Description("East")]
        E,
        [Description("West")]
        W,
        [Description("South")]
        S,
    }
}
