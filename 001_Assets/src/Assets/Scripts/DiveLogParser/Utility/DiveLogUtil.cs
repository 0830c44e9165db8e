using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Assets.Scripts.DiveLogParser.Decider;
using Assets.Scripts.DiveLogParser.Metadata;
using Assets.Scripts.Extensions;

namespace Assets.Scripts.DiveLogParser.Utility
{
    /// <summary>
    /// Helpers shared by the parsers, the sample display texts and the entry points that turn raw
    /// bytes or dive log files into DiveLogs.
    ///
    /// Dive log files are named SERIAL_DIVENUMBER_yyyyMMddHHmmss.EXT (serial in hex, start time in
    /// UTC), e.g. 1A2B3C4D_42_20260101093000.swlogdata. A .swlogdata file holds the raw log bytes,
    /// a .swlogz file the same bytes gzip-compressed, and a .swlogzp file is a zip archive of
    /// .swlogdata entries named the same way.
    /// </summary>
    public static class DiveLogUtil
    {
        private const string FILE_DATE_FORMAT = "yyyyMMddHHmmss";
        private const int FINAL_RECORD_LENGTH = 128;
        private const int FINAL_RECORD_ID = 0xFFFD;
        private const int FINAL_RECORD_LOG_VERSION_OFFSET = 12;
        private const int FINAL_RECORD_PRODUCT_OFFSET = 13;
        private const int FINAL_RECORD_SELECTIVE_OFFSET = 16;
        private const int TANK_SENTINEL_BASE = 0xF00;
        private const float SAC_PANIC = 16000f;
        private const float SAC_FREE_FLOW = 90000f;
        private const int GAS_TIME_MAX_MINUTES = 240;

        /// <summary>
        /// Expands one byte into eight flags, bit 0 first, so flag i is error code i of that byte.
        /// </summary>
        public static IEnumerable<bool> getErrorCodes(byte[] logData, uint offset)
        {
            byte flags = logData[offset];
            for (int bit = 0; bit < 8; bit++)
            {
                yield return (flags & (1 << bit)) != 0;
            }
        }

        #region Sample messages

        /// <summary>
        /// A tank word whose low 12 bits read 0xF00 plus a WAI_* code (0xFFB to 0xFFF) carries that
        /// code instead of a pressure. Any other value is a reading and gives "".
        /// </summary>
        public static string ParseTankMessage(int sensorData)
        {
            return ParseTankMessage_verbose(sensorData & 0xF000, (sensorData & 0x0FFF) * 2);
        }

        public static string ParseTankMessage_concise(int battery, int pressure)
        {
            switch (TankCode(pressure))
            {
                case DiveLogRecord.WAI_NOT_PAIRED: return "N/P";
                case DiveLogRecord.WAI_NO_COMMUNICATION: return "N/C";
                case DiveLogRecord.WAI_NOT_AVAILABLE_IN_CURRENT_MODE: return "N/A";
                case DiveLogRecord.WAI_NOT_AVAILABLE_BECAUSE_OF_DECO: return "DECO";
                case DiveLogRecord.WAI_TANK_SIZE_NOT_SET: return "N/S";
                default: return "";
            }
        }

        public static string ParseTankMessage_verbose(int battery, int pressure)
        {
            switch (TankCode(pressure))
            {
                case DiveLogRecord.WAI_NOT_PAIRED: return "NOT PAIRED";
                case DiveLogRecord.WAI_NO_COMMUNICATION: return "NO COMMS";
                case DiveLogRecord.WAI_NOT_AVAILABLE_IN_CURRENT_MODE: return "NOT AVAILABLE";
                case DiveLogRecord.WAI_NOT_AVAILABLE_BECAUSE_OF_DECO: return "DECO";
                case DiveLogRecord.WAI_TANK_SIZE_NOT_SET: return "NO TANK SIZE";
                default: return "";
            }
        }

        /// <summary>
        /// The WAI_* code a pressure (already doubled) stands for, or 0 for a reading.
        /// </summary>
        private static uint TankCode(int pressure)
        {
            int raw = (pressure / 2) & 0x0FFF;
            uint code = (uint)(raw - TANK_SENTINEL_BASE);
            return raw > TANK_SENTINEL_BASE + DiveLogRecord.WAI_VALID_RANGE ? code : 0;
        }

        public static string ParseGasTimeMessage(int gasTime)
        {
            return ParseGasTimeMessage_verbose(gasTime);
        }

        public static string ParseGasTimeMessage_concise(int gasTime)
        {
            if (gasTime > DiveLogRecord.WAI_VALID_RANGE)
            {
                return ParseTankMessage_concise(0, (TANK_SENTINEL_BASE + gasTime) * 2);
            }

            return gasTime > GAS_TIME_MAX_MINUTES ? "N>240" : "";
        }

        public static string ParseGasTimeMessage_verbose(int gasTime)
        {
            if (gasTime > DiveLogRecord.WAI_VALID_RANGE)
            {
                return ParseTankMessage_verbose(0, (TANK_SENTINEL_BASE + gasTime) * 2);
            }

            return gasTime > GAS_TIME_MAX_MINUTES ? "OVER 240" : "";
        }

        public static string ParseSacMessage(int sacData)
        {
            return ParseSacMessage_verbose(sacData);
        }

        public static string ParseSacMessage_concise(float sac)
        {
            return sac > SAC_FREE_FLOW ? "FREE FLOW" : "";
        }

        public static string ParseSacMessage_verbose(float sac)
        {
            if (sac > SAC_FREE_FLOW)
            {
                return "FREE FLOW!";
            }

            return sac > SAC_PANIC ? "PANIC" : "";
        }

        /// <summary>
        /// GF99 above the valid range is not a reading.
        /// </summary>
        public static string ParseGf99Message(int gf99)
        {
            return gf99 > DiveLogRecord.WAI_VALID_RANGE ? "N/A" : "";
        }

        #endregion

        /// <summary>
        /// Cuts (does not round) to the given number of decimals: 2.3456 with 2 gives 2.34.
        /// </summary>
        public static float Trim_Decimal(float value, int decimals)
        {
            double scale = Math.Pow(10, decimals);
            return (float)(Math.Truncate(value * scale) / scale);
        }

        public static DateTime FromUnixTime(uint unixTime)
        {
            return default(DateTime).FromUnixTimeStamp(unixTime);
        }

        #region Memory dumps

        /// <summary>
        /// The dump's final record (its last 128 bytes, starting 0xFFFD) holds the log version at
        /// byte 12, the product at byte 13 and a selective flag at byte 16. Without it the log
        /// version is 0, the product unknown and the dump not selective.
        /// </summary>
        public static int GetLogVersion(byte[] logData)
        {
            return FinalRecordByte(logData, FINAL_RECORD_LOG_VERSION_OFFSET, 0);
        }

        public static int GetProduct(byte[] logData)
        {
            return FinalRecordByte(logData, FINAL_RECORD_PRODUCT_OFFSET, FinalLog.UNKNOWN_PRODUCT);
        }

        public static bool isSelectiveDive(byte[] logData)
        {
            return FinalRecordByte(logData, FINAL_RECORD_SELECTIVE_OFFSET, 0) != 0;
        }

        private static int FinalRecordByte(byte[] logData, int index, int missing)
        {
            int offset = logData.Length - FINAL_RECORD_LENGTH;
            if (offset < 0 || (logData[offset] << 8 | logData[offset + 1]) != FINAL_RECORD_ID)
            {
                return missing;
            }

            return logData[offset + index];
        }

        #endregion

        #region File names

        public static string MakeFileName(uint serialNumber, int diveNumber, DateTime diveStart)
        {
            return serialNumber.ToString("X8") + "_" + diveNumber + "_" + diveStart.ToString(FILE_DATE_FORMAT, CultureInfo.InvariantCulture);
        }

        private static string[] FileNameParts(string filename)
        {
            return Path.GetFileNameWithoutExtension(filename).Split('_');
        }

        public static uint GetSerialNumberFromFileName(string filename)
        {
            return uint.Parse(FileNameParts(filename)[0], NumberStyles.HexNumber, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A dive number of -1 (no manifest) is kept as its bit pattern.
        /// </summary>
        public static uint GetDiveNumberFromFilename(string filename)
        {
            return unchecked((uint)int.Parse(FileNameParts(filename)[1], CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// DateTime.MinValue in the name gives the Unix epoch, which the parsers read as "no start
        /// time" and keep the device's own timestamps.
        /// </summary>
        public static DateTime GetDiveDateTimeFromFilename(string filename)
        {
            var start = DateTime.ParseExact(FileNameParts(filename)[2], FILE_DATE_FORMAT, CultureInfo.InvariantCulture,
                DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
            return start < DateTime.UnixEpoch ? DateTime.UnixEpoch : start;
        }

        #endregion

        /// <summary>
        /// Parses bytes read from a dive computer: the decider picks the parser, the metadata comes
        /// from a file name built of serial, dive number and start time, and the format is kept as
        /// the logs' DbVersion. The serial is set on every log, as only V7 and V8 read it from
        /// the metadata; each log gets its id and the file name.
        /// </summary>
        public static List<DiveLog> ParseRawDiveLog(byte[] logBytes, uint serialNumber, string model, int diveNumber,
            DateTime diveStart, string hardwareType, uint format)
        {
            return ParseRawDiveLog(logBytes, MakeFileName(serialNumber, diveNumber, diveStart), hardwareType, format, serialNumber);
        }

        private static List<DiveLog> ParseRawDiveLog(byte[] logBytes, string filename, string hardwareType, uint format, uint serialNumber)
        {
            var parser = RawDiveLogParserDecider.Decide(logBytes);
            var metaData = MetadataFactory.MakeMetaData(RawDiveLogDescriminator.WhatKindIsThis(logBytes), filename, format, hardwareType);
            var diveLogs = parser.GetDiveLogs(new RawDiveLog { DiveLogBytes = logBytes, MetaData = metaData });
            foreach (var diveLog in diveLogs)
            {
                diveLog.FinalLog.ComputerSerialNum = serialNumber;
                diveLog.DiveLogHeader.ComputerSerialNumber = serialNumber;
                diveLog.DiveID = MakeDiveId(serialNumber, diveLog.DiveLogHeader.Timestamp);
                diveLog.FileName = filename;
            }

            return diveLogs;
        }

        /// <summary>
        /// A dive is its computer's serial (high half) and its start time in Unix seconds (low
        /// half), so the same dive read again gets the same id.
        /// </summary>
        public static long MakeDiveId(uint serialNumber, uint diveStartUnixTime)
        {
            return ((long)serialNumber << 32) | diveStartUnixTime;
        }

        /// <summary>
        /// Reads a .swlogdata, .swlogz or .swlogzp file (see the class summary) into DiveLogs.
        /// </summary>
        public static List<DiveLog> ParseDiveLogFileBasedOnFilename(string path)
        {
            switch (Path.GetExtension(path).ToLowerInvariant())
            {
                case ".swlogdata":
                    return ParseDiveLogFile(path, File.ReadAllBytes(path));
                case ".swlogz":
                    using (var gzip = new GZipStream(File.OpenRead(path), CompressionMode.Decompress))
                    {
                        return ParseDiveLogFile(path, ReadAll(gzip));
                    }
                case ".swlogzp":
                    using (var zip = ZipFile.OpenRead(path))
                    {
                        return zip.Entries.Where(e => e.Name.EndsWith(".swlogdata", StringComparison.OrdinalIgnoreCase))
                            .SelectMany(e => ParseDiveLogFile(e.Name, ReadAll(e.Open()))).ToList();
                    }
                default:
                    throw new ArgumentException("Not a dive log file: " + path);
            }
        }

        private static List<DiveLog> ParseDiveLogFile(string filename, byte[] logBytes)
        {
            return ParseRawDiveLog(logBytes, filename, "", 0, GetSerialNumberFromFileName(filename));
        }

        private static byte[] ReadAll(Stream stream)
        {
            using (stream)
            using (var memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                return memory.ToArray();
            }
        }
    }
}
