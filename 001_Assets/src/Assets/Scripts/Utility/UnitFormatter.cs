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
        /// The short name of a length unit (Settings.LengthUnits): "m" or "ft".
        /// </summary>
        public static string GetUnitString(int lengthUnit)
        {
            return (Settings.LengthUnits)lengthUnit == Settings.LengthUnits.Metric ? Settings.METERS : Settings.FEET;
        }

        /// <summary>
        /// A depth recorded in unitSystem shown in displayUnit with one decimal, coloured as a
        /// value with its unit: 10 m shown in feet gives "32.8ft".
        /// </summary>
        public static string GetDepthStringInColour(float depth, int unitSystem, int displayUnit)
        {
            var converted = UnitConverter.ConvertDepth(depth, unitSystem, displayUnit);
            return UIStandards.ApplyValueColour(converted.ToString("F1") + UIStandards.ApplyUnitsColour(GetUnitString(displayUnit)));
        }

        /// <summary>
        /// Hours and minutes: 3725 seconds give "1h 02min", 1500 give "25min".
        /// </summary>
        public static string GetFormattedTimeString(int seconds)
        {
            var time = TimeSpan.FromSeconds(seconds);
            return time.TotalHours >= 1
                ? (int)time.TotalHours + "h " + time.Minutes.ToString("00") + "min"
                : time.Minutes + "min";
        }

        /// <summary>
        /// GetFormattedTimeString coloured as a value with grey units.
        /// </summary>
        public static string GetFormattedTimeInColour(int seconds)
        {
            var time = TimeSpan.FromSeconds(seconds);
            var text = time.TotalHours >= 1
                ? (int)time.TotalHours + UIStandards.ApplyUnitsColour("h") + " " + time.Minutes.ToString("00") + UIStandards.ApplyUnitsColour("min")
                : time.Minutes + UIStandards.ApplyUnitsColour("min");
            return UIStandards.ApplyValueColour(text);
        }

        /// <summary>
        /// A surface interval given in minutes, as GetFormattedTimeInColour: 90 gives "1h 30min".
        /// </summary>
        public static string GetSurfaceIntervalStringInColour(int minutes)
        {
            return GetFormattedTimeInColour(minutes * 60);
        }

        /// <summary>
        /// The date in dateFormat and the time in timeFormat: "2026-01-01 2:05 PM".
        /// </summary>
        public static string FormatDateTimeString(DateTime dateTime, Settings.TimeUnits timeFormat, Settings.DateTimeUnits dateFormat)
        {
            var datePattern = dateFormat == Settings.DateTimeUnits.YMD ? Settings.YEAR_MONTH_DAY
                : dateFormat == Settings.DateTimeUnits.DMY ? Settings.DAY_MONTH_YEAR : Settings.MONTH_DAY_YEAR;
            return dateTime.ToString(datePattern, CultureInfo.InvariantCulture) + " " + FormatTime(dateTime, timeFormat);
        }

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
    }
}
