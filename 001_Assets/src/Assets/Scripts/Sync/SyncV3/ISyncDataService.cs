/*
 * Local counterpart of the cloud sync contract. It covers the same three record kinds with
 * metadata-since, fetch by ids and set, but returns values directly instead of through callbacks.
 */
using Assets.Scripts.Persistence.LocalCache.Schema;
using Assets.Scripts.UI.Helpers;
using System;
using System.Collections.Generic;

namespace Assets.Scripts.Sync.SyncV3
{

    public interface ISyncDataService: IProgressProvider
    {
        List<SyncV3Metadata> GetDiveLogSyncMetadataSince(DateTime sinceDateTime);
        List<DiveLog> GetDiveLogsByIds(List<long> ids);
        void SetDiveLogs(List<SyncV3Metadata> diveLogSyncMetadatas, List<DiveLog> diveLogs);

        List<SyncV3Metadata> GetDiveLogDetailsSyncMetadataSince(DateTime sinceDateTime);
        List<DiveLogDetails> GetDiveLogDetailsByIds(List<long> ids);
        void SetDiveLogDetails(List<SyncV3Metadata> diveDetailsSyncMetadatas, List<DiveLogDetails> diveDetails);

        List<SyncV3Metadata> GetDeleteSyncMetadataSince(DateTime sinceDateTime);
        List<DeletedLogs> GetDeletesByIds(List<long> ids);
        void SetDeletes(List<SyncV3Metadata> diveDeletesSyncMetadatas, List<DeletedLogs> diveDeletes);
        /// <summary>
        /// This overload takes only metadata, with no delete records.
        /// </summary>
        void SetDeletes(List<SyncV3Metadata> diveDeletesSyncMetadatas);

        void SetDelete(long id);

        void CullOrphanedMetadata();

        /// <summary>
        /// Takes the log, detail and delete metadata lists together in one call.
        /// </summary>
        void WriteGlobalMetadata(List<SyncV3Metadata> globalLogMetas, List<SyncV3Metadata> globalDetailMetas, List<SyncV3Metadata> globalDeleteMetas);

        void SetOption(string key, int value);
    }
}
