namespace BradeLia.Net.Utilities
{
    public enum FileExportDelimiter
    {
        /// <summary>
        ///     None.
        /// </summary>
        [System.ComponentModel.Description("None")]
        None,

        /// <summary>
        ///     Comma.
        /// </summary>
        [System.ComponentModel.Description("Comma")]
        Comma,

        /// <summary>
        ///     Tab.
        /// </summary>
        [System.ComponentModel.Description("Tab")]
        Tab,

        /// <summary>
        ///     Space.
        /// </summary>
        [System.ComponentModel.Description("Space")]
        Space,

        /// <summary>
        ///     Semicolon.
        /// </summary>
        [System.ComponentModel.Description("Semicolon")]
        Semicolon
    }
}
