using Autodesk.Revit.DB;

namespace MelleVik.HELPERS
{
    /// <summary>
    /// Like MergedHangerInfo, but for terminating hanger definitions, and it also carries a
    /// projected location line. All values are set once in the constructor.
    /// </summary>
    class MergedTerminatingHangerInfo
    {
        /// <summary>
        /// The line is stored as given, and null is not checked.
        /// </summary>
        public MergedTerminatingHangerInfo(TerminatingHangerDefinition hangerDefinition, Autodesk.Revit.DB.Line projectedLocationBounds,
            double horzOffset, double vertOffset)
        {
            HangerDefinition = hangerDefinition;
            ProjectedLocationBounds = projectedLocationBounds;
            HorzOffset = horzOffset;
            VertOffset = vertOffset;
        }

        /// <summary>
        /// Gets the hanger definition.
        /// </summary>
        /// <value>
        /// The hanger definition.
        /// </value>
        public TerminatingHangerDefinition HangerDefinition { get; private set; }

        /// <summary>
        /// Gets the horz offset.
        /// </summary>
        /// <value>
        /// The horz offset.
        /// </value>
        public double HorzOffset { get; private set; }

        /// <summary>
        /// Gets the projected location bounds.
        /// </summary>
        /// <value>
        /// The projected location bounds.
        /// </value>
        public Line ProjectedLocationBounds { get; private set; }

        /// <summary>
        /// Gets the vert offset.
        /// </summary>
        /// <value>
        /// The vert offset.
        /// </value>
        public double VertOffset { get; private set; }

        /// <summary>
        /// Outputs the string containing relevant data for debugging purposes.
        /// </summary>
        /// <returns></returns>	
        public string DebugOutputString()
        {
            // This always returns an empty string, so debug output shows nothing for this type.
            return "";
        }
    }
}
