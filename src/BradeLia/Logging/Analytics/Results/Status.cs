namespace BradeLia.Logging.Analytics.Results
{
    /// <summary>
    /// The outcome a tracked command or event records; None until one is set.
    /// </summary>
    public enum Status
    {
        None = 0,
        Succeeded = 1,
        Cancelled = 2,
        Failed = 3
    }

    /// <summary>
    /// What a <see cref="ResultTracker"/> records about one run.
    /// </summary>
    public class CommandResults
    {
        public Status ResultStatus { get; set; } = Status.None;
    }
}
