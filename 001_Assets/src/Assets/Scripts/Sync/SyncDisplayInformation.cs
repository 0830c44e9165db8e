/*
 * Turns raw sync progress events into short labels for display, and logs timing and change counts
 * for a sync.
 */
using System;
using Assets.Scripts.Sync.SyncV4;
using Assets.Scripts.UI.Helpers;
using UnityEngine;

namespace Assets.Scripts.Sync {
    public class SyncDisplayInformation {
        public const string INITIALIZING_SYNC_STRING = "Initializing...";
        public const string SYNCING_IN_PROGRESS_TEXT = "Syncing...";

        public static void AddFlavourEnhancerTextToSyncProgressEvent(ProgressEvent progressEvent) {
            // Replaces the event's text in place.
            progressEvent.flavourtext = InterpretProgressTextToFlavourText(progressEvent);
        }

        /// <summary>
        /// Every check runs in turn, so the last matching label wins: text with both
        /// CloudSyncable:Send: and Syncable:Item: ends as Syncing... . The GET check upper-cases
        /// the whole text, so any text containing get in any case matches. Unmatched text is kept.
        /// A positive denominator appends a whole percent; for example, 3 of 8 gives [37% ].
        /// </summary>
        public static string InterpretProgressTextToFlavourText(ProgressEvent progressEvent) {
            var flavourText = progressEvent.flavourtext;

            if (progressEvent.flavourtext.Contains("V3Sync:Upgrade"))
                flavourText = "Upgrading... ";
            if (progressEvent.flavourtext.Contains("DataService"))
                flavourText = "Writing... ";
            if (progressEvent.flavourtext.Contains("CacheInsert"))
                flavourText = "Inserting... ";
            if (progressEvent.flavourtext.Contains("CacheUpdate"))
                flavourText = "Updating... ";
            if (progressEvent.flavourtext.Contains("CloudSyncable:Send:"))
                flavourText = "Sending... ";
            if (progressEvent.flavourtext.Contains("CloudSyncable:Receive:") ||
                progressEvent.flavourtext.ToUpperInvariant().Contains("GET"))
                flavourText = "Downloading... ";
            if (progressEvent.flavourtext.Contains("Syncable:Delete:"))
                flavourText = "Checking journal... ";               
            if (progressEvent.flavourtext.Contains("Syncable:Item:"))
                flavourText = "Syncing... ";
            if (progressEvent.flavourtext.Contains("V3Sync:Finishing"))
                flavourText = "Almost Done... ";
            if (progressEvent.denominator > 0)
                flavourText += "[" + (int)((progressEvent.numerator * 100)/progressEvent.denominator) + "% ]";
            return flavourText;
        }

        /// <summary>
        /// Needs EntireProcessTimeLog.Start to be set. Total time runs from that start to now, and
        /// the new portion subtracts the gap before SyncProcessTimeLog.Start. For example, starts
        /// at 0s and 2s with now at 10s give 10s total and an 8s new portion. Null change lists
        /// print blank counts.
        /// </summary>
        public static void DebugLogSyncMetrics(SyncProcessContext context)
        {
            if (context.EntireProcessTimeLog.Start == DateTime.MinValue)
            {
                Debug.LogError("Start not set. Can't print metrics");
                return;
            }
            var syncTimeDuration = DateTime.UtcNow - context.EntireProcessTimeLog.Start;
            var startPostServerCheckTimeDuration = context.SyncProcessTimeLog.Start - context.EntireProcessTimeLog.Start;
            var newPortionTimeDuration = syncTimeDuration - startPostServerCheckTimeDuration;
            Debug.Log(
$@"LogSyncMetrics
Local Changes:
   Dive Logs Changed:   {context.SyncV3Result.LocalChangeReport.DiveLogsChanged?.Count}
   Details Changed:     {context.SyncV3Result.LocalChangeReport.DetailsChanged?.Count}
   Deletes Changed:     {context.SyncV3Result.LocalChangeReport.DeletesChanged?.Count}
   Dlog failure reason: [{context.SyncV3Result.LocalChangeReport.DiveLogFailureReason}]
   Details failure reason:  [{context.SyncV3Result.LocalChangeReport.DetailsFailureReason}]
Remote Changes:
   Dive Logs Changed:   {context.SyncV3Result.RemoteChangeReport.DiveLogsChanged?.Count}
   Details Changed:     {context.SyncV3Result.RemoteChangeReport.DetailsChanged?.Count}
   Deletes Changed:     {context.SyncV3Result.RemoteChangeReport.DeletesChanged?.Count}
   Dlog failure reason: [{context.SyncV3Result.RemoteChangeReport.DiveLogFailureReason}]
   Details failure reason:  [{context.SyncV3Result.RemoteChangeReport.DetailsFailureReason}]
   Deletes failure reason:  [{context.SyncV3Result.RemoteChangeReport.DetailsFailureReason}]
Sync took {syncTimeDuration}
New Portion took {newPortionTimeDuration}
");
        }
    }
}
