using System;

namespace Assets.Scripts.Extensions
{
    /// <summary>
    /// Unix time (whole seconds, UTC) conversions used by the logs, which store times that way.
    /// </summary>
    public static class DateTimeExtensions
    {
        /// <summary>
        /// The receiver is ignored; callers write default(DateTime).FromUnixTimeStamp(t).
        /// </summary>
        public static DateTime FromUnixTimeStamp(this DateTime dateTime, uint unixTimeStamp)
        {
            return DateTime.UnixEpoch.AddSeconds(unixTimeStamp);
        }

        public static DateTime FromUnixTime(this uint unixTimeStamp)
        {
            return DateTime.UnixEpoch.AddSeconds(unixTimeStamp);
        }

        /// <summary>
        /// Times before 1970 give 0.
        /// </summary>
        public static uint ToUnixTimeStamp(this DateTime dateTime)
        {
            double seconds = (dateTime.ToUniversalTime() - DateTime.UnixEpoch).TotalSeconds;
            return seconds <= 0 ? 0 : (uint)seconds;
        }

        public static DateTime RemoveMs(this DateTime dateTime)
        {
            return new DateTime(dateTime.Ticks - dateTime.Ticks % TimeSpan.TicksPerSecond, dateTime.Kind);
        }

        /// <summary>
        /// The date and time for a default file name, with no characters a file system refuses,
        /// e.g. 2026-01-01 09-30-00.
        /// </summary>
        public static string ToFileSafeDate(this DateTime dateTime)
        {
            return dateTime.ToString("yyyy-MM-dd HH-mm-ss");
        }
    }
}
