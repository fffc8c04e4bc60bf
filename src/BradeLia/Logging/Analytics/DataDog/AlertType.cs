/*
 * String constants for Datadog alert types, all lowercase, with multiword names joined by an
 * underscore, as in user_update.
 */
namespace BradeLia.Logging.Analytics.DataDog
{
    public static class AlertType
    {
        public const string
            Error = "error",
            Warning = "warning",
            Info = "info",
            Success = "success",
            UserUpdate = "user_update",
            Recommendation = "recommendation",
            SnapShot = "snapshot";
    }
}
