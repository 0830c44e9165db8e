/*
 * Runs a two-way sync of dive logs, dive log details and deletion records between a local
 * SQLite-backed data service and a cloud service. Sync reads local and cloud change metadata since
 * a given time and builds global dictionaries from them. It then diffs each side against those
 * dictionaries with DiffGlobalMetadata to find what to download and what to upload. AlterLocal
 * fetches the needed rows from the cloud, retrying ids left unprocessed, and writes them locally;
 * AlterCloud reads local rows and sends them with the sync tokens from the metadata calls. The
 * _progressProviderState field is advanced as these steps run, and OnProgress uses it to map
 * service progress events onto a 0 to 100 scale raised through Progress.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Assets.Scripts.Cloud;
using Assets.Scripts.Persistence;
using Assets.Scripts.Persistence.LocalCache.Schema;
using Assets.Scripts.UI.Helpers;
using UnityEngine;

namespace Assets.Scripts.Sync.SyncV3
{
    /// <summary>
    /// Implements IProgressProvider so callers can follow the sync through its Progress event; the
    /// progress state is a single field shared by every step of a Sync call, so it reflects
    /// whichever step last set it.
    /// </summary>
    public class V3Sync : IProgressProvider
    {
        private readonly ISyncDataService _dataService;
        private readonly ISyncCloudService _cloudService;
        /// <summary>
        /// Steps of a sync that OnProgress maps to bands of the 0 to 100 scale; the four steps from
        /// DOWNLOAD_DATA to UPLOAD_DATA each get a quarter, FINISHED pins 100 and the first two
        /// leave the scale at 0.
        /// </summary>
        enum ProgressProviderState
        {
            NOT_STARTED,
            GATHER_METADATA,
            DOWNLOAD_DATA,
            WRITE_LOGS,
            WRITE_DETAILS,
            UPLOAD_DATA,
            FINISHED
        }

        private ProgressProviderState _progressProviderState;
        /// <summary>
        /// Caps how many extra cloud calls each second pass makes for ids that the first fetch left
        /// unprocessed.
        /// </summary>
        private readonly int MAX_SECOND_PASS_RETRIES = 5;


        /// <summary>
        /// Subscribes to both services' Progress events so that their reports are rescaled by
        /// OnProgress into the band of the current step.
        /// </summary>
        public V3Sync(ISyncDataService dataService, ISyncCloudService cloudService)
        {
            _cloudService = cloudService;
            _cloudService.Progress += ServiceOnProgress;

            _dataService = dataService;
            _dataService.Progress += ServiceOnProgress;
        }

        /// <summary>
        /// Callers learn the outcome only through the callbacks. onFail runs when a cloud metadata
        /// fetch reports an error; onSuccess runs otherwise, even when downloads, writes or uploads
        /// failed, because those failures travel inside the local and remote reports. The method
        /// returns void, so the caller cannot await it.
        /// </summary>
        public async void Sync(DateTime lastTimeServerSynced, 
            Action<SyncV3Result> onSuccess, Action<int, string> onFail)
        {
            _dataService.SetOption("temp_store", 2); //SQLITE_TEMP_STORE_MEMORY = 2
            // Every exit path must set temp_store back to 0; the early failures go through this
            // lambda, and the success path resets it by hand before onSuccess.
            Action<int, string> revertTempStoreOptionAndFail = (errorCode, failureMessage) =>
            {
                _dataService.SetOption("temp_store", 0);
                onFail(errorCode, failureMessage);
            };

            // Metadata gathering is in a state that OnProgress maps to 0, so this report and any
            // service reports during this step show as 0 percent.
            _progressProviderState = ProgressProviderState.GATHER_METADATA;
            OnProgress(0,1, "CloudSyncable:Receive:");
            // Local metadata is read synchronously before the cloud requests start; only the three
            // cloud calls run at the same time.
            var localDiveLogSyncMeta = _dataService.GetDiveLogSyncMetadataSince(lastTimeServerSynced);
            var localDiveLogDetailsSyncMeta = _dataService.GetDiveLogDetailsSyncMetadataSince(lastTimeServerSynced);
            var localDeletesSyncMeta = _dataService.GetDeleteSyncMetadataSince(lastTimeServerSynced);

            var diveLogMetatask = _cloudService.GetDiveLogSyncMetadataSinceAsync(lastTimeServerSynced);
            var detailsMetaTask = _cloudService.GetDiveLogDetailsSyncMetadataSinceAsync(lastTimeServerSynced);
            var deletesMetaTask = _cloudService.GetDeleteSyncMetadataSinceAsync(lastTimeServerSynced);

            // WhenAll waits for all three requests, so none is left running when an early error
            // return happens; the awaits below only read finished results.
            await Task.WhenAll(diveLogMetatask, detailsMetaTask, deletesMetaTask).ConfigureAwait(false);

            // Errors are checked in a fixed order (dive logs, details, deletes), so when several
            // calls fail only the first one's code and message reach onFail.
            var cloudDiveLogSyncMetaResult = await diveLogMetatask.ConfigureAwait(false);
            if (cloudDiveLogSyncMetaResult.ErrorCode > 0)
            {
                revertTempStoreOptionAndFail(cloudDiveLogSyncMetaResult.ErrorCode, cloudDiveLogSyncMetaResult.FailureMessage);
                return;
            }

            var cloudDiveLogDetailsSyncMetaResult = await detailsMetaTask.ConfigureAwait(false);
            if (cloudDiveLogDetailsSyncMetaResult.ErrorCode > 0)
            {
                revertTempStoreOptionAndFail(cloudDiveLogDetailsSyncMetaResult.ErrorCode, cloudDiveLogDetailsSyncMetaResult.FailureMessage);
                return;
            }

            var cloudDeleteSyncMetaResult = await deletesMetaTask.ConfigureAwait(false);
            if (cloudDeleteSyncMetaResult.ErrorCode > 0)
            {
                revertTempStoreOptionAndFail(cloudDeleteSyncMetaResult.ErrorCode, cloudDeleteSyncMetaResult.FailureMessage);
                return;
            }

            // Each global dictionary, keyed by id, is built from the local and cloud metadata of
            // one kind; allUniqueIds supplies the ids that both diffs below visit, across all
            // three kinds.
            var globalDiveLogMetaDictionary = GlobalSyncMetaListFactory.AssembleGlobalDictionary(localDiveLogSyncMeta, cloudDiveLogSyncMetaResult.SyncV3Metadata);
            var globalDiveLogDetailsMetaDictionary = GlobalSyncMetaListFactory.AssembleGlobalDictionary(localDiveLogDetailsSyncMeta, cloudDiveLogDetailsSyncMetaResult.SyncV3Metadata);
            var globalDeletesMetaDictionary = GlobalSyncMetaListFactory.AssembleGlobalDictionary(localDeletesSyncMeta, cloudDeleteSyncMetaResult.SyncV3Metadata);
            var allUniqueIds = GlobalSyncMetaListFactory.GetUniqueGlobalIds(globalDiveLogMetaDictionary, globalDiveLogDetailsMetaDictionary, globalDeletesMetaDictionary);

            //figure out which dives to change locally
            List<SyncV3Metadata> localDiveLogsToDownload; 
            List<SyncV3Metadata> localDiveLogDetailsToDownload;
            List<SyncV3Metadata> localDeletesToUpdate;
            // Diffing the global view against the local lists yields the entries that local lacks
            // or holds in an older version; these become the downloads and local delete updates.
            DiffGlobalMetadata(allUniqueIds,
                globalDiveLogMetaDictionary, globalDiveLogDetailsMetaDictionary, globalDeletesMetaDictionary,
                localDiveLogSyncMeta, localDiveLogDetailsSyncMeta, localDeletesSyncMeta,
                out localDiveLogsToDownload, out localDiveLogDetailsToDownload, out localDeletesToUpdate);


            //figure out which dives to upload
            var cloudDiveLogSyncMeta = cloudDiveLogSyncMetaResult.SyncV3Metadata;
            var cloudDiveLogDetailsSyncMeta = cloudDiveLogDetailsSyncMetaResult.SyncV3Metadata;
            var cloudDeleteSyncMeta = cloudDeleteSyncMetaResult.SyncV3Metadata;
            List<SyncV3Metadata> diveLogsToUpload;
            List<SyncV3Metadata> detailsToUpload;
            List<SyncV3Metadata> deletesToUpload;
            // The same diff, run against the cloud lists, yields what the cloud lacks or holds in
            // an older version, which becomes the upload set; an id that is newer locally than in
            // the cloud lands here and not in the download lists.
            DiffGlobalMetadata(allUniqueIds,
                globalDiveLogMetaDictionary, globalDiveLogDetailsMetaDictionary, globalDeletesMetaDictionary,
                cloudDiveLogSyncMeta, cloudDiveLogDetailsSyncMeta, cloudDeleteSyncMeta,
                out diveLogsToUpload, out detailsToUpload, out deletesToUpload);

            // Empty reports stand in when a side has nothing to change, so onSuccess always
            // receives non-null change lists for a skipped side.
            var localChangeReport = new LocalSyncV3Report
            {
                DiveLogsChanged = new List<SyncV3Metadata>(),
                DetailsChanged = new List<SyncV3Metadata>(),
                DeletesChanged = new List<SyncV3Metadata>()
            };

            // Writing locally is skipped entirely when all three download lists are empty; in that
            // case the DOWNLOAD_DATA and WRITE states are never entered.
            if (localDiveLogsToDownload.Count > 0 ||
                localDiveLogDetailsToDownload.Count > 0 ||
                localDeletesToUpdate.Count > 0)
            {
                Debug.Log("Can't skip Writing local changes");
                localChangeReport = await AlterLocal(localDiveLogsToDownload, localDiveLogDetailsToDownload, localDeletesToUpdate);
            }

            var cloudChangeReport = new RemoteSyncV3Report
            {
                DiveLogsChanged = new List<SyncV3Metadata>(),
                DetailsChanged = new List<SyncV3Metadata>(),
                DeletesChanged = new List<SyncV3Metadata>()
            };

            if (diveLogsToUpload.Count > 0 ||
                detailsToUpload.Count > 0 || 
                deletesToUpload.Count > 0)
            {
                Debug.Log("Can't skip Writing cloud changes");
                // Each upload list is sent with the token returned by the metadata fetch of its
                // own kind.
                cloudChangeReport = await AlterCloud(diveLogsToUpload, detailsToUpload, deletesToUpload,
                    cloudDiveLogSyncMetaResult.Token, cloudDiveLogDetailsSyncMetaResult.Token, cloudDeleteSyncMetaResult.Token);
            }

            // Everything from here on runs even when AlterLocal or AlterCloud recorded failures
            // inside their reports.
            _progressProviderState = ProgressProviderState.FINISHED;
            OnProgress(1, 1, "V3Sync:Finishing");

            _dataService.SetOption("temp_store", 0);
            onSuccess(new SyncV3Result
            {
                LocalChangeReport = localChangeReport,
                RemoteChangeReport = cloudChangeReport
            });
            // Orphaned metadata is culled only after onSuccess has run, so the callback sees the
            // database before this cleanup.
            _dataService.CullOrphanedMetadata();
        }

        /// <summary>
        /// Fetches the needed rows from the cloud, retries ids the cloud left unprocessed, drops
        /// dive logs and metadata that lack a partner, then writes dive logs, details and deletes
        /// in that order. Any failure returns a report that carries only that failure's reason and
        /// null change lists. Writes made before a later failure are not undone here.
        /// </summary>
        private async Task<LocalSyncV3Report> AlterLocal(List<SyncV3Metadata> diveLogsToDownload,
            List<SyncV3Metadata> detailsToDownload, List<SyncV3Metadata> deletesToUpdate)
        {
            _progressProviderState = ProgressProviderState.DOWNLOAD_DATA;
            OnProgress(0,1, "CloudSyncable:Receive:"); 
            var retrieveDiveLogsTask = _cloudService.GetDiveLogsByIdsAsync(diveLogsToDownload.Select(metadata => metadata.Id).ToList());
            var retrieveDetailsTask = _cloudService.GetDiveLogDetailsByIdsAsync(detailsToDownload.Select(metadata => metadata.Id).ToList());

            // Both downloads run at the same time, and both results are examined before returning,
            // so one report can carry a dive-log failure and a details failure together.
            await Task.WhenAll(retrieveDiveLogsTask, retrieveDetailsTask).ConfigureAwait(false);

            SyncFailureReason retrieveDiveLogFailure = null;
            SyncFailureReason retrieveDetailsFailure = null;

            var retrieveDiveLogsResult = await retrieveDiveLogsTask.ConfigureAwait(false);
            if (retrieveDiveLogsResult.ErrorCode > 0)
            {
                retrieveDiveLogFailure = new SyncFailureReason
                {
                    Code = retrieveDiveLogsResult.ErrorCode,
                    DeveloperMessage = retrieveDiveLogsResult.FailureMessage
                };
            }
            var retrieveDetailsResult = await retrieveDetailsTask.ConfigureAwait(false);
            if (retrieveDetailsResult.ErrorCode > 0)
            {
                retrieveDetailsFailure = new SyncFailureReason
                {
                    Code = retrieveDetailsResult.ErrorCode,
                    DeveloperMessage = retrieveDetailsResult.FailureMessage
                };
            }

            if (retrieveDiveLogFailure != null || retrieveDetailsFailure != null)
            {
                return new LocalSyncV3Report
                {
                    DiveLogFailureReason = retrieveDiveLogFailure,
                    DetailsFailureReason = retrieveDetailsFailure
                };
            }

            //Second pass if we have unprocessedIds
            var secondPassDiveLogsResult = await PerformSecondPassGetDiveLogsByIds(retrieveDiveLogsResult.UnprocessedIds);
            // Only a nonzero error code stops the dive-log step. Ids still unprocessed after the
            // retries are simply not fetched, so their metadata is later dropped by
            // CullMetaWithMissingDiveLogs instead of failing the sync.
            if (secondPassDiveLogsResult.ErrorCode > 0)
            {
                return new LocalSyncV3Report
                {
                    DiveLogFailureReason = new SyncFailureReason
                    {
                        Code = secondPassDiveLogsResult.ErrorCode,
                        DeveloperMessage = secondPassDiveLogsResult.FailureMessage
                    }
                };
            }

            var retrievedDives = new List<DiveLog>();
            retrievedDives.AddRange(secondPassDiveLogsResult.DiveLogs);
            // The task has already completed, so Result returns its value without blocking; rows
            // from the first and second passes are combined here.
            retrievedDives.AddRange(retrieveDiveLogsTask.Result.DiveLogs);

            //Second pass if we have unprocessedIds
            var secondPassDiveLogDetailsResult = await PerformSecondPassGetDiveLogDetailsByIds(retrieveDetailsResult.UnprocessedIds);
            // This branch is taken on a nonzero error code or on leftover ids. Ids still unprocessed
            // after the retries fail the details step even when the last call's ErrorCode is 0.
            // The reason then carries that code and message as they stand.
            if (secondPassDiveLogDetailsResult.ErrorCode > 0 ||
                (secondPassDiveLogDetailsResult.UnprocessedIds?.Count ?? 0) > 0)
            {
                return new LocalSyncV3Report
                {
                    DetailsFailureReason = new SyncFailureReason
                    {
                        Code = secondPassDiveLogDetailsResult.ErrorCode,
                        DeveloperMessage = secondPassDiveLogDetailsResult.FailureMessage
                    }
                };
            }

            var retrievedDetails = new List<DiveLogDetails>();
            retrievedDetails.AddRange(secondPassDiveLogDetailsResult.DiveLogDetails);
            retrievedDetails.AddRange(retrieveDetailsTask.Result.DiveLogDetails);

            // The two culls make the metadata and the dive logs agree by id before writing.
            // Example: metadata ids 1, 2, 3 and downloaded dive logs 1, 3, 4 give kept metadata 1,
            // 3 and then kept dive logs 1, 3. Both culls use List.Contains, so the cost grows with
            // the product of the two list sizes.
            var cullMetasResult = CullMetaWithMissingDiveLogs(diveLogsToDownload, retrievedDives.Select(x => x.DiveID).ToList());
            var cullDiveLogsResult = CullDiveLogsWithMissingMeta(retrievedDives, cullMetasResult.Select(metadata => metadata.Id).ToList());

            if (diveLogsToDownload.Count != cullMetasResult.Count)
            {
                Debug.Log($"Warning, only inserting {cullMetasResult.Count} of {diveLogsToDownload.Count} metas (indicates missing dive logs)");
            }
            if (retrievedDives.Count != cullMetasResult.Count)
            {
                Debug.Log($"Warning, only inserting {cullDiveLogsResult.Count} of {retrievedDives.Count} divelogs (indicates missing metas)");
            }

            // Entering WRITE_LOGS moves progress into the 25 to 50 band, so service reports raised
            // during SetDiveLogs land there.
            _progressProviderState = ProgressProviderState.WRITE_LOGS;
            OnProgress(0,1, "DataService"); 
            try
            {
                // The dive-log write is skipped when both culled lists are empty. An SQLite error
                // here returns early, so details and deletes are not written either, and it is
                // reported as the dive-log failure.
                if (cullMetasResult.Count > 0 || cullDiveLogsResult.Count > 0)
                {
                    _dataService.SetDiveLogs(cullMetasResult, cullDiveLogsResult);
                }
            }
            catch (SQLite4Unity3d.SQLiteException e)
            {
                return new LocalSyncV3Report
                {
                    DiveLogFailureReason = CloudSyncFailureReasons.SQLError(e)
                };
            }

            _progressProviderState = ProgressProviderState.WRITE_DETAILS;
            OnProgress(0,1, "DataService"); 
            try
            {
                // Details are written with the full detailsToDownload metadata, which is not
                // culled against the downloaded rows the way the dive logs are.
                if (retrievedDetails.Count > 0 || detailsToDownload.Count > 0)
                {
                    _dataService.SetDiveLogDetails(detailsToDownload, retrievedDetails);
                }
            }
            catch (SQLite4Unity3d.SQLiteException e)
            {
                return new LocalSyncV3Report
                {
                    DetailsFailureReason = CloudSyncFailureReasons.SQLError(e)
                };
            }

            // Deletes are written on every run that reaches this point, even when deletesToUpdate
            // is empty, and they have no progress state of their own.
            try
            {
                _dataService.SetDeletes(deletesToUpdate);
            }
            catch (SQLite4Unity3d.SQLiteException e)
            {
                return new LocalSyncV3Report
                {
                    DeletesFailureReason = CloudSyncFailureReasons.SQLError(e)
                };
            }

            // On success the dive-log list reported is the culled metadata, so it can be shorter
            // than the list that was requested.
            return new LocalSyncV3Report
            {
                DiveLogsChanged = cullMetasResult,
                DetailsChanged = detailsToDownload,
                DeletesChanged = deletesToUpdate
            };
        }

        /// <summary>
        /// Retries the details fetch for the ids the first call left unprocessed and accumulates
        /// the rows each successful call returns. Example: with 10 leftover ids, a retry that
        /// returns 7 and leaves 3, followed by one that returns 3 and leaves none, ends after two
        /// calls. If a call fails, the result carries that call's code, message and unprocessed
        /// ids, and the rows from earlier successful calls are kept.
        /// </summary>
        private async Task<GetDiveLogDetailsByIdsResult> PerformSecondPassGetDiveLogDetailsByIds(List<string> unprocessedIds)
        {
            var maxTries = MAX_SECOND_PASS_RETRIES;
            var result = new GetDiveLogDetailsByIdsResult
            {
                DiveLogDetails = new List<DiveLogDetails>(),
                UnprocessedIds = unprocessedIds,
                ErrorCode = 0
            };

            Debug.LogWarning($"unprocessed details:{result.UnprocessedIds.Count}");

            // The loop stops on the first error, after MAX_SECOND_PASS_RETRIES calls, or when no
            // ids are left; an empty input list makes no call and returns an empty, successful
            // result.
            while (result.ErrorCode == 0 && maxTries > 0 && result.UnprocessedIds.Count > 0)
            {
                maxTries--;
                // The leftover ids are strings and are parsed with long.Parse for the request,
                // which throws a FormatException for any id that is not a whole number.
                var nextTaskResult =
                    await _cloudService
                        .GetDiveLogDetailsByIdsAsync(result.UnprocessedIds.Select(long.Parse).ToList())
                        .ConfigureAwait(false);

                // Each call's unprocessed ids replace the previous list, so the next iteration
                // asks only for what this call still left.
                result.ErrorCode = nextTaskResult.ErrorCode;
                result.FailureMessage = nextTaskResult.FailureMessage;
                result.UnprocessedIds = nextTaskResult.UnprocessedIds;
                if (result.ErrorCode == 0)
                {
                    result.DiveLogDetails.AddRange(nextTaskResult.DiveLogDetails);
                }
            }
            return result;
        }

        /// <summary>
        /// Same retry loop as the details version, applied to dive logs; AlterLocal checks its
        /// result only for an error code.
        /// </summary>
        private async Task<GetDiveLogsByIdsResult> PerformSecondPassGetDiveLogsByIds(List<string> unprocessedDiveLogIds)
        {
            
            var maxTries = MAX_SECOND_PASS_RETRIES;
            var result = new GetDiveLogsByIdsResult
            {
                DiveLogs = new List<DiveLog>(),
                UnprocessedIds = unprocessedDiveLogIds,
                ErrorCode = 0
            };

            Debug.LogWarning($"unprocessedDiveLogIds: {result.UnprocessedIds.Count}");
            while (result.ErrorCode == 0 && maxTries > 0 && result.UnprocessedIds.Count > 0)
            {
                maxTries--;
                Debug.LogWarning($"Warning, there were {result.UnprocessedIds.Count} unprocessed diveLogs. Retrieving in second pass.");
                var nextTaskResult = 
                    await _cloudService
                        .GetDiveLogsByIdsAsync(result.UnprocessedIds.Select(long.Parse).ToList())
                        .ConfigureAwait(false);

                result.ErrorCode = nextTaskResult.ErrorCode;
                result.FailureMessage = nextTaskResult.FailureMessage;
                result.UnprocessedIds = nextTaskResult.UnprocessedIds;
                if (result.ErrorCode == 0)
                {
                    result.DiveLogs.AddRange(nextTaskResult.DiveLogs);
                }
            }
            return result;
        }

        /// <summary>
        /// Keeps the dive logs whose DiveID is in diveLogIds, in their original order, and logs
        /// each one it drops.
        /// </summary>
        private List<DiveLog> CullDiveLogsWithMissingMeta(List<DiveLog> diveLogs, List<long> diveLogIds)
        {
            var cullResult = new List<DiveLog>();
            foreach (var divelog in diveLogs)
            {
                if (diveLogIds.Contains(divelog.DiveID))
                {
                    cullResult.Add(divelog);
                }
                else
                {
                    Debug.Log("Warning, missing dlmeta "+divelog.DiveID);
                }
            }
            return cullResult;
        }

        /// <summary>
        /// Keeps the metadata entries whose Id appears among the downloaded dive logs' ids, and
        /// logs each one it drops.
        /// </summary>
        private List<SyncV3Metadata> CullMetaWithMissingDiveLogs(List<SyncV3Metadata> metasList,
            List<long> diveLogIds)
        {
            var cullResult = new List<SyncV3Metadata>();
            foreach (var meta in metasList)
            {
                if (diveLogIds.Contains(meta.Id))
                {
                    cullResult.Add(meta);
                }
                else
                {
                    Debug.Log("Warning, missing diveLog " + meta.Id);
                }
            }

            return cullResult;
        }

        /// <summary>
        /// Reads the rows to upload from the local store, sends dive logs, details and deletes to
        /// the cloud at the same time, and records each kind's failure separately in the report.
        /// </summary>
        private async Task<RemoteSyncV3Report> AlterCloud(List<SyncV3Metadata> diveLogsToUpload,
            List<SyncV3Metadata> detailsToUpload, List<SyncV3Metadata> deletesToUpload,
            string diveLogSyncToken, string detailsSyncToken, string deleteSyncToken)
        {
            _progressProviderState = ProgressProviderState.UPLOAD_DATA;
            OnProgress(0,1, "CloudSyncable:Send:"); 
            var diveLogsResult = _dataService.GetDiveLogsByIds(diveLogsToUpload.Select(metadata => metadata.Id).ToList());
            var diveLogDetailsResults = _dataService.GetDiveLogDetailsByIds(detailsToUpload.Select(x => x.Id).ToList());
            // Deletion records are built from the metadata alone, with the server modification
            // time used as the deletion time, so no local read is needed.
            var deletesResult = deletesToUpload.Select(x => new DeletedLogs { DiveID = x.Id, DeletedAsOf = x.LastModifiedServerTime } ).ToList();

            var sendDivesTask = _cloudService.SetDiveLogsAsync(diveLogSyncToken, diveLogsToUpload, diveLogsResult);
            var sendDetailsTask = _cloudService.SetDiveLogDetailsAsync(detailsSyncToken, detailsToUpload, diveLogDetailsResults);
            var sendDeletesTask = _cloudService.SetDeletesAsync(deleteSyncToken, deletesToUpload, deletesResult);

            // All three sends finish before any result is read, so one failure never leaves
            // another send still running.
            await Task.WhenAll(sendDeletesTask, sendDivesTask, sendDetailsTask).ConfigureAwait(false);

            var diveLogsResponse = await sendDivesTask.ConfigureAwait(false);
            SyncFailureReason diveLogsFailureReason = null;
            SyncFailureReason detailsFailureReason = null;
            SyncFailureReason deletesFailureReason = null;

            if (diveLogsResponse.ErrorCode > 0)
            {
                diveLogsFailureReason = new SyncFailureReason
                {
                    Code = diveLogsResponse.ErrorCode,
                    DeveloperMessage = diveLogsResponse.FailureMessage
                };
            }
            
            var detailsResponse = await sendDetailsTask.ConfigureAwait(false);
            if (detailsResponse.ErrorCode > 0)
            {
                detailsFailureReason = new SyncFailureReason
                {
                    Code = detailsResponse.ErrorCode,
                    DeveloperMessage = detailsResponse.FailureMessage
                };
            }
            
            var deletesResponse = await sendDeletesTask.ConfigureAwait(false);
            if (deletesResponse.ErrorCode > 0)
            {
                deletesFailureReason = new SyncFailureReason
                {
                    Code = deletesResponse.ErrorCode,
                    DeveloperMessage = deletesResponse.FailureMessage
                };
            }

            // The change lists are the requested lists whether or not their send failed; a caller
            // must check the matching failure reason to know whether they reached the cloud.
            return new RemoteSyncV3Report
            {
                DiveLogFailureReason = diveLogsFailureReason,
                DetailsFailureReason = detailsFailureReason,
                DeletesFailureReason = deletesFailureReason,
                DiveLogsChanged = diveLogsToUpload,
                DetailsChanged = detailsToUpload,
                DeletesChanged = deletesToUpload
            };
        }

        /// <summary>
        /// Decides, for each id, what one side needs from the global view; Sync calls it once with
        /// the local lists to find downloads and once with the cloud lists to find uploads. Each id
        /// goes either to the deletes or to the dive-log and details checks, never both, so a
        /// deletion that wins also suppresses updates for that id.
        /// </summary>
        public static void DiffGlobalMetadata(Dictionary<long, bool> allGlobalMetadataIds,
            Dictionary<long, SyncV3Metadata> globalLogMetas,
            Dictionary<long, SyncV3Metadata> globalDetailMetas,
            Dictionary<long, SyncV3Metadata> globalDeleteMetas,
            List<SyncV3Metadata> diveLogMetas,
            List<SyncV3Metadata> detailsMetas,
            List<SyncV3Metadata> deletesMetas,
            out List<SyncV3Metadata> diveLogsToUpdate,
            out List<SyncV3Metadata> detailsToUpdate,
            out List<SyncV3Metadata> deletesToUpdate)
        {

            deletesToUpdate = new List<SyncV3Metadata>();
            diveLogsToUpdate = new List<SyncV3Metadata>();
            detailsToUpdate = new List<SyncV3Metadata>();
            foreach (var unionId in allGlobalMetadataIds.Keys)
            {
                if (NeedToDelete(unionId, globalLogMetas, globalDetailMetas, globalDeleteMetas, deletesMetas))
                {
                    // The indexer cannot miss here because NeedToDelete returns true only when the
                    // id is in globalDeleteMetas; likewise, each NeedToUpdate branch below returns
                    // true only when the id is in the dictionary it reads.
                    deletesToUpdate.Add(globalDeleteMetas[unionId]);
                }
                else
                {
                    if (NeedToUpdate(unionId, globalLogMetas, globalDeleteMetas, diveLogMetas))
                    {
                        diveLogsToUpdate.Add(globalLogMetas[unionId]);
                    }

                    if (NeedToUpdate(unionId, globalDetailMetas, globalDeleteMetas, detailsMetas))
                    {
                        detailsToUpdate.Add(globalDetailMetas[unionId]);
                    }
                }
            }
        }

        /// <summary>
        /// True when the global view has a version of this id that the side's list lacks or holds
        /// with an older server time, and no deletion at least as new exists. Example: a global
        /// time of 10 and a local time of 5 give true; a delete at time 10 makes it false because
        /// that comparison is greater-or-equal.
        /// </summary>
        public static bool NeedToUpdate(long idKey, Dictionary<long, SyncV3Metadata> globalMetas, Dictionary<long, SyncV3Metadata> globalDeleteMetas,
            List<SyncV3Metadata> localDiveLogSyncMeta)
        {
            if (globalMetas.ContainsKey(idKey) == false) return false;
            var newerSyncMeta = globalMetas[idKey];

            if (globalDeleteMetas.ContainsKey(idKey) && globalDeleteMetas[idKey].LastModifiedServerTime >= newerSyncMeta.LastModifiedServerTime)
                return false; //We should be deleting this instead.

            // Find scans the list linearly, once for each id that DiffGlobalMetadata visits.
            var localSyncMeta = localDiveLogSyncMeta.Find(metadata => metadata.Id == idKey);

            if (localSyncMeta == null) return true;
            
            // Equal times count as up to date, so a side that holds the same
            // LastModifiedServerTime is left alone.
            return localSyncMeta.LastModifiedServerTime < newerSyncMeta.LastModifiedServerTime;
        }

        /// <summary>
        /// True when a deletion exists for the id, no dive log or details entry is strictly newer
        /// than it, and the side lacks that deletion or holds an older one. Example: a delete at
        /// time 10 with a dive log at 12 returns false; with the dive log at 10 the deletion still
        /// applies, because a tie goes to the deletion.
        /// </summary>
        public static bool NeedToDelete(long idKey, Dictionary<long, SyncV3Metadata> globalLogMetas, 
            Dictionary<long, SyncV3Metadata> globalDetailMetas, Dictionary<long, SyncV3Metadata> globalDeleteMetas,
            List<SyncV3Metadata> localDeletesSyncMeta)
        {
            if (globalDeleteMetas.ContainsKey(idKey) == false) return false;

            var deletedSyncMeta = globalDeleteMetas[idKey];
            var replacementDiveLogMeta = globalLogMetas.ContainsKey(idKey) ? globalLogMetas[idKey] : null;
            var replacementDiveDetailsMeta = globalDetailMetas.ContainsKey(idKey) ? globalDetailMetas[idKey] : null;

            if (replacementDiveDetailsMeta != null && replacementDiveDetailsMeta.LastModifiedServerTime > deletedSyncMeta.LastModifiedServerTime) return false;
            // When there is no dive-log entry the lifted comparison with null is false, so a
            // missing replacement never blocks the delete.
            if (replacementDiveLogMeta?.LastModifiedServerTime > deletedSyncMeta.LastModifiedServerTime) return false; //We or someone else replaced this, dont delete

            var localDeleteSyncMeta = localDeletesSyncMeta.Find(metadata => metadata.Id == idKey);

            if (localDeleteSyncMeta == null)
            {
                return true;
            }

            return localDeleteSyncMeta.LastModifiedServerTime < deletedSyncMeta.LastModifiedServerTime;

        }


        public event EventHandler<ProgressEvent> Progress;


        /// <summary>
        /// Forwards service progress into OnProgress; the int casts drop any fractional part before
        /// rescaling.
        /// </summary>
        private void ServiceOnProgress(object sender, ProgressEvent e)
        {
            OnProgress((int)e.numerator, (int)e.denominator, e.flavourtext);
        }

        /// <summary>
        /// Maps a step's own fraction, numerator over denominator, into the quarter band of the
        /// current step. Example: WRITE_LOGS at 1 of 2 gives 100/4 + 1*100/2/4 = 25 + 12.5 = 37.5.
        /// A zero denominator yields a non-finite value from the float division rather than an
        /// exception.
        /// </summary>
        protected async void OnProgress(float numerator, float denominator, string flavourtext)
        {
            float totalStateCount = 4.0f;
            float scale = 0.0f;
            var computedScalingFactor = (numerator * 100 / denominator / totalStateCount);
            // States not listed here throw ArgumentOutOfRangeException; NOT_STARTED and
            // GATHER_METADATA leave the scale at 0, so they still raise an event at 0.
            switch (_progressProviderState)
            {
                case ProgressProviderState.DOWNLOAD_DATA:
                    scale = 0*100 / totalStateCount + computedScalingFactor;
                    break;
                case ProgressProviderState.WRITE_LOGS:
                    scale = 1*100 / totalStateCount + computedScalingFactor;
                    break;
                case ProgressProviderState.WRITE_DETAILS:
                    scale = 2*100/totalStateCount + computedScalingFactor;
                    break;
                case ProgressProviderState.UPLOAD_DATA:
                    scale = 3*100 / totalStateCount + computedScalingFactor;
                    break;
                // FINISHED ignores the fraction and always reports 100.
                case ProgressProviderState.FINISHED:
                    scale = 100;
                    break;
                case ProgressProviderState.NOT_STARTED:
                case ProgressProviderState.GATHER_METADATA:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            if (scale < 0) return;
            // The event is raised only after WaitForUpdate completes, so it fires later than the
            // call; because the method is async void, callers do not wait for it.
            await new WaitForUpdate();

            // Copying the delegate first means a handler removed between the null check and the
            // call cannot cause a NullReferenceException.
            var handler = Progress;
            handler?.Invoke(this, new ProgressEvent
            {
                numerator = scale,
                denominator = 100,
                flavourtext = flavourtext,
            });
        }
    }
}
