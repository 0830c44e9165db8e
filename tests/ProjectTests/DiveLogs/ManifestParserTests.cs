/*
 * Checks that ManifestParser reads 32-byte manifest records built with Rec, returns the tagged
 * ones with their decoded fields, skips 0xFF filler, returns all 48 of a full page, and answers a
 * short buffer with BadLength.
 */
using System;
using System.Linq;
using Assets.Scripts.DiveLogParser.Utility;
using Assets.Scripts.DiveLogParser.Variable_Classes;
using Assets.Scripts.Extensions;
using Xunit;
using static ProjectTests.DiveLogs.LogBytes;

namespace ProjectTests.DiveLogs
{
    public class ManifestParserTests
    {
        [Fact]
        public void ParsesManifestPages()
        {
            // Fields: start time 1_700_000_000 + dive, dive time 3600 s, max depth 345 tenths,
            // opening address 0x1000 × dive, an end address 0x800 past it, and unit system 1.
            byte[] Record(int dive) => Rec(32, (0, 0xA5C4, 2), (2, dive, 2), (4, 1_700_000_000 + dive, 4), (12, 3600, 4),
                (16, 345, 2), (20, 0x1000 * dive, 4), (24, 0x1000 * dive + 0x800, 4), (28, 1, 1));
            // Two records plus 46 filler records of 0xFF make one page of 48 × 32 = 1536 bytes.
            var page = Record(1).Concat(Record(2)).Concat(Enumerable.Repeat((byte)0xFF, 46 * 32)).ToArray();

            var result = new ManifestParser(page).GetManifestRecords();

            Assert.Equal(ResultCode.Ok, result.ResultCode);
            Assert.Equal(new uint[] { 1, 2 }, result.ManifestRecords.Select(r => r.DiveNumber));
            var second = result.ManifestRecords[1];
            Assert.Equal(new DateTime(2023, 11, 14, 22, 13, 22, DateTimeKind.Utc), second.StartTime.FromUnixTime());
            Assert.Equal((3600u, 34.5, 1), (second.DiveTimeInSeconds, second.MaxDepth, second.UnitSystem));
            // For dive 2 the memory size is 0x2800 − 0x2000 = 0x800, plus 256.
            Assert.Equal((0x2000u, 0x800u + 256u), (second.OpeningRecordAddress, second.MemorySize));
            // A full page of 48 records tells the callers that more pages follow.
            var full = Enumerable.Range(1, 48).SelectMany(Record).ToArray();
            Assert.Equal(48, new ManifestParser(full).GetManifestRecords().ManifestRecords.Length);
            // A 40-byte buffer is refused with BadLength.
            Assert.Equal(ResultCode.BadLength, new ManifestParser(new byte[40]).GetManifestRecords().ResultCode);
        }
    }
}
