/*
 * Converts a parsed dive log into the xsd-generated `dive` object tree for XML output. Header
 * values fill the start-of-dive fields, footer values fill the end-of-dive fields, and the final
 * log supplies the product, model and feature fields. getRecordsFromDiveLog turns each displayable
 * sample into one record. Values are copied in the log's own units, and the imperialUnits flag
 * tells a reader which units they are in.
 */
using System.Linq;
using System.Collections.Generic;
using Assets.Scripts.Extensions;
using Assets.Scripts.Graph.Helpers;

namespace Assets.Scripts.Persistence.BriviNor.Extensions
{
    public static class DiveLogExtensions
    {
        /// <summary>
        /// The end date is the dive date plus the gap between the header and footer timestamps.
        /// Firmware and serial are written as uppercase hex, so 42 becomes "2A". computerFirmware
        /// and computerSoftwareVersion carry the same string.
        /// </summary>
        public static dive ToBriviNor(this DiveLog divelog)
        {
            DiveLogHeader header = divelog.DiveLogHeader;
            DiveLogFooter footer = divelog.DiveLogFooter;
            FinalLog final = divelog.FinalLog;

            // Footer minus header Unix timestamp; for example, a header of 1000 and a footer of
            // 4600 give 3600 s, so endDate falls one hour after startDate.
            System.TimeSpan diveTimeSpan = default(System.DateTime).FromUnixTimeStamp(divelog.DiveLogFooter.Timestamp) - default(System.DateTime).FromUnixTimeStamp(divelog.DiveLogHeader.Timestamp);

            // The version is written as an XML attribute only because versionSpecified is set to
            // true further down.
            var diveLog = new dive { version = 3 };
            // startDate and endDate use DateTime.ToString() with no format, so their text follows
            // the current culture.
            var diveDiveLog = new diveDiveLog
            {
                number = divelog.GetDiveNumber(),
                gfMin = header.GradientFactorLow,
                gfMax = header.GradientFactorHigh,
                surfaceMins = header.SurfaceTime,
                imperialUnits = !header.DepthUnitsAreMetric(),
                startBatteryVoltage = header.InternalBatteryVoltage,
                startCns = header.CnsPercent,
                startO2SensorStatus = header.O2Sensor1Status,
                logVersion = divelog.GetLogVersion(),
                decoModel = header.DecoModel,
                computerFirmware = header.FirmwareVersion.ToString("X"),
                sensorDisplay = header.SensorDisplay,
                startSurfacePressure = header.SurfacePressure,
                startLowSetPoint = header.LowPPO2Setpoint,
                startHighSetPoint = header.HighPPO2Setpoint,
                vpmbConservatism = header.VpmbConservatism,
                startDate = divelog.DiveLogDetails.DiveDate.ToString(),
                endDate = (divelog.DiveLogDetails.DiveDate + diveTimeSpan).ToString(),
                endBatteryVoltage = footer.InternalBatteryVoltage,
                endCns = footer.CnsPercent,
                endHighSetPoint = footer.HighPPO2Setpoint,
                endLowSetPoint = footer.LowPPO2Setpoint,
                endO2SensorStatus = footer.O2Sensor1Status,
                endSurfacePressure = footer.SurfacePressure,
                errorHistory = footer.ErrorFlags0,
                maxDepth = footer.MaxDiveDepth,
                maxTime = footer.DiveTimeInSeconds,
                computerSerial = divelog.GetSerialNumber().ToString("X"),
                computerSoftwareVersion = header.FirmwareVersion.ToString("X"),
                product = final.Product,
                computerModel = final.ComputerModel,
                features = final.Features,
                diveLogRecords = getRecordsFromDiveLog(divelog)
            };
            diveLog.diveLog = diveDiveLog;
            // XmlSerializer leaves out a value-type attribute whose companion Specified property
            // is false, so without this line the version would not appear.
            diveLog.versionSpecified = true;
            return diveLog;
        }

        /// <summary>
        /// Builds the per-sample records of the dive XML log format from the displayable records of a dive log.
        /// </summary>
        /// <param name="diveLog">The dive log to convert.</param>
        private static diveDiveLogDiveLogRecord[] getRecordsFromDiveLog(DiveLog diveLog)
        {
            List<diveDiveLogDiveLogRecord> output = new List<diveDiveLogDiveLogRecord>();

            // The sequence is copied into a list once so that Count and indexing are stable and
            // the sequence is not enumerated again on each pass.
            List<DiveLogRecord> displayableDiveLogRecords = diveLog.DisplayableDiveLogRecords.ToList();
            for (int i = 0; i < displayableDiveLogRecords.Count; i++)
            {
                DiveLogRecord diveLogRecord = displayableDiveLogRecords[i];
                // currentTime is (i + 1) times the header's sample rate, so the first sample sits
                // one interval after the start; at 10000 ms the records read 10000, 20000, 30000.
                // The circuit setting is the name of the mode derived from both the circuit mode
                // and the switch type. The next-stop values fill the firstStop fields.
                var record = new diveDiveLogDiveLogRecord()
                {
                    gasTime = diveLogRecord.Get_GasTime_Message(),
                    sensor1Millivolts = diveLogRecord.Sensor1Millivolts,
                    currentCircuitSetting = (DiveLogRecord.GetDiveMode(diveLogRecord.CircuitMode, diveLogRecord.CircuitSwitchType)).GetCircuitModeName(),
                    externalPPO2 = diveLogRecord.ExternalPPO2,
                    fractionHe = diveLogRecord.FractionHe,
                    batteryVoltage = diveLogRecord.BatteryVoltage,
                    firstStopTime = diveLogRecord.NextStopTime,
                    sensor3Millivolts = diveLogRecord.Sensor3Millivolts,
                    currentDepth = diveLogRecord.Depth,
                    circuitSwitchType = diveLogRecord.CircuitSwitchType,
                    gasSwitchNeeded = diveLogRecord.GasSwitchNeeded,
                    averagePPO2 = diveLogRecord.AveragePPO2,
                    firstStopDepth = diveLogRecord.NextStopDepth,
                    setPointType = diveLogRecord.SetPointType,
                    ttsMins = diveLogRecord.TimeToSurface,
                    waterTemp = diveLogRecord.WaterTemperature,
                    currentNdl = diveLogRecord.CurrentNoDecoLimit,
                    currentTime = (i + 1) * diveLog.DiveLogHeader.SampleRateMs,
                    fractionO2 = diveLogRecord.FractionO2,
                    sac = diveLogRecord.Get_SAC_Message(false),
                    sensor2Millivolts = diveLogRecord.Sensor2Millivolts,
                    tank0pressurePSI = diveLogRecord.Get_Tank0_Message(false),
                    tank1pressurePSI = diveLogRecord.Get_Tank1_Message(false),
                };
                output.Add(record);
            }

            // An empty displayable set yields an empty array, not null.
            return output.ToArray();
        }
    }
}
