using System;
using System.Globalization;
using Assets.Scripts.UI;

namespace Assets.Scripts.Utility
{
    /// <summary>
    /// Number and unit formatting for display.
    /// </summary>
    public static class UnitFormatter
    {
        /// <summary>
        /// 3.456 gives 3.46.
        /// </summary>
        public static float Round2DecimalPlaces(float value)
        {
            return (float)Math.Round(value, 2);
        }

        /// <summary>
        /// A depth given in the unit system it was logged in (Settings.LengthUnits), converted to
        /// the user's length unit, with that unit: 31.5 m for an imperial user gives "103.3 ft".
        /// </summary>
        public static string AutomaticConverterString(double value, int unitSystem, int decimals = 1)
        {
            var converted = UnitConverter.ConvertDepth((float)value, unitSystem, (int)Settings.LengthUnit);
            return Math.Round(converted, decimals).ToString("F" + decimals, CultureInfo.InvariantCulture) + " " + Settings.FriendlyLengthUnit;
        }

        /// <summary>
        /// 3725 seconds gives "1:02:05", 754 gives "12:34".
        /// </summary>
        public static string FriendlyTimeFromSeconds(int seconds)
        {
            var time = TimeSpan.FromSeconds(seconds);
            return time.TotalHours >= 1
                ? string.Format(CultureInfo.InvariantCulture, "{0}:{1:00}:{2:00}", (int)time.TotalHours, time.Minutes, time.Seconds)
                : string.Format(CultureInfo.InvariantCulture, "{0}:{1:00}", time.Minutes, time.Seconds);
        }

        /// <summary>
        /// A depth already in the user's length unit, coloured as a value with its unit:
        /// 31.46 gives "31.5 m".
        /// </summary>
        public static string FriendlyDepthWithUIStandardsFrom(double depth)
        {
            return UIStandards.ApplyValueColour(depth.ToString("0.0", CultureInfo.InvariantCulture) + " ") + UIStandards.ApplyUnitsColour(Settings.FriendlyLengthUnit);
        }

        /// <summary>
        /// FriendlyTimeFromSeconds coloured as a value.
        /// </summary>
        public static string FriendlyTimeFromSecondsWithUIStandards(double seconds)
        {
            return UIStandards.ApplyValueColour(FriendlyTimeFromSeconds((int)Math.Round(seconds)));
        }

        /// <summary>
        /// The time of day in the user's time format: 14:05 gives "2:05 PM" (AMPM) or "14:05".
        /// </summary>
        public static string FormatTime(DateTime dateTime, Settings.TimeUnits timeFormat)
        {
            return dateTime.ToString(timeFormat == Settings.TimeUnits.AMPM ? "h:mm tt" : "HH:mm", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The date in the given date format and the time in 12 or 24 hours: 2026-02-03 14:05
        /// with MDY and AMPM gives "02/03/2026 2:05 PM".
        /// </summary>
        public static string FormatDateTimeString(DateTime value, Settings.TimeUnits timeFormat, Settings.DateTimeUnits dateFormat)
        {
            var date = dateFormat == Settings.DateTimeUnits.YMD ? Settings.YEAR_MONTH_DAY
                : dateFormat == Settings.DateTimeUnits.DMY ? Settings.DAY_MONTH_YEAR : Settings.MONTH_DAY_YEAR;
            var time = timeFormat == Settings.TimeUnits.HRS24 ? "HH:mm" : "h:mm tt";
            return value.ToString(date + " " + time, CultureInfo.InvariantCulture);
        }
    }
}
