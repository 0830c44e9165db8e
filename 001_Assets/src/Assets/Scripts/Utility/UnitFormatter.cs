using System;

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
        /// A depth recorded in unitSystem, in the user's length unit with that unit, e.g. 30.48
        /// metres shown in imperial units give "100.0 ft".
        /// </summary>
        public static string AutomaticConverterString(double depth, int unitSystem, int decimalPlaces = 1)
        {
            float converted = UnitConverter.ConvertDepth((float)depth, unitSystem, (int)Settings.LengthUnit);
            string unit = Settings.LengthUnit == Settings.LengthUnits.Metric ? "m" : "ft";
            return converted.ToString("F" + decimalPlaces) + " " + unit;
        }

        /// <summary>
        /// Minutes and seconds, e.g. 2745 seconds give "45:45".
        /// </summary>
        public static string FriendlyTimeFromSeconds(double seconds)
        {
            TimeSpan time = TimeSpan.FromSeconds(seconds);
            return $"{(int)time.TotalMinutes}:{time.Seconds:00}";
        }
    }
}
