/*
 * Declares the local dive-log store. It extends the sync data service and progress provider
 * contracts, and adds database version handling, create and drop of the database, dive log and
 * detail upserts, reads with or without raw records, sync metadata writes and a replaceable time
 * source.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Persistence.LocalCache.Schema;
using Assets.Scripts.Sync.SyncV3;
using Assets.Scripts.UI.Helpers;
using Assets.Scripts.XMLRecords;

namespace Assets.Scripts.Persistence.LocalCache
{
    public interface IDataService: ISyncDataService, IProgressProvider
    {
        void UpdateDbToMinVersion();
        List<DiveLog> GetDiveLogsWithNoRaw();
        IEnumerable<DeletedLogs> GetDeletedLogs();
        /// <summary>
        /// asOf is optional; when it is left out, null is passed.
        /// </summary>
        void RemoveDiveLog(long diveId, DateTime? asOf = null);
        /// <summary>
        /// Reports the outcome through the two callbacks rather than through a return value.
        /// </summary>
        void AddOrUpdateDiveLogs(IEnumerable<DiveLog> diveLogs, Action onSuccess, Action onFailure);
        void AddOrUpdateDiveLogAndDetails(DiveLog log);
        /// <summary>
        /// Each upsert has an overload that also takes a server last-modified DateTime.
        /// </summary>
        void AddOrUpdateDiveLogAndDetails(DiveLog log, DateTime lastModifiedServerDateTime);
        void AddOrUpdateDiveLogDetails(DiveLogDetails details);
        void AddOrUpdateDiveLogDetails(DiveLogDetails details, DateTime lastModifiedServerDateTime);
        void DropDB();
        void CreateDB();
        List<DiveLog> GetDiveLogsWithRaw();
        DiveLog GetDiveLogByIdWithNoRaw(long diveId);
        DiveLog GetDiveLogByIdWithRaw(long diveId);
        int GetDBVersion();
        void AddOrUpdateDeleteSyncMetadata(SyncV3Metadata data);
        void AddOrUpdateDiveLogSyncMetadata(SyncV3Metadata data);
        void AddOrUpdateDiveLogDetailsSyncMetadata(SyncV3Metadata data);
        List<DiveLogRecord> GetDiveLogRecordsWithRaw(long diveId);
        List<DiveLogRecord> GetDiveLogRecordsWithNoRaw(long diveId);
        IEnumerable<CircuitModeCacheItem> GetCircuitModesByDiveId();
        IEnumerable<CircuitModeCacheItem> GetCircuitModeByDiveId(long diveId);
        /// <summary>
        /// Lets callers replace the Func&lt;DateTime&gt; that supplies UTC time.
        /// </summary>
        void SetDateTimeCallback(Func<DateTime> utcFunc);
    }
}
