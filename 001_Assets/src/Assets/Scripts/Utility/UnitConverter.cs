using Assets.Scripts.DiveLogParser.Utility;
using System;
using System.Globalization;
using UnityEngine;

namespace Assets.Scripts.Utility
{
    /// <summary>
    /// Utility class that contains common and helpful unit conversions.
    /// Feet/meters, mbars,
    /// </summary>
    public class UnitConverter
    {
        public const float ACCEL_DUE_TO_GRAVITY = 9.807f;
        public const float PASCALS_PER_MBAR = 100;
        public const float PASCALS_AT_1_ATA = 101325;
        /// <summary>
        /// These are rounded factors and not exact inverses of each other: 1 m → 3.28 ft → 1.000 m
        /// only approximately.
        /// </summary>
        public const float FEET_PER_METER = 3.28f;
        public const float METERS_PER_FOOT = 0.30487806f;
        public const float ONE_ATA_IN_MBAR = 1013.25f;
        public const float BAR_PER_PSI = 0.0689476f;
        public const float PSI_PER_BAR = 14.5038f;
        public const float LITRES_PER_CUFT = 28.3168f;


        /// <summary>
        /// Convenience for converting depth to the default Settings.DepthUnits.
        /// This will save us later if the default should change to Imperial.
        /// </summary>
        /// <param name="depth">Measured in Unit System</param>
        /// <param name="unitSystem">(Settings.LengthUnits)</param>
        /// <returns>Depth measured in METRES</returns>
        public static float ToMeters(float value, int unitSystem)
        {
            if (unitSystem == (int)Settings.LengthUnits.Imperial)
            {
                return FeetToMeters(value);
            }
            else
            {
                return value;
            }
        }

        /// <summary>
        /// Convenience method for converting 
        /// </summary>
        /// <param name="numberValue"></param>
        /// <returns></returns>
        public static float FromMeters(float numberValue)
        {
            if (Settings.LengthUnit == Settings.LengthUnits.Imperial)
            {
                return MetersToFeet(numberValue);
            }
            return numberValue;
        }

        /// <summary>
        /// Convenience for converting depth to user currently-chosen display units (which might be the same units as the input value).
        /// </summary>
        /// <param name="value">Depth measured in source unit system</param>
        /// <param name="unitSystem">(EnumResources.UnitIdentifiers)</param>
        /// <param name="unitSystem">(EnumResources.UnitIdentifiers)</param>
        /// <returns>Depth measured in Settings.DepthUnit</returns>
        public static float ConvertDepth(float value, int unitSystem)
        {
            return ConvertDepth(value, unitSystem, (int)Settings.LengthUnit);
        }

        /// <summary>
        /// Any destination code other than Metric or Imperial returns 0. When the units differ, the
        /// source is assumed to be the other of the two systems.
        /// </summary>
        public static float ConvertDepth(float value, int sourceUnits, int destinationUnits)
        {
            // if already matching, no conversion needed, exit immediately
            if (sourceUnits.Equals(destinationUnits))
                return value;
            // now do conversion knowing that units don't match
            if (destinationUnits.Equals((int)Settings.LengthUnits.Metric))
                return FeetToMeters(value);
            if (destinationUnits.Equals((int)Settings.LengthUnits.Imperial))
                return MetersToFeet(value);

            return 0;
        }

        /// <summary>
        /// Convenience for converting from pressure to depth.
        /// </summary>
        /// <param name="gauge_pressure_mBars">in mbars</param>
        /// <param name="surface_pressure_mBars">in mbars</param>
        /// <param name="waterDensity_kg_per_m3" ></param>
        /// <returns>Depth measured in meters</returns>
        public static float Convert_pressure_mBars_to_depth_m_f(float gauge_pressure_mBars, float surface_pressure_mBars, float waterDensity_kg_per_m3)
        {
            // Subtracting the surface pressure turns absolute pressure into gauge pressure before
            // depth is derived.
            return Convert_absolute_pressure_mBars_to_depth_m_f(gauge_pressure_mBars - surface_pressure_mBars, waterDensity_kg_per_m3);
        }

        public static float Convert_depth_m_to_pressure_mBars(float meters, float surface_pressure_mBars, float waterDensity_kg_per_m3)
        {
            // For example, 10 m in water of density 1000 kg/m3 with 1013 mbar at the surface gives
            // 980.7 + 1013 ≈ 1993.7 mbar.
            return (meters * ACCEL_DUE_TO_GRAVITY * waterDensity_kg_per_m3) / (PASCALS_PER_MBAR) + surface_pressure_mBars;
        }

        public static float Convert_absolute_pressure_mBars_to_depth_m_f(float absolute_pressure_mBars, float waterDensity_kg_per_m3)
        {
            // The input is treated as the water column's own pressure, so passing absolute
            // pressure here includes the surface atmosphere in the depth.
            return (absolute_pressure_mBars * PASCALS_PER_MBAR) / (waterDensity_kg_per_m3 * ACCEL_DUE_TO_GRAVITY);
        }

        public static float PreciseRound(float num, int precision = 0)
        {
            //rules to avoid double rounding weirness
            //http://support.microsoft.com/?scid=kb%3Ben-us%3B196652&x=8&y=13
            if (precision == 0)
            {
                num = Mathf.Round(num);
            }
            else if (precision > 0)
            {
                //increase the precision
                precision = (int)Mathf.Pow(10, precision);
                // Precision 2 scales by 100, so 1.2345 becomes 1.23. A negative precision leaves
                // the value unchanged.
                num = Mathf.Round(num * precision) / precision; //round to precision then scale back down
            }
            return num;
        }

        /// <summary>
        /// Convert temperature from one unit to another.  Supports
        /// conversion from one to many.
        /// </summary>
        /// <param name="value">Value to convert</param>
        /// <param name="sourceUnits">Source units (EnumResources.TemperatureUnits.*)</param>
        /// <param name="destinationUnits">Destination Units (EnumResources.TemperatureUnits.*)</param>
        /// <returns>A converted and rounded decimal value</returns>
        public static float ConvertTemperature(float value, Settings.TemperatureUnits sourceUnits, Settings.TemperatureUnits destinationUnits)
        {
            // The result is rounded to 2 decimals, so 20 °C gives 68 °F. Any other pairing of
            // units returns the value unchanged.
            if (sourceUnits == Settings.TemperatureUnits.Celcius && destinationUnits == Settings.TemperatureUnits.Fahrenheit)
            {
                return PreciseRound(value * 1.8f + 32, 2);
            }
            else if (sourceUnits == Settings.TemperatureUnits.Fahrenheit && destinationUnits == Settings.TemperatureUnits.Celcius)
            {
                return PreciseRound((value - 32) / 1.8f, 2);
            }
            else
            {
                return value;
            }
        }

        public static float MetersToFeet(float meters)
        {
            return (float)(meters * FEET_PER_METER);
        }

        public static float FeetToMeters(float feet)
        {
            return feet * METERS_PER_FOOT;
        }

        /// <summary>
        /// Convert celsius to fahrenheit
        /// </summary>
        /// <param name="celsius">value to convert to fahrenheit</param>
        /// <returns>converted fahrenheit value</returns>
        public static float CelsiusToFahrenheit(float celsius)
        {
            var f = (1.8f * celsius) + 32;
            return PreciseRound(f, 5);
        }

        /// <summary>
        /// Convert fahrenheit to celsius
        /// </summary>
        /// <param name="fahrenheit">value to convert to celsius</param>
        /// <returns>converted celsius value</returns>
        public static float FahrenheitToCelsius(float fahrenheit)
        {
            var c = 5f / 9f * (fahrenheit - 32);
            return PreciseRound(c, 5);
        }

        public static float CelsiusToKelvin(float temp)
        {
            return temp + 273.15f;
        }

        public static float KelvinToCelcius(float temp)
        {
            return temp - 273.15f;
        }

        /// <summary>
        /// This converts a tank pressure value to the user's currently set Settings.TankUnit setting - in bar or psi
        /// </summary>
        /// <param name="valuePSI">the psi value to convert from</param>
        public static float ConvertTankUnits(float valuePSI)
        {
            return ConvertTankUnits(valuePSI, Settings.TankUnit);
        }

        /// <summary>
        /// Values are stored as PSI and converted only for Bar, trimmed to 2 decimals. For example,
        /// 3000 psi gives 206.84 bar.
        /// </summary>
        public static float ConvertTankUnits(float valuePSI, Settings.TankUnits tankUnits)
        {
            if (tankUnits == Settings.TankUnits.Bar)
            {
                return DiveLogUtil.Trim_Decimal(valuePSI * BAR_PER_PSI, 2);
            }
            else
            {
                return valuePSI;
            }
        }
        public static float ConvertTankUnitsToPSI(float value)
        {
            return ConvertTankUnitsToPSI(value, Settings.TankUnit);
        }
        /// <summary>
        /// Any unit other than PSI is treated as bar. For example, 200 bar divided by 0.0689476
        /// gives about 2900.75 psi.
        /// </summary>
        public static float ConvertTankUnitsToPSI(float value, Settings.TankUnits sourceUnits)
        {
            if (sourceUnits == Settings.TankUnits.PSI)
            {
                return value;
            }
            else
            {
                return DiveLogUtil.Trim_Decimal(value / BAR_PER_PSI, 2);
            }
        }

        /// <summary>
        /// Parses a culture-invariant stored psi string
        /// </summary>
        /// <param name="userPressureString">Culture-invariant string to parse</param>
        /// <param name="tankPressure">the parsed psi value</param>
        /// <returns></returns>
        public static bool ConvertUserGasInput_FromStorage_ToPsi(string userPressureString, out float tankPressure)
        {
            // NumberStyles.Any accepts thousands separators and currency symbols, and the
            // invariant culture treats "." as the decimal point.
            const NumberStyles VALID_NUMBER_STYLE = NumberStyles.Any;
            return float.TryParse(
                userPressureString,
                VALID_NUMBER_STYLE,
                CultureInfo.InvariantCulture,
                out tankPressure);
        }

        /// <summary>
        /// Reads the user's text in their own culture and writes invariant PSI with two decimals. A
        /// user entry of "200,5" bar in a comma-decimal locale is stored as "2907.99". Returns null
        /// when the text does not parse.
        /// </summary>
        public static string ConvertUserGasInput_ToCultureInvariantPsiStringForStorage(string userPressureString, Settings.TankUnits sourceUnits, CultureInfo currentCulture)
        {
            const NumberStyles VALID_NUMBER_STYLE = NumberStyles.Any;
            float tankPressureUi;
            if(!float.TryParse(
                userPressureString,
                VALID_NUMBER_STYLE,
                currentCulture,
                out tankPressureUi)) {
                return null;
            }

            float tankPressurePsi = ConvertTankUnitsToPSI(tankPressureUi, sourceUnits);
            
            return tankPressurePsi.ToString(("F"), CultureInfo.InvariantCulture);
        }

        public static float SecondsToMinutes(float value)
        {
            float returnVal = (value / 60);
            return returnVal;
        }

        public static float SecondsToHours(float value)
        {
            float returnVal = value / 3600;
            return returnVal;
        }
        public static float HoursToSeconds(float value)
        {
            return value * 3600;
        }
        public static float MinutesToSeconds(float value)
        {
            float returnVal = (value * 60);
            return returnVal;
        }

        public static float MsToSeconds(float ms)
        {
            return (ms / 1000);
        }
        public static float SecondsToMs(float seconds)
        {
            return (seconds * 1000);
        }

    }
}
