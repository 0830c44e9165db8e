/*
 * Builds the CSV text for a dive export. ConvertToCsvString writes a header row of
 * LogHeaderLabels, one row of log-level values, a header row of RecordRowLabels, then one row per
 * sample record. ToSummaryCsvString writes the same first three lines without record rows. Every
 * field passes through CsvField before joining, and both value lists are positional, so each value
 * must sit at its label's index.
 */
using Assets.Scripts.DiveLogParser.Utility;
using Assets.Scripts.DiveLogStatistics.Common;
using Assets.Scripts.Extensions;
using Assets.Scripts.ManifestParser.Utility;
using Assets.Scripts.Utility;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Assets.Scripts.Export
{
    public class DiveLogToCsv
    {
        /// <summary>
        /// 30 labels, matched by index to the 30 log-level values below. "Computer Firmware
        /// Version" appears twice, and both columns get the same firmware value.
        /// </summary>
        public static List<string> LogHeaderLabels = new List<string>
        {
            "Dive Number",
            "GF Minimum",
            "GF Maximum",
            "Surface Interval (min)",
            "Imperial Units",
            "Start Battery Voltage",
            "Start CNS %",
            "Start Date",
            "Start External O2 Sensor Status",
            "Start Low Set Point",
            "Start High Set Point",
            "Computer Firmware Version",
            "Max Depth",
            "Max Time",
            "Error History",
            "End Battery Voltage",
            "End CNS",
            "End Date",
            "End External O2 Sensor Status",
            "End Low Set Point",
            "End High Set Point",
            "Computer Serial Number",
            "Computer Firmware Version",
            "Computer Model",
            "Log Version",
            "Deco Model",
            "VPM-B Conservatism",
            "Start Surface Pressure",
            "End Surface Pressure",
            "Product"
        };

        /// <summary>
        /// 24 labels, matched by index to the 24 values built for each record.
        /// </summary>
        public static List<string> RecordRowLabels = new List<string>
        {
            "Time (ms)",
            "Depth",
            "First Stop Depth",
            "Time To Surface (min)",
            "Average PPO2",
            "Fraction O2",
            "Fraction He",
            "First Stop Time",
            "Current NDL",
            "Current Circuit Mode" ,
            "Water Temp",
            "Gas Switch Needed",
            "External PPO2",
            "Set Point Type",
            "Circuit Switch Type",
            "External O2 Sensor 1 (mV)",
            "External O2 Sensor 2 (mV)",
            "External O2 Sensor 3 (mV)",
            "Battery Voltage",
            "Tank 1 pressure (PSI)",
            "Tank 2 pressure (PSI)",
            "Gas Time Remaining",
            "SAC Rate (2 minute avg)",
            "Ascent Rate"
        };
        /// <summary>
        /// Static initializers run in textual order, so the label lists are already set when these
        /// rows are joined; placed above the lists, they would pass null to string.Join. The rows
        /// are joined once, so later edits to the public lists do not change them.
        /// </summary>
        private static readonly string CsvLogHeaderRow = string.Join(",", LogHeaderLabels);
        private static readonly string CsvRecordsHeaderRow = string.Join(",", RecordRowLabels);

        /// <summary>
        /// Leaves a value untouched unless it holds a comma, quote, CR or LF. Otherwise it wraps
        /// the value in quotes and doubles inner quotes, so a"b,c becomes "a""b,c". A null passes
        /// through, and string.Join writes it as an empty field.
        /// </summary>
        private static string CsvField(string value)
        {
            if (value == null || value.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0)
                return value;
            return "\"" + value.Replace("\"", "\"\"") + "\"";
        }

        /// <summary>
        /// The records are copied to a list for indexing. An empty list yields only the header rows
        /// and the log row.
        /// </summary>
        public static string ConvertToCsvString(DiveLog diveLog, List<DiveLogRecord> diveLogRecords)
        {
            // The duration is the gap between the footer and header timestamps, each converted
            // with FromUnixTimeStamp. It is added to DiveDate for End Date, so timestamps 45
            // minutes apart put End Date 45 minutes after Start Date.
            TimeSpan diveDuration = default(DateTime).FromUnixTimeStamp(diveLog.DiveLogFooter.Timestamp) - default(DateTime).FromUnixTimeStamp(diveLog.DiveLogHeader.Timestamp);

            // Values are joined with commas, and any value containing a comma, such as ProductName,
            // is quoted so later columns stay aligned.
            List<string> logValues = new List<string>
            {
                diveLog.GetDiveNumber(),
                diveLog.DiveLogHeader.GradientFactorLow.ToString(),
                diveLog.DiveLogHeader.GradientFactorHigh.ToString(),
                diveLog.DiveLogHeader.SurfaceTime.ToString(),
                (!diveLog.DiveLogHeader.DepthUnitsAreMetric()).ToString(),
                diveLog.DiveLogHeader.InternalBatteryVoltage.ToString(),
                diveLog.DiveLogHeader.CnsPercent.ToString(),
                diveLog.DiveLogDetails.DiveDate.ToString(),
                diveLog.DiveLogHeader.O2Sensor1Status.ToString(),
                diveLog.DiveLogHeader.LowPPO2Setpoint.ToString(),
                diveLog.DiveLogHeader.HighPPO2Setpoint.ToString(),
                diveLog.DiveLogHeader.FirmwareVersion.ToString("X"),
                diveLog.DiveLogFooter.MaxDiveDepth.ToString(),
                diveLog.DiveLogFooter.DiveTimeInSeconds.ToString(),
                string.Empty,
                diveLog.DiveLogFooter.InternalBatteryVoltage.ToString(),
                diveLog.DiveLogFooter.CnsPercent.ToString(),
                (diveLog.DiveLogDetails.DiveDate + diveDuration).ToString(),
                diveLog.DiveLogFooter.O2Sensor1Status.ToString(),
                diveLog.DiveLogFooter.LowPPO2Setpoint.ToString(),
                diveLog.DiveLogFooter.HighPPO2Setpoint.ToString(),
                diveLog.GetSerialNumber().ToString("X"),
                diveLog.DiveLogHeader.FirmwareVersion.ToString("X"),
                diveLog.FinalLog.ComputerModel.ToString(),
                diveLog.GetLogVersion().ToString(),
                DiveLogDisplayFieldFormatter.DecoModelString(diveLog.DiveLogHeader.DecoModel),
                diveLog.DiveLogHeader.DecoModel > 0 ? diveLog.DiveLogHeader.VpmbConservatism.ToString() : "",
                diveLog.DiveLogHeader.SurfacePressure.ToString(),
                diveLog.DiveLogFooter.SurfacePressure.ToString(),
                diveLog.FinalLog?.ProductName
            };
            // Imperial Units is the negation of DepthUnitsAreMetric. Firmware and serial are
            // uppercase hex, so 255 becomes "FF". Error History is always empty, and VPM-B
            // Conservatism is empty unless DecoModel is above 0. Numbers use the current culture,
            // so a decimal comma makes CsvField quote the field.
            string csv = CsvLogHeaderRow + Environment.NewLine
                + string.Join(",", logValues.Select(CsvField)) + Environment.NewLine;

            // The records header follows the log row directly, with no blank line between.
            csv += CsvRecordsHeaderRow + Environment.NewLine;

            List<DiveLogRecord> diveLogRecordsList = diveLogRecords.ToList();
            // An indexed loop, because the row index drives the time column.
            for (int i = 0; i < diveLogRecordsList.Count; i++)
            {
                DiveLogRecord diveLogRecord = diveLogRecordsList[i];
                // Time is derived from position, not stored: row i gets i × SampleRateMs, so with
                // 2000 ms sampling the row at i = 3 reads 6000. ExternalPPO2 prints True only when
                // it equals 1. BatteryVoltage keeps at most three decimals, so 3.14159 becomes
                // "3.142".
                List<string> recordValues = new List<string>
                {
                    (i * diveLog.DiveLogHeader.SampleRateMs).ToString(),
                    diveLogRecord.Depth.ToString(),
                    diveLogRecord.NextStopDepth.ToString(),
                    diveLogRecord.TimeToSurface.ToString(),
                    diveLogRecord.AveragePPO2.ToString(),
                    diveLogRecord.FractionO2.ToString(),
                    diveLogRecord.FractionHe.ToString(),
                    diveLogRecord.NextStopTime.ToString(),
                    diveLogRecord.CurrentNoDecoLimit.ToString(),
                    diveLogRecord.CircuitMode.ToString(),
                    ParsingUtil.CorrectByteForNegativeTemperature(diveLogRecord.WaterTemperature).ToString(),
                    diveLogRecord.GasSwitchNeeded.ToString(),
                    (diveLogRecord.ExternalPPO2 == 1).ToString(),
                    diveLogRecord.SetPointType.ToString(),
                    diveLogRecord.CircuitSwitchType.ToString(),
                    diveLogRecord.Sensor1Millivolts.ToString(),
                    diveLogRecord.Sensor2Millivolts.ToString(),
                    diveLogRecord.Sensor3Millivolts.ToString(),
                    diveLogRecord.BatteryVoltage.ToString("##.###"),
                    diveLogRecord.Get_Tank0_Message(false),
                    diveLogRecord.Get_Tank1_Message(false),
                    diveLogRecord.Get_GasTime_Message(),
                    diveLogRecord.Get_SAC_Message(false),
                    diveLogRecord.AscentRate.ToString()
                };

                // Every record row ends with a newline, so the text always ends with one.
                csv += string.Join(",", recordValues.Select(CsvField)) + Environment.NewLine;
            }

            return csv;
        }

        /// <summary>
        /// Uses the same log-level columns and values as ConvertToCsvString, so a column change
        /// must be made in both lists. The output ends with the record header row and has no
        /// records.
        /// </summary>
        public static string ToSummaryCsvString(DiveLog diveLog)
        {
            TimeSpan diveDuration = default(DateTime).FromUnixTimeStamp(diveLog.DiveLogFooter.Timestamp) - default(DateTime).FromUnixTimeStamp(diveLog.DiveLogHeader.Timestamp);

            List<string> logValues = new List<string>
            {
                diveLog.GetDiveNumber(),
                diveLog.DiveLogHeader.GradientFactorLow.ToString(),
                diveLog.DiveLogHeader.GradientFactorHigh.ToString(),
                diveLog.DiveLogHeader.SurfaceTime.ToString(),
                (!diveLog.DiveLogHeader.DepthUnitsAreMetric()).ToString(),
                diveLog.DiveLogHeader.InternalBatteryVoltage.ToString(),
                diveLog.DiveLogHeader.CnsPercent.ToString(),
                diveLog.DiveLogDetails.DiveDate.ToString(),
                diveLog.DiveLogHeader.O2Sensor1Status.ToString(),
                diveLog.DiveLogHeader.LowPPO2Setpoint.ToString(),
                diveLog.DiveLogHeader.HighPPO2Setpoint.ToString(),
                diveLog.DiveLogHeader.FirmwareVersion.ToString("X"),
                diveLog.DiveLogFooter.MaxDiveDepth.ToString(),
                diveLog.DiveLogFooter.DiveTimeInSeconds.ToString(),
                string.Empty,
                diveLog.DiveLogFooter.InternalBatteryVoltage.ToString(),
                diveLog.DiveLogFooter.CnsPercent.ToString(),
                (diveLog.DiveLogDetails.DiveDate + diveDuration).ToString(),
                diveLog.DiveLogFooter.O2Sensor1Status.ToString(),
                diveLog.DiveLogFooter.LowPPO2Setpoint.ToString(),
                diveLog.DiveLogFooter.HighPPO2Setpoint.ToString(),
                diveLog.GetSerialNumber().ToString("X"),
                diveLog.DiveLogHeader.FirmwareVersion.ToString("X"),
                diveLog.FinalLog.ComputerModel.ToString(),
                diveLog.GetLogVersion().ToString(),
                DiveLogDisplayFieldFormatter.DecoModelString(diveLog.DiveLogHeader.DecoModel),
                diveLog.DiveLogHeader.DecoModel > 0 ? diveLog.DiveLogHeader.VpmbConservatism.ToString() : "",
                diveLog.DiveLogHeader.SurfacePressure.ToString(),
                diveLog.DiveLogFooter.SurfacePressure.ToString(),
                diveLog.FinalLog?.ProductName
            };
            string csv = CsvLogHeaderRow + Environment.NewLine
                + string.Join(",", logValues.Select(CsvField)) + Environment.NewLine;

            csv += CsvRecordsHeaderRow + Environment.NewLine;
            return csv;
        }
    }
}
