/*
 * Names the dimension kinds, each with a Description label, numbered in blocks of hundreds so
 * related kinds share a leading digit.
 */
using System.ComponentModel;

namespace Dimensions.Common.Enumerations
{
    public enum BradeLiaDimensions
    {
        /// <summary>
        /// None alone has no Description attribute, so code that reads labels must handle its
        /// absence.
        /// </summary>
        None = 0,

        // Angular Dimensions
        [Description("Angles")]
        Angles = 100,
        [Description("Rotations")]
        Rotations = 101,

        // Hanger Dimensions
        [Description("Hangers")]
        Hangers = 200,

        // Run Dimensions (Linear Dimension)
        [Description("Overall Runs")]
        OverallRuns = 201,
        /// <summary>
        /// Hangers holds 200, so the run dimension values continue from 201 inside the same
        /// hundred.
        /// </summary>
        [Description("Overall Edge to Edge")]
        OverallEdgeToEdge = 202,
        [Description("Rollings Offsets")]
        RollingOffsets = 203,
        [Description("Straights")]
        Straights = 204,

        // Dimension From Points (Linear Dimension)
        [Description("[Piping] OLets")]
        OLets = 300,

        // Dimension From Points (Linear Dimension)
        [Description("[Duct] Offsets")]
        Offsets = 400,
        [Description("[Duct] Taps")]
        Taps = 401,

        // Plan Dimensions
        [Description("[Plan Only] Grid to Grid")]
        GridToGrid = 500,
        [Description("[Plan Only] Layout")]
        Layout = 501,
    }
}
