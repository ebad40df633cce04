using System;

namespace MyClasses
{
    /// <summary>
    /// Unix time helpers. CurrentUnixTime and TomorrowUnixTime are in milliseconds (analytics
    /// durations); the conversions to and from DateTime are in seconds (save-slot times).
    /// </summary>
    public static class MyTime
    {
        private static readonly DateTime UNIX_EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Now, in milliseconds since the Unix epoch.
        /// </summary>
        public static long CurrentUnixTime
        {
            get { return (long)(DateTime.UtcNow - UNIX_EPOCH).TotalMilliseconds; }
        }

        /// <summary>
        /// The next local midnight, in milliseconds since the Unix epoch.
        /// </summary>
        public static long TomorrowUnixTime
        {
            get { return (long)(DateTime.Today.AddDays(1).ToUniversalTime() - UNIX_EPOCH).TotalMilliseconds; }
        }

        /// <summary>
        /// Seconds since the Unix epoch for a date read as UTC, e.g. a server's "dd/MM/yyyy
        /// HH:mm:ss" date. Only a date marked Local is shifted to UTC first.
        /// </summary>
        public static long ConvertDateTimeToUnixTime(DateTime dateTime)
        {
            if (dateTime.Kind == DateTimeKind.Local)
                dateTime = dateTime.ToUniversalTime();
            return (long)(DateTime.SpecifyKind(dateTime, DateTimeKind.Utc) - UNIX_EPOCH).TotalSeconds;
        }

        /// <summary>
        /// Seconds since the Unix epoch for a date in local time. A date already marked UTC is
        /// taken as it is.
        /// </summary>
        public static long ConvertDateLocalTimeToUnixTime(DateTime dateTime)
        {
            if (dateTime.Kind != DateTimeKind.Utc)
                dateTime = DateTime.SpecifyKind(dateTime, DateTimeKind.Local).ToUniversalTime();
            return (long)(dateTime - UNIX_EPOCH).TotalSeconds;
        }

        /// <summary>
        /// The UTC date that lies the given number of seconds after the Unix epoch.
        /// </summary>
        public static DateTime GetTimeSinceUnixEpoch(long unixTime)
        {
            return UNIX_EPOCH.AddSeconds(unixTime);
        }
    }
}
