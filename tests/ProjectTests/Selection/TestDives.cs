/*
 * Builds the dive data shared by the selection tests. It provides a store opened for a new user in
 * a temporary folder, and three dives made from a synthetic PNF log whose depth, time and text
 * details are then overwritten.
 */
using System;
using System.Linq;
using Assets.Scripts.DiveLogParser.Utility;
using Assets.Scripts.Persistence.LocalCache;
using Assets.Scripts.Persistence.LocalCache.SyncV2;
using ProjectTests.DiveLogs;
using UnityEngine;

namespace ProjectTests.Selection
{
    /// <summary>Dives parsed from PNF logs and kept in a fresh user's real local store.</summary>
    internal static class TestDives
    {
        public static LocalCacheToSyncableAdaptor NewStore()
        {
            // The persistent data path points to a new temp folder, so each call starts with an
            // empty store. The metric unit and number-descending sort are the defaults that the
            // tests' expected texts assume.
            Environment.SetEnvironmentVariable("TORDEFEN_PERSISTENT_DATA_PATH", ConsoleProcess.TempFolder());
            FrameLoop.Reset();
            Settings.LengthUnit = Settings.LengthUnits.Metric;
            Settings.sortSetting = Settings.SORT_SETTINGS.Number_DESC;
            return Reopen();
        }

        /// <summary>The same user's store opened anew.</summary>
        public static LocalCacheToSyncableAdaptor Reopen()
        {
            return (LocalCacheToSyncableAdaptor)LocalCacheToSyncableAdaptor.SyncableInstance;
        }

        /// <summary>Stores a dive with the given footer values and details; returns its id.</summary>
        public static long Add(ILocalCache store, int number, DateTime start, uint serial, float maxDepth, int seconds,
            string site = null, string location = null, string buddy = null, string notes = null)
        {
            // Single asserts that the parsed log yields exactly one dive. Its footer depth and
            // time are then replaced so each dive gets the values passed in.
            var log = DiveLogUtil.ParseRawDiveLog(DiveLogParsingTests.PnfLog(10, 2000, 100, 250, 120), serial, "Model", number, start, "0E-0E", 0x30).Single();
            log.DiveLogFooter.MaxDiveDepth = maxDepth;
            log.DiveLogFooter.DiveTimeInSeconds = seconds;
            store.AddOrUpdate(log);
            // The details are read back from the store after the log is added, then changed and
            // written with UpdateDiveLogDetails.
            var details = store.GetDiveLog(log.DiveID).DiveLogDetails;
            details.Site.Value = site;
            details.Location.Value = location;
            details.Buddy.Value = buddy;
            details.Notes.Value = notes;
            store.UpdateDiveLogDetails(details);
            return log.DiveID;
        }

        /// <summary>Three dives: #1 reef (2025, computer A), #2 blue hole (2026, computer B), #3 cave wreck (2026, computer A).</summary>
        public static long[] AddThree(ILocalCache store)
        {
            // Times of 2400, 3000 and 1800 seconds are 40, 50 and 30 minutes. The returned ids are
            // in dive-number order, so index 0 is dive 1.
            return new[]
            {
                Add(store, 1, new DateTime(2025, 6, 1, 9, 0, 0, DateTimeKind.Utc), 0x1A2B3C4D, 18.2f, 2400, "Reef", "Bay", "Anna", "turtles"),
                Add(store, 2, new DateTime(2026, 2, 3, 10, 0, 0, DateTimeKind.Utc), 0x0BADF00D, 42.5f, 3000, "Blue Hole", "Dahab", "Ben", null),
                Add(store, 3, new DateTime(2026, 2, 4, 11, 0, 0, DateTimeKind.Utc), 0x1A2B3C4D, 31.0f, 1800, "Cave", "Bay", "Anna", "old wreck, deco: 5 min")
            };
        }
    }
}
