/*
 * Exports two parsed dives through each exporter and reads the results back: CSV by line and
 * column, the XML and UDDF files by deserializing them into their classes, DL7 by its segment
 * text, and the database by opening a copy of the store's file. Export puts the dives into a
 * cache, selects them by DiveID and writes one file per dive into an exports folder under the temp
 * root, checking the file names as it goes. Each test gets a fresh temp root and a reset frame
 * loop, and the Engine collection keeps the tests serial.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using Assets.Scripts.Export;
using Assets.Scripts.Persistence.BriviNor;
using Assets.Scripts.Persistence.DAN;
using Assets.Scripts.Persistence.LocalCache;
using Assets.Scripts.Persistence.LocalCache.SyncV2;
using ProjectTests.LocalStore;
using UnityEngine;
using Xunit;

namespace ProjectTests.Exchange
{
    /// <summary>
    /// Two parsed dives in the store, exported as DesktopFileMenuController exports several selected
    /// dives: each into the chosen folder as GetName() plus the format's extension.
    /// </summary>
    [Collection("Engine")]
    public class ExportTests
    {
        /// <summary>
        /// Internal so the import tests compare dates against the same start; dive 43 begins three
        /// hours later.
        /// </summary>
        internal static readonly DateTime Start = new DateTime(2026, 1, 1, 9, 30, 0, DateTimeKind.Utc);
        private readonly string _root = ConsoleProcess.TempFolder();

        public ExportTests()
        {
            Environment.SetEnvironmentVariable("TORDEFEN_PERSISTENT_DATA_PATH", _root);
            FrameLoop.Reset();
        }

        /// <summary>Dives 42 (depths 10, 25, 12 m) and 43 (8, 18 m), PNF v10, 2 s samples.</summary>
        internal static List<DiveLog> ParsedDives()
        {
            // Each tuple is a dive number, a start time and depths in tenths, which
            // LocalStoreTests.Parse turns into parsed logs.
            return new[] { (42, Start, new[] { 100, 250, 120 }), (43, Start.AddHours(3), new[] { 80, 180 }) }
                .Select(dive => LocalStoreTests.Parse(dive.Item1, dive.Item2, dive.Item3))
                .ToList();
        }

        /// <summary>The selected dives as the menu reads them from its cache, written one file each.</summary>
        private List<string> Export(ILocalCache cache, IDiveExport exporter, string extension)
        {
            var parsed = ParsedDives();
            // The dives must be in the cache first, because the loop below reads them back from it
            // instead of using the parsed objects.
            parsed.ForEach(cache.AddOrUpdate);
            var selected = parsed.Select(dive => dive.DiveID).ToList();
            var folder = Path.Combine(_root, "exports");
            Directory.CreateDirectory(folder);
            var paths = new List<string>();
            // Ordering by DiveID fixes the file order, so paths[0] is dive 42.
            foreach (var log in cache.GetDiveLogList().Where(log => selected.Contains(log.DiveID)).OrderBy(log => log.DiveID))
            {
                var savePath = Path.Combine(folder, log.GetName() + "." + extension);
                Assert.True(exporter.ExportDive(log, savePath));
                paths.Add(savePath);
            }

            // Each name is the serial in hex, the dive number and the start time as digits, so
            // dive 43's name differs from 42's in both number and hour.
            Assert.Equal(new[] { "1A2B3C4D_42_20260101093000." + extension, "1A2B3C4D_43_20260101123000." + extension }, paths.Select(Path.GetFileName));
            return paths;
        }

        private ILocalCache Store()
        {
            // The syncable adaptor's instance, cast to ILocalCache; the CSV test uses the plain
            // Instance instead.
            return (ILocalCache)LocalCacheToSyncableAdaptor.SyncableInstance;
        }

        [Fact]
        public void CsvHoldsTheSummaryRowAndOneRowPerSample()
        {
            // CSVExporter reads the samples from the app's shared cache.
            var paths = Export(LocalCacheToSyncableAdaptor.Instance, new CSVExporter(), "csv");

            var lines = File.ReadAllLines(paths[0]);
            // The first line lists the summary labels and the second is the summary itself, with
            // one column per label.
            Assert.Equal(string.Join(",", DiveLogToCsv.LogHeaderLabels), lines[0]);
            var summary = lines[1].Split(',');
            Assert.Equal(DiveLogToCsv.LogHeaderLabels.Count, summary.Length);
            // Columns 0, 12, 13 and 21 hold the dive number, max depth, dive time and the serial
            // in hex.
            Assert.Equal(("42", "31.5", "1234", "1A2B3C4D"), (summary[0], summary[12], summary[13], summary[21]));
            Assert.Equal(string.Join(",", DiveLogToCsv.RecordRowLabels), lines[2]);
            // Each sample row starts with time in milliseconds and depth in metres, from 0 in 2000
            // ms steps.
            Assert.Equal(new[] { "0,10", "2000,25", "4000,12" }, lines.Skip(3).Select(line => string.Join(",", line.Split(',').Take(2))));
            Assert.Equal(DiveLogToCsv.RecordRowLabels.Count, lines[3].Split(',').Length);
            // Dive 43's file has three label and summary lines plus its two sample rows.
            Assert.Equal(2 + 3, File.ReadAllLines(paths[1]).Length);
        }

        [Fact]
        public void XmlHoldsTheDiveAndItsRecords()
        {
            var paths = Export(Store(), new BriviNorExporter(), "xml");

            var dives = paths.Select(path =>
            {
                using (var reader = File.OpenText(path)) return (dive)new XmlSerializer(typeof(dive)).Deserialize(reader);
            }).ToList();
            Assert.Equal(new[] { "42", "43" }, dives.Select(d => d.diveLog.number));
            Assert.Equal(3, dives[0].version);
            Assert.Equal((31.5f, 1234, "1A2B3C4D", false), (dives[0].diveLog.maxDepth, dives[0].diveLog.maxTime, dives[0].diveLog.computerSerial, dives[0].diveLog.imperialUnits));
            Assert.Equal(new[] { 10f, 25f, 12f }, dives[0].diveLog.diveLogRecords.Select(r => r.currentDepth));
            // Record times start at 2000 here, one step later than the CSV rows for the same
            // samples.
            Assert.Equal(new[] { 2000, 4000, 6000 }, dives[0].diveLog.diveLogRecords.Select(r => r.currentTime));
            Assert.Equal(new[] { 8f, 18f }, dives[1].diveLog.diveLogRecords.Select(r => r.currentDepth));
        }

        [Fact]
        public void UddfHoldsTheDiveInSiUnits()
        {
            var paths = Export(Store(), new UDDFExporter(), "uddf");

            Assert.Equal("http://www.streit.cc/uddf/3.2/", XDocument.Load(paths[0]).Root.Name.NamespaceName);
            var files = paths.Select(path =>
            {
                using (var reader = File.OpenText(path)) return (uddf)new XmlSerializer(typeof(uddf)).Deserialize(reader);
            }).ToList();
            Assert.Equal("1A2B3C4D", files[0].diver.owner.equipment.divecomputer.Single().serialnumber);
            var dives = files.Select(file => file.profiledata.Single().dive.Single()).ToList();
            Assert.Equal(new[] { "42", "43" }, dives.Select(d => d.informationbeforedive.divenumber));
            Assert.Equal(Start, dives[0].informationbeforedive.datetime.ToUniversalTime());
            Assert.Equal((31.5f, 1234f), (dives[0].informationafterdive.greatestdepth, dives[0].informationafterdive.diveduration));
            // Average depth (10 + 25 + 12) / 3 = 15.667 m.
            Assert.Equal(47f / 3, dives[0].informationafterdive.averagedepth, 3);
            Assert.Equal(new[] { 10f, 25f, 12f }, dives[0].samples.Select(s => s.depth));
            // Sample times are in seconds here, so 2000 ms becomes 2.
            Assert.Equal(new[] { 2f, 4f, 6f }, dives[0].samples.Select(s => s.divetime));
            // 0 °C expressed in kelvin.
            Assert.Equal(273.15f, dives[0].samples[0].temperature);
            Assert.Equal(new[] { 8f, 18f }, dives[1].samples.Select(s => s.depth));
        }

        [Fact]
        public void Dl7HoldsHeaderProfileAndTrailer()
        {
            var paths = Export(Store(), new DL7Exporter(), "zxu");

            var lines = File.ReadAllLines(paths[0]);
            // The first segment opens with the separator and encoding characters and names ZXU as
            // the format.
            Assert.StartsWith("FSH|^~<>{}|", lines[0]);
            Assert.Contains("|ZXU|", lines[0]);
            Assert.Equal("ZRH|^~<>{}|", lines[1].Substring(0, 11));
            Assert.Contains("|1A2B3C4D|MSWG|m|C|", lines[1]);
            // ZDH carries dive number 42 and the start time as digits.
            Assert.Equal("ZDH|1|42|I|Q2S|20260101093000|", lines[2]);
            // Profile rows give time in minutes to two places (2 s = 0.033 → 0.03, 4 s → 0.07, 6 s
            // → 0.10) and depth to one place.
            Assert.Equal(new[] { "ZDP{", "|0.03|10.0||0.00||||0|", "|0.07|25.0||0.00||||0|", "|0.10|12.0||0.00||||0|", "ZDP}" }, lines.Skip(3).Take(5));
            // The trailer's end time is the start plus the 1234 s dive time, 20 min 34 s later.
            Assert.Equal("ZDT|1|42|31.5|20260101095034|0|", lines[8]);
            Assert.Equal("ZDH|1|43|I|Q2S|20260101123000|", File.ReadAllLines(paths[1])[2]);
        }

        [Fact]
        public void DatabaseCopyOpensWithTheSameDives()
        {
            var store = Store();
            var parsed = ParsedDives();
            parsed.ForEach(store.AddOrUpdate);

            // As ExportAsDB copies the current user's database to the chosen file.
            var destFile = Path.Combine(_root, "Tordefen Cloud (guest) copy.db");
            // The store's database file lies under the current user's data path; copying it
            // mirrors the database export.
            File.Copy(AccountManager.Instance.GetCurrentDataPath() + "/TordefenDesktop.db", destFile, true);

            // A new LocalCache over the copy shows that the file alone holds the dives and their
            // samples.
            var copy = new LocalCache(new DataService(destFile));
            var dives = copy.GetDiveLogList().OrderBy(d => d.DiveID).ToList();
            Assert.Equal(parsed.Select(d => d.DiveID), dives.Select(d => d.DiveID));
            Assert.Equal(new[] { "42", "43" }, dives.Select(d => d.GetDiveNumber()));
            Assert.Equal(new[] { 8f, 18f }, copy.GetDisplayableDiveLogRecords(dives[1].DiveID).Select(r => r.Depth));
        }
    }
}
