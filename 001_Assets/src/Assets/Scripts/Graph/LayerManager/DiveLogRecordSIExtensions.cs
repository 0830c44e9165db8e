using Assets.Scripts.Utility;
using Newtonsoft.Json;

namespace Assets.Scripts.Graph.LayerManager.DiveProfileModel.FlatModels
{
    public static class DiveLogRecordSIExtensions
    {
        /// <summary>
        /// A copy of the record with its depth in metres and its water temperature in Celsius,
        /// read in the units of its log: free-dive samples hold a pressure in millibars, other
        /// samples the header's depth unit, and imperial logs record Fahrenheit.
        /// </summary>
        public static DiveLogRecord ToSIUnits(this DiveLogRecord record, DiveLog diveLog)
        {
            var copy = JsonConvert.DeserializeObject<DiveLogRecord>(JsonConvert.SerializeObject(record));
            var header = diveLog.DiveLogHeader;

            if (header.DisplayMode == (int) DiveMode.FreeDive)
            {
                copy.Depth = UnitConverter.Convert_pressure_mBars_to_depth_m_f(record.Depth, header.SurfacePressure, header.Salinity);
            }
            else
            {
                copy.Depth = UnitConverter.ToMeters(record.Depth, header.DepthUnitSystem);
                if (!header.DepthUnitsAreMetric())
                {
                    copy.WaterTemperature = (int) UnitConverter.FahrenheitToCelsius(record.WaterTemperature);
                }
            }

            return copy;
        }
    }
}
