/*
 * Round-trips dives through files and the store. UDDF files exported under another user are
 * imported into the guest's store, and native logs in plain, gzip and zip form are parsed through
 * DiveLogUtil.ParseDiveLogFileBasedOnFilename and added. Import runs a parser function over each
 * path and adds every dive it returns, so a parser that throws adds nothing for that file. Each
 * test gets its own temp data root and a reset frame loop, and the Engine collection keeps the
 * tests serial.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Assets.Scripts.DiveLogParser.Utility;
using Assets.Scripts.Export;
using Assets.Scripts.Import;
using Assets.Scripts.Persistence.LocalCache;
using Assets.Scripts.Persistence.LocalCache.SyncV2;
using ProjectTests.DiveLogs;
using UnityEngine;
using Xunit;

namespace ProjectTests.Exchange
{
    /// <summary>
    /// Files imported as DesktopFileMenuController's ImportMultipleFilesEnumerator does: each file
    /// through the menu's parser function, each dive it yields added to the store.
    /// </summary>
    [Collection("Engine")]
    public class ImportTests
    {
        private readonly string _root = ConsoleProcess.TempFolder();

        public ImportTests()
        {
            Environment.SetEnvironmentVariable("TORDEFEN_PERSISTENT_DATA_PATH", _root);
            FrameLoop.Reset();
        }

        private static ILocalCache Import(Func<string, List<DiveLog>> diveLogParserFunction, params string[] filePaths)
        {
            // The store is looked up through the adaptor for whichever user is active, here the
            // guest.
            var store = (ILocalCache)LocalCacheToSyncableAdaptor.SyncableInstance;
            foreach (var filePath in filePaths)
            {
                // If the parser throws, AddOrUpdate is never reached for that file.
                diveLogParserFunction(filePath).ForEach(store.AddOrUpdate);
            }

            return (ILocalCache)LocalCacheToSyncableAdaptor.SyncableInstance;
        }

        /// <summary>The dives stored and exported as UDDF by the user "other"; then the guest is active again.</summary>
        private List<string> ExportFromAnotherUser(List<DiveLog> parsed)
        {
            // With savedEmail set, "other" is the active user, so these dives go into a separate
            // store and the guest's store stays empty for the import.
            PlayerPrefs.SetString("savedEmail", "other");
            var store = (ILocalCache)LocalCacheToSyncableAdaptor.SyncableInstance;
            parsed.ForEach(store.AddOrUpdate);
            var paths = new List<string>();
            foreach (var dive in store.GetDiveLogList())
            {
                paths.Add(Path.Combine(_root, dive.GetName() + ".uddf"));
                // Each file goes into the temp root, named by GetName with a .uddf extension.
                Assert.True(new UDDFExporter().ExportDive(dive, paths.Last()));
            }

            // Deleting the key makes the guest active again before the import.
            PlayerPrefs.DeleteKey("savedEmail");
            return paths;
        }

        [Fact]
        public void ExportedUddfImportsBackToTheSameDives()
        {
            var parsed = ExportTests.ParsedDives();
            var paths = ExportFromAnotherUser(parsed);

            var store = Import(new UDDFImporter().ImportDives, paths.ToArray());

            var dives = store.GetDiveLogList().OrderBy(dive => dive.DiveID).ToList();
            Assert.Equal(parsed.Select(dive => dive.DiveID), dives.Select(dive => dive.DiveID));
            Assert.Equal(new[] { "42", "43" }, dives.Select(dive => dive.GetDiveNumber()));
            // Dates are expected back equal to the exported starts once converted to UTC.
            Assert.Equal(new[] { ExportTests.Start, ExportTests.Start.AddHours(3) }, dives.Select(dive => dive.DiveLogDetails.DiveDate.ToUniversalTime()));
            Assert.Equal((31.5f, 1234), (dives[0].DiveLogFooter.MaxDiveDepth, dives[0].DiveLogFooter.DiveTimeInSeconds));
            // The 2000 ms sample rate survives the round trip.
            Assert.Equal(2000, dives[0].DiveLogHeader.SampleRateMs);
            Assert.Equal(new[] { 10f, 25f, 12f }, store.GetDisplayableDiveLogRecords(dives[0].DiveID).Select(r => r.Depth));
            Assert.Equal(new[] { 8f, 18f }, store.GetDisplayableDiveLogRecords(dives[1].DiveID).Select(r => r.Depth));
        }

        [Fact]
        public void UddfDiveWithoutNumberImportsAsDiveZero()
        {
            var dive = ExportTests.ParsedDives()[0];
            var path = ExportFromAnotherUser(new List<DiveLog> { dive }).Single();
            // Only the divenumber element is removed; the rest of the dive stays as exported.
            File.WriteAllText(path, File.ReadAllText(path).Replace("<divenumber>42</divenumber>", ""));

            var imported = new UDDFImporter().ImportDives(path).Single();

            Assert.Equal("0", imported.GetDiveNumber());
            // The DiveID is expected unchanged, so the missing number does not affect it.
            Assert.Equal(dive.DiveID, imported.DiveID);
        }

        [Fact]
        public void DiveLogFilesOfEachKindImportIntoTheStore()
        {
            var swlogdata = Path.Combine(_root, "1A2B3C4D_42_20260101093000.swlogdata");
            // A plain log whose name gives its serial, dive number 42 and start time.
            File.WriteAllBytes(swlogdata, DiveLogParsingTests.PnfLog(10, 2000, 100, 250, 120));
            var swlogz = Path.Combine(_root, "1A2B3C4D_43_20260101123000.swlogz");
            // The .swlogz file holds one log, gzip-compressed.
            using (var gzip = new GZipStream(File.Create(swlogz), CompressionMode.Compress))
            {
                gzip.Write(DiveLogParsingTests.PnfLog(10, 2000, 80, 180));
            }
            var swlogzp = Path.Combine(_root, "dives.swlogzp");
            using (var zip = ZipFile.Open(swlogzp, ZipArchiveMode.Create))
            {
                // The archive holds two dives of another serial, with one sample each (150 and 200
                // tenths).
                foreach (var (name, depth) in new[] { ("00C0FFEE_7_20260102080000.swlogdata", 150), ("00C0FFEE_8_20260102110000.swlogdata", 200) })
                {
                    using (var entry = zip.CreateEntry(name).Open()) entry.Write(DiveLogParsingTests.PnfLog(10, 2000, depth));
                }
            }

            var store = Import(DiveLogUtil.ParseDiveLogFileBasedOnFilename, swlogdata, swlogz, swlogzp);

            // Ordered by date, the two archived dives of the following day come after 42 and 43.
            var dives = store.GetDiveLogList().OrderBy(dive => dive.DiveLogDetails.DiveDate).ToList();
            Assert.Equal(new[] { "42", "43", "7", "8" }, dives.Select(dive => dive.GetDiveNumber()));
            // Each serial is the hex prefix of its file name, read as a number.
            Assert.Equal(new[] { 0x1A2B3C4DL, 0x1A2B3C4DL, 0xC0FFEEL, 0xC0FFEEL }, dives.Select(dive => dive.GetSerialNumber()));
            Assert.Equal(new DateTime(2026, 1, 2, 11, 0, 0, DateTimeKind.Utc), dives[3].DiveLogDetails.DiveDate.ToUniversalTime());
            Assert.Equal(new[] { 8f, 18f }, store.GetDisplayableDiveLogRecords(dives[1].DiveID).Select(r => r.Depth));
            // Dive 8's single sample of 200 tenths reads as 20 m.
            Assert.Equal(new[] { 20f }, store.GetDisplayableDiveLogRecords(dives[3].DiveID).Select(r => r.Depth));
        }

        [Fact]
        public void FilesThatAreNotDiveLogsThrowAndStoreNothing()
        {
            var notes = Path.Combine(_root, "notes.txt");
            File.WriteAllText(notes, "not a dive");
            // This file carries a log's name but holds text, so it reaches the parser under a
            // valid name.
            var garbage = Path.Combine(_root, "1A2B3C4D_1_20260101093000.swlogdata");
            File.WriteAllText(garbage, "not a dive log either");

            // The menu catches what the parser throws, shows its error alert and goes on.
            Assert.Throws<ArgumentException>(() => Import(DiveLogUtil.ParseDiveLogFileBasedOnFilename, notes));
            // Unlike notes.txt, which must raise ArgumentException, this file may fail with any
            // exception type.
            Assert.ThrowsAny<Exception>(() => Import(DiveLogUtil.ParseDiveLogFileBasedOnFilename, garbage));

            // Neither failed import added a dive to the guest's store.
            Assert.Empty(((ILocalCache)LocalCacheToSyncableAdaptor.SyncableInstance).GetDiveLogList());
        }
    }
}
