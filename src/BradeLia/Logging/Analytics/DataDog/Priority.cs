/*
 * String constants for priority; only normal and low are defined.
 */
namespace BradeLia.Logging.Analytics.DataDog
{
    public static class Priority
    {
        public const string
            Normal = "normal",
            Low = "low";
    }
}
