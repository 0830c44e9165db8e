/*
 * Declares the cloud side of sync for three record kinds: dive logs, dive log details and deletes.
 * Each kind has a metadata-since query, a fetch by ids and a set call that takes a string sync
 * token. Every operation appears twice, once in callback form and once as a Task returning a
 * result object.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Assets.Scripts.Cloud;
using Assets.Scripts.Persistence.LocalCache.Schema;
using Assets.Scripts.UI.Helpers;

namespace Assets.Scripts.Sync.SyncV3
{
    public interface ISyncCloudService: IProgressProvider
    {
        /// <summary>
        /// On success it passes a string and the metadata list. On failure it passes an int and a
        /// string, and every callback failure in this contract uses that same shape.
        /// </summary>
        void GetDiveLogSyncMetadataSince(DateTime sinceDateTime, Action<string, List<SyncV3Metadata>> onSuccess,
            Action<int, string> onFailure);

        /// <summary>
        /// On success it passes the fetched logs together with a list of strings.
        /// </summary>
        void GetDiveLogsByIds(List<long> diveLogIds, Action<List<DiveLog>, List<string>> onSuccess,
            Action<int, string> onFailure);

        /// <summary>
        /// On success it passes a DateTime and a list of strings, and the other two set calls do
        /// the same.
        /// </summary>
        void SetDiveLogs(string syncToken, List<SyncV3Metadata> diveLogSyncMetadatas, List<DiveLog> diveLogs,
            Action<DateTime, List<string>> onSuccess, Action<int, string> onFailure);


        void GetDiveLogDetailsSyncMetadataSince(DateTime sinceDateTime, Action<string, List<SyncV3Metadata>> onSuccess,
            Action<int, string> onFailure);

        void GetDiveLogDetailsByIds(List<long> diveLogDetailsIds, Action<List<DiveLogDetails>, List<string>> onSuccess,
            Action<int, string> onFailure);

        void SetDiveLogDetails(string syncToken, List<SyncV3Metadata> diveLogDetailsSyncMetadatas,
            List<DiveLogDetails> diveLogDetails, Action<DateTime, List<string>> onSuccess,
            Action<int, string> onFailure);


        void GetDeleteSyncMetadataSince(DateTime sinceDateTime, Action<string, List<SyncV3Metadata>> onSuccess,
            Action<int, string> onFailure);

        /// <summary>
        /// Unlike the other two fetch-by-ids calls, its success callback carries only the deletes
        /// list, with no list of strings.
        /// </summary>
        void GetDeletesByIds(List<long> ids, Action<List<DeletedLogs>> onSuccess, Action<int, string> onFailure);

        void SetDeletes(string syncToken, List<SyncV3Metadata> deleteSyncMetadatas, List<DeletedLogs> deletes,
            Action<DateTime, List<string>> onSuccess, Action<int, string> onFailure);

        /// <summary>
        /// The Task forms return result objects instead of invoking callbacks.
        /// </summary>
        Task<GetDiveLogsByIdsResult> GetDiveLogsByIdsAsync(List<long> ids);
        Task<GetDiveLogDetailsByIdsResult> GetDiveLogDetailsByIdsAsync(List<long> ids);
        Task<GetDeletesByIdsResult> GetDeletesByIdsAsync(List<long> ids);
        Task<SetDiveLogsResult> SetDiveLogsAsync(string syncToken, List<SyncV3Metadata> syncMetadatas,
            List<DiveLog> diveLogs);

        Task<SetDiveLogDetailsResult> SetDiveLogDetailsAsync(string syncToken, List<SyncV3Metadata> syncMetadatas,
            List<DiveLogDetails> details);

        Task<SetDeletesResult> SetDeletesAsync(string syncToken, List<SyncV3Metadata> syncMetadatas, List<DeletedLogs> deletes);
        Task<GetSyncV3MetadataResult> GetDiveLogSyncMetadataSinceAsync(DateTime sinceDateTime);
        Task<GetSyncV3MetadataResult> GetDiveLogDetailsSyncMetadataSinceAsync(DateTime sinceDateTime);
        Task<GetSyncV3MetadataResult> GetDeleteSyncMetadataSinceAsync(DateTime sinceDateTime);
        /// <summary>
        /// This is the only overload that takes explicit ServiceCredentials; the other metadata
        /// queries take just the since time.
        /// </summary>
        Task<GetSyncV3MetadataResult> GetDiveLogSyncMetadataSinceAsync(ServiceCredentials credentials, DateTime lastTimeServerSynced);
    }
}
