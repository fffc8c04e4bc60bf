namespace BradeLia.RevitJournaling
{
    public enum LineType
    {
        Default = 0,
        Blank,
        /// <summary>
        /// Only lines of this type record actions taken from the UI.
        /// </summary>
        Command, // Actions performed from the UI
        Comment
    }
}
