using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Assets.Scripts.DiveLogParser.Utility;
using Assets.Scripts.Extensions;
using UnityEngine;

namespace Assets.Scripts.Persistence.DAN
{
    /// <summary>
    /// One dive in the DAN DL7 exchange format (Level 1, a .zxu file): segments of '|'-separated
    /// fields, one a line. FSH is the file header (sender, file type ZXU, export time), ZRH the
    /// record header (computer model and serial, then the depth, altitude, temperature, pressure
    /// and volume units), ZDH the dive header (export sequence, dive number, record type I,
    /// recording interval QnS, the time the dive left the surface), ZDP{ ... ZDP} the profile with
    /// one row per sample (elapsed minutes, depth, gas switch, ppO2, three empty violation and
    /// ceiling fields, water temperature), and ZDT the dive trailer (export sequence, dive number,
    /// maximum depth, the time the dive reached the surface, minimum water temperature). Values
    /// keep the log's units; times are yyyyMMddHHmmss.
    /// </summary>
    public class DL7
    {
        private const string ENCODING_CHARACTERS = "^~<>{}";
        private const string DATE_FORMAT = "yyyyMMddHHmmss";
        private const string SENDER = "Tidewell Cloud Desktop";

        private readonly DiveLog _diveLog;

        public DL7(DiveLog diveLog)
        {
            _diveLog = diveLog;
        }

        /// <summary>
        /// The whole document.
        /// </summary>
        public override string ToString()
        {
            DiveLogHeader header = _diveLog.DiveLogHeader;
            bool metric = header.DepthUnitsAreMetric();
            DateTime start = _diveLog.DiveLogDetails.DiveDate;
            DateTime end = start.AddSeconds(_diveLog.DiveLogFooter.DiveTimeInSeconds);
            string diveNumber = _diveLog.GetDiveNumber();
            List<DiveLogRecord> records = _diveLog.DisplayableDiveLogRecords.ToList();
            List<int> temperatures = records.Select(record => ParsingUtil.CorrectByteForNegativeTemperature(record.WaterTemperature)).ToList();

            var document = new StringBuilder();
            Segment(document, "FSH", ENCODING_CHARACTERS, SENDER + "^" + Application.version + "^", "ZXU", DateTime.Now.ToString(DATE_FORMAT, CultureInfo.InvariantCulture));
            Segment(document, "ZRH", ENCODING_CHARACTERS, _diveLog.FinalLog?.ProductName, _diveLog.GetSerialNumber().ToString("X"),
                metric ? "MSWG" : "FSWG", metric ? "m" : "ft", metric ? "C" : "F", metric ? "bar" : "PSIA", metric ? "L" : "CF");
            Segment(document, "ZDH", "1", diveNumber, "I", "Q" + header.SampleRateMs / 1000 + "S", start.ToString(DATE_FORMAT, CultureInfo.InvariantCulture));
            document.AppendLine("ZDP{");
            for (int i = 0; i < records.Count; i++)
            {
                DiveLogRecord record = records[i];
                // As in the UDDF export, a sample stands at the end of its interval.
                float minutes = (i + 1) * header.SampleRateMs / 60000f;
                Segment(document, "", Number(minutes, "0.00"), Number(record.Depth, "0.0"), "", Number(record.AveragePPO2, "0.00"), "", "", "", temperatures[i].ToString(CultureInfo.InvariantCulture));
            }
            document.AppendLine("ZDP}");
            Segment(document, "ZDT", "1", diveNumber, Number(_diveLog.DiveLogFooter.MaxDiveDepth, "0.0"), end.ToString(DATE_FORMAT, CultureInfo.InvariantCulture),
                temperatures.Count > 0 ? temperatures.Min().ToString(CultureInfo.InvariantCulture) : "");
            return document.ToString();
        }

        private static string Number(float value, string format)
        {
            return value.ToString(format, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// One line: the segment name, then each field followed by '|'.
        /// </summary>
        private static void Segment(StringBuilder document, string name, params string[] fields)
        {
            document.Append(name).Append('|');
            foreach (string field in fields)
            {
                document.Append(field).Append('|');
            }
            document.AppendLine();
        }
    }
}
