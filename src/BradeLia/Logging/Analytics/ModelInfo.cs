namespace BradeLia.Logging.Analytics
{
    /// <summary>
    /// The model a command ran on, as its result record reports it.
    /// </summary>
    public class ModelInfo
    {
        public string Title { get; set; }
        public string PathName { get; set; }
        public bool IsFamilyDocument { get; set; }
        public bool IsWorkshared { get; set; }
        /// <summary>
        /// Null unless the element count was asked for.
        /// </summary>
        public int? ElementCount { get; set; }
    }
}
