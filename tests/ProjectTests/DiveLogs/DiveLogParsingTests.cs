/*
 * Checks the raw dive-log parser against byte images built here: PnfLog lays out a native log
 * record by record, and the tests feed it or a hand-built memory dump to
 * DiveLogUtil.ParseRawDiveLog, write it into a zip for the file-name route, or probe
 * RawDiveLogParserDecider with a bare marker. Every image is built from Rec, so each field is
 * big-endian at a fixed offset within its record. Records are 32 bytes, except the 128-byte
 * memory-dump blocks and final record and the 16-byte dump sample rows. PnfLog is internal so that
 * the import tests can build files from it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Assets.Scripts.DiveLogParser.Decider;
using Assets.Scripts.DiveLogParser.Utility;
using Assets.Scripts.Extensions;
using Xunit;
using static ProjectTests.DiveLogs.LogBytes;

namespace ProjectTests.DiveLogs
{
    public class DiveLogParsingTests
    {
        /// <summary>
        /// Written as hex into the memory dump's final record and the zip entry names, and passed
        /// to the parser; each test expects it back from GetSerialNumber.
        /// </summary>
        private const uint Serial = 0x1A2B3C4D;
        private static readonly DateTime Start = new DateTime(2026, 1, 1, 9, 30, 0, DateTimeKind.Utc);

        /// <summary>
        /// A PNF log: opening records 0x10-0x15 (marker 0xFF, setpoints 0.7 and 1.3 at bytes 17
        /// and 18, device start 1000 s, version at record 4 byte 16, sample rate at record 5), one
        /// 0x01 sample per depth (tenths), closing
        /// records 0x20-0x25 (max depth 31.5, 1234 s), then the 128-byte final record. V11 and
        /// V12 add opening and closing record 6.
        /// </summary>
        internal static byte[] PnfLog(int version, int sampleRateMs, params int[] depths)
        {
            // Record 0x14 is the fifth 32-byte record, so its version byte lands at 4 × 32 + 16 =
            // 144 = 0x90 from the opening marker, the offset the decider reads.
            var records = new List<byte[]>
            {
                Rec(32, (0, 0x10, 1), (1, 0xFF, 1), (2, 7, 2), (12, 1000, 4), (17, 70, 1), (18, 130, 1)),
                Rec(32, (0, 0x11, 1)), Rec(32, (0, 0x12, 1)), Rec(32, (0, 0x13, 1)),
                Rec(32, (0, 0x14, 1), (16, version, 1)),
                Rec(32, (0, 0x15, 1), (23, sampleRateMs, 2))
            };
            // Serves as both the Repeat count for opening record 0x16 and the extra length of the
            // closing range, which then runs 0x21 to 0x26.
            int recordSix = version >= 11 ? 1 : 0;
            records.AddRange(Enumerable.Repeat(Rec(32, (0, 0x16, 1)), recordSix));
            // With depth in tenths in bytes 1-2, a depth of 250 is expected to parse as 25 m.
            records.AddRange(depths.Select(depth => Rec(32, (0, 0x01, 1), (1, depth, 2))));
            // The 4-byte end time 2234 is the opening record's 1000 s plus the 1234 s dive time.
            records.Add(Rec(32, (0, 0x20, 1), (4, 315, 2), (6, 1234, 3), (12, 1000 + 1234, 4)));
            records.AddRange(Enumerable.Range(0x21, 5 + recordSix).Select(type => Rec(32, (0, type, 1))));
            // The final record repeats the version at byte 12.
            records.Add(Rec(128, (0, 0xFFFD, 2), (12, version, 1)));
            return records.SelectMany(record => record).ToArray();
        }

        /// <summary>
        /// For versions 7 and 8, samples are expected 10 apart even though 2000 ms is written into
        /// record 5; for versions 9 to 12, that 2000 is the step.
        /// </summary>
        [Theory]
        [InlineData(7, 10)]
        [InlineData(8, 10)]
        [InlineData(9, 2000)]
        [InlineData(10, 2000)]
        [InlineData(11, 2000)]
        [InlineData(12, 2000)]
        public void ParsesEachPnfVersion(int version, int sampleStep)
        {
            // The info record goes after six opening records and one sample, at 7 × 32 = 224
            // bytes, or at 8 × 32 when record 0x16 is present.
            var bytes = PnfLog(version, 2000, 100, 250, 120).ToList();
            // An info event (0x30) between the first two samples takes no sample time.
            bytes.InsertRange((version >= 11 ? 8 : 7) * 32, Rec(32, (0, 0x30, 1)));
            // The 42 passed here is the dive number expected back, not the 7 in bytes 2-3 of the
            // opening record.
            var log = DiveLogUtil.ParseRawDiveLog(bytes.ToArray(), Serial, "Model", 42, Start, "0E-0E", 0x30).Single();

            Assert.Equal("42", log.GetDiveNumber());
            Assert.Equal(version, log.GetLogVersion());
            Assert.Equal(Serial, log.GetSerialNumber());
            Assert.Equal(0x30u, log.DbVersion);
            // Three rows are expected from four 0x01/0x30 records, so the event adds neither a row
            // nor time.
            Assert.Equal(new[] { 0, sampleStep, 2 * sampleStep }, log.DisplayableDiveLogRecords.Select(r => r.Time));
            Assert.Equal(new[] { 10f, 25f, 12f }, log.DisplayableDiveLogRecords.Select(r => r.Depth));
            Assert.Equal(new[] { 0.7, 1.3 }, new[] { log.DiveLogHeader.LowPPO2Setpoint, log.DiveLogHeader.HighPPO2Setpoint });
            // 315 tenths from the closing record, compared to three decimals because it is a
            // float.
            Assert.Equal(31.5f, log.DiveLogFooter.MaxDiveDepth, 3);
            Assert.Equal(1234, log.DiveLogFooter.DiveTimeInSeconds);
            // Expected to equal Start itself, so the header time follows the start argument and
            // not the 1000 s in the opening record.
            Assert.Equal(Start.ToUnixTimeStamp(), log.DiveLogHeader.Timestamp);
            Assert.Equal(Start.ToUnixTimeStamp() + 1234, log.DiveLogFooter.Timestamp);
        }

        /// <summary>
        /// A memory dump: a 128-byte opening block (0xFFFF), 16-byte sample rows, a closing block
        /// (0xFFFE) and the final record (0xFFFD) at the end holding the serial and log version.
        /// </summary>
        [Fact]
        public void ParsesMemoryDumpThroughPredatorStyleParser()
        {
            // The opening block holds dive number 5 at bytes 2-3 and timestamp 5000 at bytes
            // 12-15; each 16-byte row holds a depth in tenths in its first two bytes.
            var dump = new[]
            {
                Rec(128, (0, 0xFFFF, 2), (2, 5, 2), (12, 5000, 4)),
                Rec(16, (0, 120, 2)), Rec(16, (0, 305, 2)),
                Rec(128, (0, 0xFFFE, 2), (2, 5, 2), (4, 31, 2), (6, 3, 2), (12, 5180, 4)),
                Rec(128, (0, 0xFFFD, 2), (2, Serial, 4), (12, 7, 1), (13, FinalLog.PETREL_PRODUCT, 1))
            }.SelectMany(part => part).ToArray();

            // With -1 and DateTime.MinValue passed, the expected dive number 5 and timestamp 5000
            // can only come from the opening block.
            var log = DiveLogUtil.ParseRawDiveLog(dump, Serial, "Model", -1, DateTime.MinValue, "Model", 0x10).Single();

            Assert.Equal("5", log.GetDiveNumber());
            Assert.Equal(7, log.GetLogVersion());
            Assert.Equal(Serial, log.GetSerialNumber());
            Assert.Equal("Petrel", log.FinalLog.ProductName);
            // Rows are expected 10 s apart, although the dump carries no sample rate.
            Assert.Equal(new[] { 0, 10 }, log.DiveLogRecords.Select(r => r.Time));
            Assert.Equal(new[] { 12f, 30.5f }, log.DiveLogRecords.Select(r => r.Depth));
            // The closing block's 31 is expected as 31 m, not tenths, and its 3 as 180 s, that is,
            // as minutes.
            Assert.Equal(31f, log.DiveLogFooter.MaxDiveDepth);
            Assert.Equal(180, log.DiveLogFooter.DiveTimeInSeconds);
            Assert.Equal(5000u, log.DiveLogHeader.Timestamp);
        }

        [Fact]
        public void ParsesDiveLogFileNamedSerialDiveNumberStart()
        {
            // The archive gets a random name in the temp folder and is deleted right after
            // parsing, before the asserts.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".swlogzp");
            using (var zip = ZipFile.Open(path, ZipArchiveMode.Create))
            {
                // Each entry name is the serial in hex, the dive number and the start time as
                // digits; versions 12 and 9 send one archive through two parser paths.
                foreach (var (name, version) in new[] { ("1A2B3C4D_42_20260101093000.swlogdata", 12), ("1A2B3C4D_43_20260101120000.swlogdata", 9) })
                {
                    using var entry = zip.CreateEntry(name).Open();
                    entry.Write(PnfLog(version, 1000, 50, 60));
                }
            }

            var logs = DiveLogUtil.ParseDiveLogFileBasedOnFilename(path);
            File.Delete(path);

            // Dive numbers and the header time are expected from the entry names, since nothing
            // else passes them here.
            Assert.Equal(new[] { "42", "43" }, logs.Select(log => log.GetDiveNumber()));
            Assert.All(logs, log => Assert.Equal(Serial, log.GetSerialNumber()));
            Assert.Equal(Start.ToUnixTimeStamp(), logs[0].DiveLogHeader.Timestamp);
            Assert.Equal(new[] { 2, 2 }, logs.Select(log => log.DisplayableDiveLogRecords.Count()));
            // Both versions step by the 1000 ms written into record 5, so the second of the two
            // samples sits at 1000.
            Assert.Equal(new[] { 1000, 1000 }, logs.Select(log => log.DisplayableDiveLogRecords.Last().Time));
        }

        /// <summary>
        /// The marker 0x10 0xFF counts only at multiples of 32 (first one wins); the version byte
        /// sits 0x90 after it; above 0x0C means V12, below 0x07 means V7; no marker means the
        /// memory-dump parser.
        /// </summary>
        [Theory]
        [InlineData(0, 0x0A, "PetrelNativeLogV10Parser")]
        [InlineData(32, 0x08, "PetrelNativeLogV8Parser")]
        [InlineData(0, 0x0D, "PetrelNativeLogV12Parser")]
        [InlineData(0, 0x05, "PetrelNativeLogV7Parser")]
        [InlineData(16, 0x0B, "PredatorStyleLogParser")]
        [InlineData(-1, 0, "PredatorStyleLogParser")]
        public void DeciderPicksParserFromMarkerAndVersion(int markerAt, int version, string parser)
        {
            // Zeroed 512 bytes leave room for the version byte at markerAt + 0x90, at most 32 +
            // 144 = 176.
            var log = new byte[512];
            if (markerAt >= 0)
            {
                log[markerAt] = 0x10;
                log[markerAt + 1] = 0xFF;
                log[markerAt + 0x90] = (byte)version;
            }

            // markerAt 16 is not a multiple of 32, so that marker is ignored, as if there were
            // none.
            Assert.Equal(parser, RawDiveLogParserDecider.Decide(log).GetType().Name);
            // A one-byte log, too short for the marker pair, also falls back to the memory-dump
            // parser.
            Assert.Equal("PredatorStyleLogParser", RawDiveLogParserDecider.Decide(new byte[] { 0x10 }).GetType().Name);
            Assert.Throws<ArgumentNullException>(() => RawDiveLogParserDecider.Decide(null));
        }
    }
}
