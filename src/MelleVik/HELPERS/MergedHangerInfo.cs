using BradeLia.Logging;

namespace MelleVik.HELPERS
{
    /// <summary>
    /// Internal class used to contain projected bounding box merged info.
    /// </summary>
    class MergedHangerInfo
    {
        /// <summary>
        /// Holds a hanger definition together with its horizontal and vertical offsets. All values
        /// are set once here and are read-only afterwards.
        /// </summary>
        public MergedHangerInfo(HangerDefinition hangerDefinition, double horzOffset, double vertOffset)
        {
            HangerDefinition = hangerDefinition;
            HorzOffset = horzOffset;
            VertOffset = vertOffset;
        }

        /// <summary>
        /// Gets the hanger definition.
        /// </summary>
        /// <value>
        /// The hanger definition.
        /// </value>
        public HangerDefinition HangerDefinition { get; private set; }

        /// <summary>
        /// Gets the horz offset.
        /// </summary>
        /// <value>
        /// The horz offset.
        /// </value>
        public double HorzOffset { get; private set; }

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
