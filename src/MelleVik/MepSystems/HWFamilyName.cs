/*
 * Holds fixed lists of family names that are used to recognise hanger, seismic support and nested
 * component instances by their family name. The getters hand out new lists, so callers never
 * receive the arrays themselves.
 */
using System.Collections.Generic;
using System.Linq;

namespace MelleVik.MepSystems
{
    /// <summary>
    /// The names of the hanger and seismic support families the add-in places, and of the
    /// families nested in them.
    /// </summary>
    public static class HWFamilyName
    {
        /// <summary>
        /// The hanger checks match these names by exact, case-sensitive equality, so a family whose
        /// name differs in any character is not treated as a hanger.
        /// </summary>
        public static readonly string[] HangerFamilyNames =
        {
            "BRATERIO RT-01", "BRATERIO RT-02", "BRATERIO RT-03", "BRATERIO RT-04", "BRATERIO RT-05",
            "BRATERIO DVS", "BRATERIO DST", "BRATERIO SST", "BRATERIO SVS"
        };

        public static readonly string[] SeismicSupportFamilyNames = { "BRATERIO Seismic Support", "Gripple Seismic Kit" };

        /// <summary>
        /// This array is private, so callers reach these names only through the copy that the
        /// getter below returns.
        /// </summary>
        static readonly string[] NestedComponentFamilyNames =
        {
            "BRATERIO Atomic+ Undercut", "BRATERIO Bang It", "BRATERIO DDI+", "BRATERIO Hangermate+ Concrete",
            "BRATERIO Hangermate+ Steel", "BRATERIO Hangermate+ Wood", "BRATERIO Mini Undercut+", "BRATERIO Pin",
            "BRATERIO Power Bolt+", "BRATERIO Power-Stud+ HD5", "BRATERIO Power-Stud SD1", "BRATERIO Power-Stud SD2",
            "BRATERIO Power-Stud SD4", "BRATERIO Power-Stud SD6", "BRATERIO Screw Bolt+", "BRATERIO Snake+",
            "BRATERIO Vertigo+ Concrete", "BRATERIO Vertigo+ Steel", "BRATERIO Vertigo+ Wood", "BRATERIO Wedge Bolt+",
            "BRATERIO Wood Knocker 2", "HW Cable", "HW Channel Strut", "HW Hanger Clamp - Conduit", "Gripple Cable",
            "Gripple Eyelet End Fitting", "Gripple Retrofit Bracket", "Gripple Rod Stiffener", "Gripple Standard Bracket",
            "HW Hardware 01", "HW Hanger Clamp - Round Hanger Strap", "HW Hanger Clamp - Round Two Piece Strap Double Support",
            "HW Hanger Clamp - Standard Clevis", "HW Hanger Clamp - Standard Clevis With Roller", "HW Steel Weld Lug",
            "HW Steel Angle - L", "HW Strap", "HW Threaded Rod", "HW Threaded Rod - Stiffened"
        };

        /// <summary>
        /// Hanger names come first, then seismic names. Each call builds a new list, so callers may
        /// change it without touching the arrays.
        /// </summary>
        public static List<string> GetAllHangerAndSeismicSupportFamilyNames()
        {
            return HangerFamilyNames.Concat(SeismicSupportFamilyNames).ToList();
        }

        /// <summary>
        /// Returns a fresh list so that the private array cannot be altered from outside.
        /// </summary>
        public static List<string> GetAllHangerAndSeismicSupportNestedComponentFamilyNames()
        {
            return NestedComponentFamilyNames.ToList();
        }
    }
}
