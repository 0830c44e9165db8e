/*
 * Date helpers that parse text into a nullable DateTime, take the latest of several values, and
 * normalise a value's Kind to UTC.
 */
using System;
using System.Linq;

namespace Assets.Scripts.Utility
{
    public static class DateTimeUtility
    {
        public static DateTime? ParseDateTimeFromCommonString(string sDate)
        {
            DateTime iDate;

            // Parsing uses the current culture, and unparsable text yields null instead of
            // throwing.
            if (DateTime.TryParse(sDate, out iDate))
            {
                return iDate;
            }

            return null;
        }

        /// <summary>
        /// Finds and returns the maximum datetime out of all passed in datetimes
        /// </summary>
        /// <param name="dateTimes">A list of DateTimes</param>
        /// <returns>The maximum DateTime</returns>
        public static DateTime Max(params DateTime[] dateTimes)
        {
            return dateTimes.Max();
        }

        public static DateTime HandleDateTimeKindForUtcFromExternalSource(DateTime dateTime)
        {
            // Unspecified values are taken as already UTC and only relabelled, with the clock time
            // unchanged; Local values are shifted to UTC; Utc values pass through as they are.
            switch (dateTime.Kind)
            {
                case DateTimeKind.Unspecified:
                    dateTime = DateTime.SpecifyKind(dateTime, DateTimeKind.Utc);
                    break;
                case DateTimeKind.Local:
                    dateTime = dateTime.ToUniversalTime();
                    break;
            }
            return dateTime;
        }
    }
}
