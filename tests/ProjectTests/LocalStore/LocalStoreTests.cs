/*
 * Runs the per-user SQLite dive store, reached through
 * LocalCacheToSyncableAdaptor.SyncableInstance. Each test points the persistent data path at a new
 * root and resets the frame loop, so the store opens its guest database at
 * root/guest/TordefenDesktop.db. Parse builds dives from generated PNF v10 bytes, and the sync
 * tests reuse it too. Tests cover add, read, update and delete with invalidation events, the
 * upgrade of a version-0 database to 7, and the import of legacy desktop and cloud database files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.Scripts.DiveLogParser.Utility;
using Assets.Scripts.Persistence.LocalCache;
using Assets.Scripts.Persistence.LocalCache.Extensions;
using Assets.Scripts.Persistence.LocalCache.Legacy;
using Assets.Scripts.Persistence.LocalCache.Schema;
using Assets.Scripts.Persistence.LocalCache.SyncV2;
using ProjectTests.DiveLogs;
using SQLite;
using UnityEngine;
using Xunit;

namespace ProjectTests.LocalStore
{
    /// <summary>The per-user SQLite dive store (its folder comes from the engine's persistentDataPath).</summary>
    [Collection("Engine")]
    public class LocalStoreTests
    {
        private static readonly DateTime Start = new DateTime(2026, 1, 1, 9, 30, 0, DateTimeKind.Utc);
        private readonly string _root = ConsoleProcess.TempFolder();

        public LocalStoreTests()
        {
            Environment.SetEnvironmentVariable("TORDEFEN_PERSISTENT_DATA_PATH", _root);
            FrameLoop.Reset();
        }

        /// <summary>A PNF v10 log; with a raw record (unknown type 0x30, kept unparsed) after its samples.</summary>
        internal static DiveLog Parse(int diveNumber, DateTime start, int[] depths, bool withRawRecord = false)
        {
            var bytes = DiveLogParsingTests.PnfLog(10, 2000, depths).ToList();
            // The offset counts 32-byte records: six before the samples plus one per depth. With
            // three depths the 0x30 record goes in at byte 288, right after the last sample.
            if (withRawRecord) bytes.InsertRange((6 + depths.Length) * 32, LogBytes.Rec(32, (0, 0x30, 1)));
            // Single expects the bytes to parse into exactly one dive. Serial 0x1A2B3C4D is read
            // back later as the text "1A2B3C4D".
            return DiveLogUtil.ParseRawDiveLog(bytes.ToArray(), 0x1A2B3C4D, "Model", diveNumber, start, "0E-0E", 0x30).Single();
        }

        private static LocalCacheToSyncableAdaptor Store()
        {
            return (LocalCacheToSyncableAdaptor)LocalCacheToSyncableAdaptor.SyncableInstance;
        }

        [Fact]
        public void ParsedDiveIsAddedReadUpdatedDeletedAndListedInTheUsersDatabase()
        {
            var store = Store();
            var events = new List<InvalidateEvent<long>>();
            // Every add, update and delete is expected to raise one invalidation carrying the
            // dive's id.
            store.Invalidated += (sender, e) => events.Add(e);
            var log = Parse(42, Start, new[] { 100, 250, 120 }, true);
            store.AddOrUpdate(log);

            var path = Path.Combine(_root, "guest", "TordefenDesktop.db");
            Assert.True(File.Exists(path));
            // A separate LocalCache on the same file shows the dive was written to disk, not only
            // held in the adaptor.
            var listed = new LocalCache(new DataService(path)).GetDiveLogList().Single();
            Assert.Equal(log.DiveID, listed.DiveID);
            Assert.Equal("42", listed.GetDiveNumber());
            Assert.Equal(31.5f, listed.DiveLogFooter.MaxDiveDepth, 3);
            Assert.Equal(1234, listed.DiveLogFooter.DiveTimeInSeconds);
            Assert.Equal("1A2B3C4D", listed.DiveLogDetails.SerialNumber);
            Assert.Equal(Start, listed.DiveLogDetails.DiveDate);
            Assert.Equal(new[] { 10f, 25f, 12f }, store.GetDisplayableDiveLogRecords(log.DiveID).Select(r => r.Depth));
            // Four raw records: the three samples plus the unparsed 0x30 record. The no-raw query
            // below returns only the three samples.
            Assert.Equal(4, store.GetRawDiveLogRecords(log.DiveID).Count);
            Assert.Equal(0x30, store.GetRawDiveLogRecords(log.DiveID)[3].RawBytes[0]);
            Assert.Equal(3, store.GetActiveDataService().GetDiveLogRecordsWithNoRaw(log.DiveID).Count);

            var details = store.GetDiveLog(log.DiveID).DiveLogDetails;
            details.Site.Value = "Reef";
            store.UpdateDiveLogDetails(details);
            // Read back through a fresh Store() call, so the site edit was saved.
            Assert.Equal("Reef", Store().GetDiveLog(log.DiveID).DiveLogDetails.Site.Value);

            store.Delete(log.DiveID);
            Assert.Empty(store.GetDiveLogList());
            var reopened = Store();
            Assert.Empty(reopened.GetDiveLogList());
            // Deleting leaves an entry in the delete list, and a second DataService on the file
            // also finds it.
            Assert.Equal(log.DiveID, reopened.GetCurrentDeleteList().Records.Single().DiveID);
            Assert.Equal(log.DiveID, new DataService(path).GetDeletesByIds(new List<long> { log.DiveID }).Single().DiveID);
            // Three invalidations for the one dive: add, details update and delete.
            Assert.Equal(new[] { log.DiveID, log.DiveID, log.DiveID }, events.Select(e => e.Ids.Single()));

            // Another user's database has no samples for this dive.
            store.UseThisDataService(new DataService(Path.Combine(_root, "other.db")));
            Assert.Empty(store.GetRawDiveLogRecords(log.DiveID));
        }

        [Fact]
        public void VersionZeroDatabaseIsUpgradedToSevenKeepingItsDives()
        {
            var path = Path.Combine(_root, "old.db");
            var log = Parse(7, Start, new[] { 100, 120 });
            // Builds a version-0 database by hand from the old tables, holding one dive and its
            // records.
            using (var connection = new SQLiteConnection(path, false))
            {
                connection.CreateTable<dive_details>();
                connection.CreateTable<dive_log_records>();
                connection.CreateTable<dive_logs>();
                connection.CreateTable<DeletedLogs>();
                connection.Insert(log.ToDBLogs());
                connection.InsertAll(log.ToDBRecords());
            }

            var dataService = new DataService(path);
            Assert.Equal(0, dataService.GetDBVersion());
            // Upgrading brings the file to CURRENT_DB_VERSION, 7, and keeps the dive.
            dataService.UpdateDbToMinVersion();

            Assert.Equal(7, dataService.GetDBVersion());
            Assert.Equal(7, (int)DataService.CURRENT_DB_VERSION);
            Assert.Equal("7", dataService.GetDiveLogsWithNoRaw().Single().GetDiveNumber());
            // The old dive gets no sync metadata from the upgrade.
            Assert.Null(dataService.GetDiveLogSyncMetadata(log.DiveID));
        }

        [Fact]
        public void LegacyDesktopAndCloudDatabasesImportIntoTheStore()
        {
            var desktop = Path.Combine(_root, "dive_book_1.db");
            using (var connection = new SQLiteConnection(desktop, false))
            {
                connection.CreateTable<dive_logs>();
                connection.CreateTable<dive_log_records>();
                connection.CreateTable<dive_info>();
                connection.CreateTable<dive_details>();
                // Legacy desktop rows get fixed ids 1 and 2, and each dive's records are pointed
                // at its row id.
                foreach (var (id, number) in new[] { (1L, 3), (2L, 4) })
                {
                    var log = Parse(number, Start.AddDays(number), new[] { 100, 200 });
                    var row = log.ToDBLogs();
                    row.diveId = id;
                    connection.Insert(row);
                    connection.InsertAll(log.ToDBRecords().Select(record => { record.diveLogId = id; return record; }));
                }

                // Only dive 1 gets a dive_info row, which supplies its location and environment.
                connection.InsertOrReplace(new dive_info { id = 1, diveId = 1, location = "Blue Hole", environment = 2 });
            }

            var cloud = Path.Combine(_root, "cloud.db");
            var cloudLog = Parse(9, Start.AddDays(9), new[] { 150, 300 });
            cloudLog.DiveLogDetails = new DiveLogDetails(cloudLog.DiveID) { Timestamp = Start };
            cloudLog.DiveLogDetails.Site.Value = "Wreck";
            var cloudService = new DataService(cloud);
            // The cloud file is created at the current version before the dive and its details are
            // written.
            cloudService.UpdateDbToMinVersion();
            cloudService.AddOrUpdateDiveLogAndDetails(cloudLog);

            // The two checks tell the formats apart: each file passes exactly one.
            Assert.True(TordefenDatabaseDescriminator.IsTordefenDesktopDatabase(desktop));
            Assert.False(TordefenDatabaseDescriminator.IsTordefenCloudDatabase(desktop));
            Assert.True(TordefenDatabaseDescriminator.IsTordefenCloudDatabase(cloud));
            Assert.False(TordefenDatabaseDescriminator.IsTordefenDesktopDatabase(cloud));

            // As DesktopFileMenuController imports them: desktop dives one by one, the cloud file by Sync.
            var store = Store();
            foreach (var diveLog in new TordefenDesktopDataService(desktop).GetSWDDiveLogs().ToList())
            {
                store.AddOrUpdate(diveLog);
            }

            IEnumerable<long> changed = null;
            // The cloud file is merged through Sync. The success callback hands over the changed
            // keys, and any failure throws with its developer message.
            Store().GetSyncable().Sync(new TordefenCloudDataServiceSyncable(new DataService(cloud)),
                (changedKeys, deletedKeys) => changed = changedKeys, reason => throw new Exception(reason.DeveloperMessage));
            // Ticks up to 50 frames of 0.1 s until the merge reports.
            for (var frame = 0; frame < 50 && changed == null; frame++) FrameLoop.Tick(0.1f);
            // Reloaded so the list includes the dive that the merge wrote.
            store.ReloadDivesForCurrentUser();

            // Only the cloud dive counts as changed, because the desktop dives were already in the
            // store.
            Assert.Equal(new[] { cloudLog.DiveID }, changed);
            var dives = store.GetDiveLogList().OrderBy(d => d.GetDiveNumber()).ToList();
            Assert.Equal(new[] { "3", "4", "9" }, dives.Select(d => d.GetDiveNumber()));
            // Blue Hole comes only from dive 3's dive_info row. The other two dives have no
            // location.
            Assert.Equal(new[] { "Blue Hole", null, null }, dives.Select(d => d.DiveLogDetails.Location.Value));
            Assert.Equal("2", dives[0].DiveLogDetails.Environment.Value);
            Assert.Equal("Wreck", dives[2].DiveLogDetails.Site.Value);
            Assert.Equal(new[] { 15f, 30f }, store.GetDisplayableDiveLogRecords(dives[2].DiveID).Select(r => r.Depth).Take(2));
            // Dive 3's samples are found under its legacy row id 1.
            Assert.Equal(new[] { 10f, 20f }, store.GetDisplayableDiveLogRecords(1).Select(r => r.Depth));
        }
    }
}
