using System;

namespace PriraFen.Controllers_2_5
{
    /// <summary>
    /// Dates as the service's records hold them: whole seconds since 1970-01-01 UTC. A date's clock
    /// time is read as UTC (no time-zone shift), so a date sent and read back is the same date.
    /// </summary>
    public static class DateExtensions
    {
        private static readonly DateTime epoch = new DateTime(1970, 1, 1);

        public static long AsUnix(this DateTime date) => (long)(date - epoch).TotalSeconds;

        public static DateTime AsDateTime(this long unixSeconds) => epoch.AddSeconds(unixSeconds);
    }
}
