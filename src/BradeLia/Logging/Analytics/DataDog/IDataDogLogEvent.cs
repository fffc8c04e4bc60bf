/*
 * Describes a Datadog log event as read-only string properties that extend IDataDogObject;
 * property names are lowercase as they stand, such as ddsource and ddtags.
 */
namespace BradeLia.Logging.Analytics.DataDog
{
    public interface IDataDogLogEvent : IDataDogObject
    {
        #region Properties and Backing Fields

        string ddsource { get; }
        string message { get; }
        string ddtags { get; }
        string hostname { get; }
        string service { get; }
        string status { get; }
        string dd_environment { get; }
        string dd_service { get; }

        #endregion Properties and Backing Fields
    }
}
