/*
 * Runs one two-way sync of dive logs, dive log details and deletions between the local data
 * service and the cloud service, starting from the last server sync time. RunSyncProcess fetches
 * local and cloud metadata, merges them into one global entry per id, and calls DiffGlobalMetadata
 * twice: against the local lists to plan what to download or delete locally, and against the cloud
 * lists to plan what to upload. AlterLocal then downloads, retries unprocessed ids and writes
 * logs, details and deletes in a fixed order, and AlterCloud reads local records and sends them
 * with the cloud's sync tokens. Every step shares the SyncProcessContext, which carries the
 * planned lists, the retrieved records, the dirty dive ids and the current ProgressProviderState
 * that NotifyProgress turns into one overall figure from 0 to 100.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Assets.Scripts.Cloud;
using Assets.Scripts.Persistence;
using Assets.Scripts.Persistence.LocalCache;
using Assets.Scripts.Persistence.LocalCache.Schema;
using Assets.Scripts.Sync.SyncV3;
using Assets.Scripts.UI;
using Assets.Scripts.UI.Helpers;

namespace Assets.Scripts.Sync.SyncV4
{


    /// <summary>
    /// Plans and runs a sync pass and reports its progress through the Progress event. An instance
    /// keeps no per-run fields, so all run state lives in the SyncProcessContext passed to each
    /// call.
    /// </summary>
    public class V4Sync : IProgressProvider
    {
        /// <summary>
        /// Raised only from the delegate that NotifyProgress queues on EventProcessor, with the
        /// overall figure already scaled against a denominator of 100.
        /// </summary>
        public event EventHandler<ProgressEvent> Progress;
        /// <summary>
        /// Caps the extra fetch rounds for ids the cloud reports as unprocessed, in both
        /// PerformSecondPass methods: at most 5 further calls per kind after the first request.
        /// </summary>
        private const int MAX_SECOND_PASS_RETRIES = 5;


        /// <summary>
        /// Queues the trace on the EventProcessor instead of writing it straight away, so log
        /// output is handled by that queue in the order it was queued. Other steps call
        /// LogManager.Trace directly.
        /// </summary>
        private static void Log(string log)
        {
            EventProcessor.instance.QueueEvent(() => { LogManager.Trace(log); });
        }

        /// <summary>
        /// Returns a SyncV3Result whose StatusCode is 0 on success, 1, 2 or 3 when fetching the
        /// cloud log, details or delete metadata fails, or a code derived from the first failure
        /// reason in the local or remote reports. The local phase always runs before the cloud
        /// phase, and each phase is skipped when its planned lists are empty.
        /// </summary>
        public async Task<SyncV3Result> RunSyncProcess(SyncProcessContext context,
            ILocalCache localCache, 
            ISyncCloudService cloudService, 
            DateTime lastTimeServerSynced,
            ServiceCredentials credentials)
        {
            // Starts at status 0. Each metadata check below may overwrite it with the number of
            // the failed fetch.
            SyncV3Result result = new SyncV3Result
            {
                StatusCode = 0
            };

            
            IDataService dataService = context.DataService;   // We need this because we use some aspects that aren't part of a generic data service, e.g. temp_store
            
            //set this so that it can be viewed as not dirty.  Otherwise, it is still dirty until sqlite commits.
            dataService.SetOption("temp_store", 2);

            context.ProgressProviderState = ProgressProviderState.GATHER_METADATA;
            // During GATHER_METADATA, NotifyProgress always reports 0, whatever the fraction.
            NotifyProgress(context, 0, 1, "CloudSyncable:Receive:");

            // Local metadata is read synchronously and only for changes since the last server
            // sync, so both the local and cloud lists cover the same time window.
            List<SyncV3Metadata> localDiveLogSyncMeta = dataService.GetDiveLogSyncMetadataSince(lastTimeServerSynced);
            List<SyncV3Metadata> localDiveLogDetailsSyncMeta = dataService.GetDiveLogDetailsSyncMetadataSince(lastTimeServerSynced);
            List<SyncV3Metadata> localDeletesSyncMeta = dataService.GetDeleteSyncMetadataSince(lastTimeServerSynced);

            // The three cloud metadata requests run at the same time. Only the dive log request
            // takes credentials.
            Task<GetSyncV3MetadataResult> diveLogMetaTask = cloudService.GetDiveLogSyncMetadataSinceAsync(credentials, lastTimeServerSynced);
            Task<GetSyncV3MetadataResult> detailsMetaTask = cloudService.GetDiveLogDetailsSyncMetadataSinceAsync(lastTimeServerSynced);
            Task<GetSyncV3MetadataResult> deletesMetaTask = cloudService.GetDeleteSyncMetadataSinceAsync(lastTimeServerSynced);

            // Waits for all three first, so the checks below inspect finished tasks. A failed log
            // fetch still lets the other two requests complete before the method returns.
            await Task.WhenAll(new[] { diveLogMetaTask, detailsMetaTask, deletesMetaTask }).ConfigureAwait(false);

            GetSyncV3MetadataResult cloudDiveLogSyncMetaResult = await diveLogMetaTask.ConfigureAwait(false);
            // Status 1 marks the dive log metadata fetch. The checks run in the fixed order logs,
            // details, deletes, so the first failing fetch sets the reported code.
            result = ProcessResultOnMetaDataResultError(dataService, cloudDiveLogSyncMetaResult, result, 1);
            if (result.StatusCode > 0)
            {
                // An early return here leaves the progress relay unsubscribed, because it is
                // attached only below. The helper has already put temp_store back to 0.
                return result;
            }
            
            GetSyncV3MetadataResult cloudDiveLogDetailsSyncMetaResult = await detailsMetaTask.ConfigureAwait(false);
            // Status 2 marks the details metadata fetch.
            result = ProcessResultOnMetaDataResultError(dataService, cloudDiveLogDetailsSyncMetaResult, result, 2);
            if (result.StatusCode > 0)
            {
                return result;
            }
            
            GetSyncV3MetadataResult cloudDeleteSyncMetaResult = await deletesMetaTask.ConfigureAwait(false);
            // Status 3 marks the delete metadata fetch.
            result = ProcessResultOnMetaDataResultError(dataService, cloudDeleteSyncMetaResult, result, 3);
            if (result.StatusCode > 0)
            {
                return result;
            }

            // One delegate instance is kept so the exact same handler can be removed from both
            // services at the end. Their progress is mapped into whichever stage the context is in
            // when they report.
            EventHandler<ProgressEvent> progressRelay = (sender, progressEvent) => CloudAndDataServiceProgressRelay(context, sender, progressEvent);
            dataService.Progress += progressRelay;
            cloudService.Progress += progressRelay;

            // These dictionaries merge local and cloud metadata into one entry per id. The diff
            // below treats that merged entry as the global state.
            Dictionary<long, SyncV3Metadata> globalLogMetas = GlobalSyncMetaListFactory.AssembleGlobalDictionary(localDiveLogSyncMeta, cloudDiveLogSyncMetaResult.SyncV3Metadata);
            Dictionary<long, SyncV3Metadata> globalDetailMetas = GlobalSyncMetaListFactory.AssembleGlobalDictionary(localDiveLogDetailsSyncMeta, cloudDiveLogDetailsSyncMetaResult.SyncV3Metadata);
            Dictionary<long, SyncV3Metadata> globalDeleteMetas = GlobalSyncMetaListFactory.AssembleGlobalDictionary(localDeletesSyncMeta, cloudDeleteSyncMetaResult.SyncV3Metadata);
            // The union of ids across all three global dictionaries. The diffs below walk these
            // keys, so an id known only from a delete still gets checked.
            Dictionary<long, bool> allGlobalMetadataIds = GlobalSyncMetaListFactory.GetUniqueGlobalIds(globalLogMetas, globalDetailMetas, globalDeleteMetas);
            
            
            // The first diff compares global state with local metadata, so its outputs are the
            // entries where local data is behind: dive logs and details to download and deletes to
            // apply locally.
            DiffGlobalMetadata(
                allGlobalMetadataIds, 
                globalLogMetas, 
                globalDetailMetas, 
                globalDeleteMetas, 
                localDiveLogSyncMeta, 
                localDiveLogDetailsSyncMeta, 
                localDeletesSyncMeta,
                out List<SyncV3Metadata> globalLogUpdates, 
                out List<SyncV3Metadata> globalDetailUpdates, 
                out List<SyncV3Metadata> globalDeleteUpdates);

            // Deletes skip the download list and go straight to the insert-and-update resource,
            // because applying them needs only the metadata.
            context.ToDownloadResource.DetailsMetas = globalDetailUpdates;
            context.ToInsertAndUpdateResource.DeletesMetas = globalDeleteUpdates;
            context.ToDownloadResource.DiveLogMetas = globalLogUpdates;

            List<SyncV3Metadata> cloudLogs = cloudDiveLogSyncMetaResult.SyncV3Metadata;
            List<SyncV3Metadata> cloudDetails = cloudDiveLogDetailsSyncMetaResult.SyncV3Metadata;
            List<SyncV3Metadata> cloudDeletes = cloudDeleteSyncMetaResult.SyncV3Metadata;
            

            // The second diff compares the same global state with the cloud lists, so its outputs
            // are the entries where the cloud is behind and which must be uploaded from local
            // data.
            DiffGlobalMetadata(allGlobalMetadataIds, 
                globalLogMetas, 
                globalDetailMetas, 
                globalDeleteMetas, 
                cloudLogs, 
                cloudDetails, 
                cloudDeletes,
                out List<SyncV3Metadata> diveLogsToUpload, 
                out List<SyncV3Metadata> detailsToUpload, 
                out List<SyncV3Metadata> deletesToUpload);
            
            context.ToUploadResource.DiveLogMetas = diveLogsToUpload;
            context.ToUploadResource.DetailsMetas = detailsToUpload;
            context.ToUploadResource.DeletesMetas = deletesToUpload;

            // Empty lists stand in for the report when the local phase is skipped, so callers can
            // read the changed lists without null checks.
            LocalSyncV3Report localChangeReport = new LocalSyncV3Report
            {
                DiveLogsChanged = new List<SyncV3Metadata>(),
                DetailsChanged = new List<SyncV3Metadata>(),
                DeletesChanged = new List<SyncV3Metadata>()
            };

            // The local phase runs if anything must be downloaded or deleted locally. Details
            // alone are enough to trigger it.
            if (context.ToDownloadResource.DiveLogMetas.Count > 0 ||
                context.ToDownloadResource.DetailsMetas.Count > 0 ||
                context.ToInsertAndUpdateResource.DeletesMetas.Count > 0)
            {
                Log("Can't skip Writing local changes");
                // Any failure inside AlterLocal comes back in the report rather than as an
                // exception, and the cloud phase below still runs.
                localChangeReport = await AlterLocal(context).ConfigureAwait(false);
            }
            RemoteSyncV3Report remoteChangeReport = new RemoteSyncV3Report
            {
                DiveLogsChanged = new List<SyncV3Metadata>(),
                DetailsChanged = new List<SyncV3Metadata>(),
                DeletesChanged = new List<SyncV3Metadata>()
            };
            
            Log("V4Sync proceed to AlterCloud work");
            
            // Upload runs only if the cloud diff found something. The sync tokens returned with
            // the cloud metadata are passed along with the upload.
            if (diveLogsToUpload.Count > 0 ||
                detailsToUpload.Count > 0 ||
                deletesToUpload.Count > 0)
            {
                Log("Can't skip Writing cloud changes");
                remoteChangeReport = await AlterCloud(context, cloudDiveLogSyncMetaResult.Token, cloudDiveLogDetailsSyncMetaResult.Token, cloudDeleteSyncMetaResult.Token).ConfigureAwait(false);
            }

            //Set this to stop polling the progress
            context.ProgressProviderState = ProgressProviderState.FINISHED;
            // With the state set to FINISHED, NotifyProgress ignores the fraction and reports 100.
            NotifyProgress(context, 1f, 1f, "V3Sync:Finishing");

            // We are finished, restore the temp store setting
            dataService.SetOption("temp_store", 0);

            result.LocalChangeReport = localChangeReport;
            result.RemoteChangeReport = remoteChangeReport;

            // Transitory hack for status code until this gets better rewritten 
            if (result.GetSyncFailureReasons().Any())
            {
                result.SyncFailReason = result.GetSyncFailureReasons().First();
                result.StatusCode = result.GetFailureStatusCode(result.StatusCode);
            }

            // Orphan culling runs after the reports are set. A SystemException is only logged and
            // does not change the returned status.
            try
            {
                dataService.CullOrphanedMetadata();
            }
            catch (SystemException e)
            {
                Log($"CullOrphanedMetadata Fail: {e}");
            }
            
            
            
            // Detaching both services' progress events ends relaying for this run. A later run
            // attaches its own delegate.
            dataService.Progress -= progressRelay;
            cloudService.Progress -= progressRelay;

            return result;
        }

        /// <summary>
        /// Returns the same result object, changed in place when the cloud call reported an error
        /// code above 0: temp_store goes back to 0, the status becomes resultStatus, and the
        /// failure reason takes the cloud code and message. With error code 0 the result is
        /// returned untouched.
        /// </summary>
        private static SyncV3Result ProcessResultOnMetaDataResultError(ISyncDataService dataService, GetSyncV3MetadataResult metadataResult, SyncV3Result result, int resultStatus)
        {
            if (metadataResult.ErrorCode > 0)
            {
                dataService.SetOption("temp_store", 0);
                result.StatusCode = resultStatus;
                result.SyncFailReason = new SyncFailureReason
                {
                    Code = metadataResult.ErrorCode,
                    DeveloperMessage = metadataResult.FailureMessage
                };
                return result;
            }

            return result;
        }

        public static void DiscreetTaskComputePlan(SyncProcessContext context)
        {
        }

        /// <summary>
        /// Builds three lists from the union of ids by checking each id's delete first. An id
        /// planned for delete never also goes into the log or details list. Otherwise the log and
        /// the details are judged separately, so one id can end up in both. Which side the lists
        /// are for depends only on the three comparison lists passed in: local lists find what to
        /// pull down, cloud lists find what to push up.
        /// </summary>
        public static void DiffGlobalMetadata(
            Dictionary<long, bool> allGlobalMetadataIds, 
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
            /* 
             * If any global meta has a delete token, we run the delete path, handling any changes to dives
             * There should not be a case here where dive meta is newer than delete.
             */
            deletesToUpdate = new List<SyncV3Metadata>();
            diveLogsToUpdate = new List<SyncV3Metadata>();
            detailsToUpdate = new List<SyncV3Metadata>();
            // Each id comes from the union of the three global dictionaries, but the helpers check
            // for the key themselves, so an id missing from one dictionary just yields false for
            // that kind.
            foreach (long idKey in allGlobalMetadataIds.Keys)
            {
                bool needsDelete = NeedToDelete(idKey, globalLogMetas, globalDetailMetas, globalDeleteMetas, deletesMetas);
                if (needsDelete)
                {
                    // Safe to index because NeedToDelete returns false when the id has no global
                    // delete entry.
                    deletesToUpdate.Add(globalDeleteMetas[idKey]);
                }
                else
                {
                    // The log and details checks share the global delete dictionary, so a delete
                    // at least as new as the record suppresses the update even when that delete is
                    // not itself applied.
                    if (NeedToUpdate(idKey, globalLogMetas, globalDeleteMetas, diveLogMetas))
                    {
                        diveLogsToUpdate.Add(globalLogMetas[idKey]);
                    }

                    if (NeedToUpdate(idKey, globalDetailMetas, globalDeleteMetas, detailsMetas))
                    {
                        detailsToUpdate.Add(globalDetailMetas[idKey]);
                    }
                }
            }
        }

        // This should have a similar counterpart with looking for changes vs the cloud.
        public static bool NeedToUpdate(long idKey, 
            Dictionary<long, SyncV3Metadata> globalMetas, 
            Dictionary<long, SyncV3Metadata> globalDeleteMetas, 
            List<SyncV3Metadata> localDiveLogSyncMeta)
        {
            // An id with no global entry of this kind has nothing to update.
            if (!globalMetas.ContainsKey(idKey))
            {
                return false; // What needs updating if it doesn't exist
            }

            SyncV3Metadata globalMeta = globalMetas[idKey];
            
            // If the global time for an existent dive is subject to deletion, no update is required.
            if (globalDeleteMetas.ContainsKey(idKey) && globalDeleteMetas[idKey].LastModifiedServerTime >= globalMeta.LastModifiedServerTime)
            {
                return false; 
            }

            // If there is no local meta, globally we need it
            // This can be the case when we insert a dive that has had 0 deletes and 0 updates
            // Dive 2 
            // localMeta is missing this dive
            // globalMeta is <v1>
            // globalMeta (global) is newerthan <localMeta (local)> || <localMeta (local) does not exist>
            //
            // In this case, we can't determine realtive time, so we run as though the global meta is newer e.g. dive 2,  v1
            SyncV3Metadata localMeta = localDiveLogSyncMeta.Find(metadata => metadata.Id == idKey);
            // With no comparison entry the record counts as behind and is included. This is how a
            // brand-new record gets picked up.
            if (localMeta == null)
            {
                return true;
            }
            
            // if not (globaldoesnotexist || localdoesnotexist)
            // then globaldoesexist && localdoesexist // This doesn't actually help the dive not showing up for long, but
            // It does help with the change between localdoesnotexist back to localdoesexist outside of the same run
            // globaldoesexist && localdoesexist && compare timestamps
            return (localMeta.LastModifiedServerTime < globalMeta.LastModifiedServerTime);
        }

        // This should have a similar counterpart with looking for changes vs the cloud.
        public static bool NeedToDelete(long idKey, 
            Dictionary<long, SyncV3Metadata> globalLogMetas, 
            Dictionary<long, SyncV3Metadata> globalDetailMetas, 
            Dictionary<long, SyncV3Metadata> globalDeleteMetas, 
            List<SyncV3Metadata> localDeletesSyncMeta)
        {
            // Only ids with a global delete entry can be deleted.
            if (!globalDeleteMetas.ContainsKey(idKey))
            {
                return false; // What needs updating if it doesn't exist
            }
            
            SyncV3Metadata globalMeta = globalDeleteMetas[idKey];

            // Here we winnow down what needs to be deleted: 
            // If there is no cloud update for the resource, we are safe to remove the resource locally.  
            

            SyncV3Metadata globalLogMeta = globalLogMetas.ContainsKey(idKey) ? globalLogMetas[idKey] : null;
                
            // A missing details entry becomes a null DateTime. Lifted comparisons with null are
            // false, so the check below then never blocks the delete.
            DateTime? detailsLastModifiedServerTime = globalDetailMetas.ContainsKey(idKey) ? globalDetailMetas[idKey].LastModifiedServerTime : (DateTime?)null;

            // A details change strictly newer than the delete keeps the record. Equal times let
            // the delete go ahead, which matches the >= rule in NeedToUpdate.
            if (detailsLastModifiedServerTime > globalMeta?.LastModifiedServerTime)
            {
                return false; // Not safe to remove
            }

            // The same guard for the dive log. A missing log gives null, so the comparison is
            // false. Example: delete at T5 and log at T7 returns false, and the id falls through
            // to the update checks.
            if (globalLogMeta?.LastModifiedServerTime > globalMeta.LastModifiedServerTime)
            {
                return false; // Not safe to remove
            }
            
            // So if we get here, we have to consider that this is a deletion, and we aren't sure whether
            // someone has updated while we were offline

            SyncV3Metadata localMeta = localDeletesSyncMeta.Find(metadata => metadata.Id == idKey);
            // Example: delete at T5 with nothing newer and no comparison delete entry gives true.
            // A comparison entry at T5 gives false, because T5 < T5 fails.
            if (localMeta == null)
            {
                return true; // There was no local deletion, and no more recent global updates to sync, so we need to run the deletion.
            }

            // The delete is needed only when the comparison side's delete is strictly older than
            // the global one.
            return (localMeta.LastModifiedServerTime < globalMeta.LastModifiedServerTime);
        }

        /// <summary>
        /// Downloads the planned logs and details, retries unprocessed ids, pairs metas with logs,
        /// and then writes in the fixed order logs, details cache, details store, deletes. Each
        /// writer returns null on success or a failure report, and the first report ends the phase,
        /// so later writes do not run. On success the report lists the applied log metas, every
        /// planned details meta and the applied deletes.
        /// </summary>
        private async Task<LocalSyncV3Report> AlterLocal(SyncProcessContext context)
        {
            ISyncCloudService cloudService = context.CloudService;
            List<SyncV3Metadata> diveLogsToDownload = context.ToDownloadResource.DiveLogMetas;
            
            context.ProgressProviderState = ProgressProviderState.DOWNLOAD_DATA;
            NotifyProgress(context, 0, 1, "CloudSyncable:Receive:");
            // Both downloads run at the same time, keyed by the ids from the planned metadata.
            Task<GetDiveLogsByIdsResult> retrieveDiveLogsTask = cloudService.GetDiveLogsByIdsAsync(diveLogsToDownload.Select(metadata => metadata.Id).ToList());
            Task<GetDiveLogDetailsByIdsResult> retrieveDetailsTask = cloudService.GetDiveLogDetailsByIdsAsync(context.ToDownloadResource.DetailsMetas.Select(metadata => metadata.Id).ToList());
            
            await Task.WhenAll(retrieveDiveLogsTask, retrieveDetailsTask).ConfigureAwait(false);

            SyncFailureReason retrieveDiveLogFailure = null;
            SyncFailureReason retrieveDetailsFailure = null;

            // If one fails, return the failure report, because we can't afford a scenario where one has been updated over the other.
            GetDiveLogsByIdsResult retrieveDiveLogsResult = await retrieveDiveLogsTask.ConfigureAwait(false);

            // Failures from both downloads are collected before deciding, so one report can carry
            // both reasons.
            if (retrieveDiveLogsResult.ErrorCode > 0)
            {
                retrieveDiveLogFailure = new SyncFailureReason
                {
                    Code = retrieveDiveLogsResult.ErrorCode,
                    DeveloperMessage = retrieveDiveLogsResult.FailureMessage
                };
            }

            GetDiveLogDetailsByIdsResult retrieveDetailsResult = await retrieveDetailsTask.ConfigureAwait(false);
            if (retrieveDetailsResult.ErrorCode > 0)
            {
                retrieveDetailsFailure = new SyncFailureReason
                {
                    Code = retrieveDetailsResult.ErrorCode,
                    DeveloperMessage = retrieveDetailsResult.FailureMessage
                };
            }

            // If either download failed, nothing is written: the report holds only failure reasons
            // and its changed lists stay null.
            if (retrieveDiveLogFailure != null || retrieveDetailsFailure != null)
            {
                return new LocalSyncV3Report
                {
                    DiveLogFailureReason = retrieveDiveLogFailure,
                    DetailsFailureReason = retrieveDetailsFailure
                };
            }

            // The first response's UnprocessedIds are retried in rounds of up to
            // MAX_SECOND_PASS_RETRIES. Only an error code stops the phase here; ids still
            // unprocessed after the last round are simply not among the retrieved dives.
            GetDiveLogsByIdsResult secondPassResult = await PerformSecondPassGetDiveLogsByIds(retrieveDiveLogsResult.UnprocessedIds, cloudService).ConfigureAwait(false);
            
            
            // A second-pass error is reported as a dive log failure, and details are not fetched
            // again.
            if (secondPassResult.ErrorCode > 0)
            {
                return new LocalSyncV3Report
                {
                    DiveLogFailureReason = new SyncFailureReason
                    {
                        Code = secondPassResult.ErrorCode,
                        DeveloperMessage = secondPassResult.FailureMessage
                    }
                };
            }

            List<DiveLog> retrievedDives = new List<DiveLog>();
            retrievedDives.AddRange(secondPassResult.DiveLogs);
            // Result can be read without blocking because this task was awaited above.
            retrievedDives.AddRange(retrieveDiveLogsTask.Result.DiveLogs);

            // The details second pass is judged by leftover ids rather than by error code: any id
            // still unprocessed ends the phase with a details failure built from the pass's code
            // and message.
            GetDiveLogDetailsByIdsResult secondDetailsPassResult = await PerformSecondPassGetDiveLogDetailsByIds(retrieveDetailsResult.UnprocessedIds, cloudService).ConfigureAwait(false);
            
            if (secondDetailsPassResult.UnprocessedIds.Count > 0)
            {
                return new LocalSyncV3Report
                {
                    DetailsFailureReason = new SyncFailureReason
                    {
                        Code = secondDetailsPassResult.ErrorCode,
                        DeveloperMessage = secondDetailsPassResult.FailureMessage
                    }
                };
            }
            
            // A fresh list each run, so details from an earlier run held in the context are not
            // reused by the writers below.
            context.RetrievedCloudResource.Details = new List<DiveLogDetails>();
            context.RetrievedCloudResource.Details.AddRange(secondDetailsPassResult.DiveLogDetails);
            context.RetrievedCloudResource.Details.AddRange(retrieveDetailsTask.Result.DiveLogDetails);

            // Cull a corrupted dive meta group
            // This might be disableable if the second pass resolves it
            List<SyncV3Metadata> safeDivesToDownload = CullMetaWithMissingDiveLogs(diveLogsToDownload, retrievedDives.Select(x => x.DiveID).ToList());
            List<DiveLog> safeDives = CullDiveLogsWithMissingMeta(retrievedDives, safeDivesToDownload.Select(metadata => metadata.Id).ToList());

            if (diveLogsToDownload.Count != safeDivesToDownload.Count)
            {
                LogManager.Trace($"Warning, only inserting {safeDivesToDownload.Count} of {diveLogsToDownload.Count} metas (indicates missing dive logs)");
            }
            
            if (retrievedDives.Count != safeDivesToDownload.Count)
            {
                LogManager.Trace($"Warning, only inserting {safeDives.Count} of {retrievedDives.Count} divelogs (indicates missing metas)");
            }
            
            // The culled lists replace the planned ones, so the insert step and the final report
            // see only paired entries.
            context.ToInsertAndUpdateResource.DiveLogMetas = safeDivesToDownload;
            context.ToInsertAndUpdateResource.DiveLogs = safeDives;

            Log("Update Insert dives");
            // Logs are written before details because the details cache step keeps only details
            // whose dive log is already in the cache.
            LocalSyncV3Report writeDtosReport = AlterLocalWriteInsertLogs(context);
            if (writeDtosReport != null) { return writeDtosReport; }
            Log("Update Details");
            LocalSyncV3Report setDetailsReport = AlterLocalWriteUpdateDetails(context);
            if (setDetailsReport != null) { return setDetailsReport; }
            Log("Update Set Details");
            LocalSyncV3Report updateReport = AlterLocalWriteUpdateDetailsSetDiveLogDetails(context);
            if (updateReport != null) { return updateReport; }
            Log("Update Deletes");
            // Deletes are applied last, so a dive inserted or updated in this run and also deleted
            // is removed from the cache in the end.
            LocalSyncV3Report deleteReport = AlterLocalWriteDeletes(context);
            if (deleteReport != null) { return deleteReport; }
            Log("AlterLocal: complete");
            return new LocalSyncV3Report
            {
                DiveLogsChanged = context.ToInsertAndUpdateResource.DiveLogMetas,
                DetailsChanged = context.ToDownloadResource.DetailsMetas,
                DeletesChanged = context.ToInsertAndUpdateResource.DeletesMetas
            };
        }

        /// <summary>
        /// Writes the downloaded dive logs to the local cache with their server times, and returns
        /// null on success or when there is nothing to write. An SQLite error and any other
        /// exception each become a dive log failure report instead of propagating.
        /// </summary>
        private LocalSyncV3Report AlterLocalWriteInsertLogs(SyncProcessContext context)
        {
            ILocalCache localCache = context.LocalCache;
            List<SyncV3Metadata> diveLogMetasToSync = context.ToInsertAndUpdateResource.DiveLogMetas;
            List<DiveLog> diveLogs = context.ToInsertAndUpdateResource.DiveLogs;
            List<DiveLogDetails> detailsToInsert = context.RetrievedCloudResource.Details;

            context.ProgressProviderState = ProgressProviderState.WRITE_LOGS;
            NotifyProgress(context, 0, 1, "DataService");
            
            try
            {
                if (diveLogMetasToSync.Count > 0 || diveLogs.Count > 0)
                {
                    Log($"diveLogsToInsert[{diveLogs.Count}]");
                    // Metas are sorted by Id and dives by DiveID so the time list and the dive
                    // list line up by position. This relies on the cull in AlterLocal, which
                    // leaves both lists with matching ids.
                    IOrderedEnumerable<SyncV3Metadata> sortedMetas = diveLogMetasToSync.OrderBy(x => x.Id);
                    List<DateTime> dateTimes = sortedMetas.Select(x => x.LastModifiedServerTime).ToList();

                    List<DiveLog> sortedDives = diveLogs.OrderBy(x => x.DiveID).ToList();

                    // Marks each synced dive id dirty before writing, so the ids are recorded even
                    // if the cache write then throws.
                    context.DirtyDiveIds.AddRange(sortedMetas.Select(x=>x.Id));

                    Log("AlterLocalWriteInsertLogs proceeding to localCache.CacheServiceAddOrUpdate");
                    // The callback routes the cache's progress through NotifyProgress in the
                    // WRITE_LOGS stage, which maps to 25 to 50 overall.
                    localCache.CacheServiceAddOrUpdate(sortedDives, dateTimes, (numerator, denominator) => NotifyProgress(context, numerator, denominator, "DataService"));
                    Log("AlterLocalWriteInsertLogs complete success");
                }
            }
            catch (SQLite4Unity3d.SQLiteException e)
            {
                return new LocalSyncV3Report
                {
                    DiveLogFailureReason = CloudSyncFailureReasons.SQLError(e)
                };
            }
            catch (Exception e)
            {
                return new LocalSyncV3Report
                {
                    DiveLogFailureReason = CloudSyncFailureReasons.ExceptionError(e)
                };
            }

            return null;
        }

        /// <summary>
        /// Updates cached dive details for dives already in the local cache, pairing each with its
        /// server time from the planned details metadata. It returns null on success and a dive log
        /// failure report on any exception.
        /// </summary>
        private LocalSyncV3Report AlterLocalWriteUpdateDetails(SyncProcessContext context)
        {
            ILocalCache localCache = context.LocalCache;
            IDataService dataService = context.DataService;
            List<DiveLogDetails> detailsToCache = context.RetrievedCloudResource.Details;
            List<SyncV3Metadata> detailsToDownload = context.ToDownloadResource.DetailsMetas;

            context.ProgressProviderState = ProgressProviderState.WRITE_DETAILS;
            NotifyProgress(context, 0, 1, "CacheUpdate");

            try
            {
                Log($"RetrievedDetailCount[{detailsToCache.Count}]");
                Log($"DetailsToDownload Count[{detailsToDownload.Count}]");

                // Keeps only details whose dive the cache already holds, sorted by DiveID.
                // Example: details for dives 7 and 3 with only dive 3 cached leave [3].
                List<DiveLogDetails> cacheUpdateDetails =
                    detailsToCache.Where(detail => localCache.GetDiveLog(detail.DiveID) != null).OrderBy(detail => detail.DiveID).ToList();

                // Times come from the planned metas whose id matches a kept detail, sorted by Id,
                // so they line up by position with the sorted details. With dive 3 kept, the list
                // holds the time of meta 3.
                List<DateTime> detailTimes =
                    detailsToDownload.Where(meta => cacheUpdateDetails.Exists(detail => detail.DiveID.Equals(meta.Id)))
                        .OrderBy(x => x.Id)
                        .Select(x => x.LastModifiedServerTime).ToList();
                

                // This is the key record for when they weren't in sync locally (e.g. dive insert first pass 1)
                // If we didn't know about this and there were no updates on the profile, we would keep it out of sync persistently.
                List<long> sortedIds = cacheUpdateDetails.Select(x => x.DiveID).ToList();

                // Marks the updated dive ids dirty.
                context.DirtyDiveIds.AddRange(sortedIds);
                
                Log("V4Sync.AlterLocalWriteUpdateDetails: Proceeding to localCache.CacheServiceUpdateDiveLogDetails");
                // Progress from the cache maps into the WRITE_DETAILS stage, 50 to 75 overall.
                localCache.CacheServiceUpdateDiveLogDetails(cacheUpdateDetails, detailTimes, (numerator, denominator) => NotifyProgress(context, numerator, denominator, "CacheUpdate"));
            }
            catch (SQLite4Unity3d.SQLiteException e)
            {
                return new LocalSyncV3Report
                {
                    DiveLogFailureReason = CloudSyncFailureReasons.SQLError(e)
                };
            }
            catch (Exception e)
            {
                return new LocalSyncV3Report
                {
                    DiveLogFailureReason = CloudSyncFailureReasons.ExceptionError(e)
                };
            }

            Log("AlterLocalWriteUpdateDetails complete");
            return null;
        }

        /// <summary>
        /// Writes all retrieved details and their planned metadata to the data service, skipping
        /// the call when either list is empty. Both the write and skip paths return null, and
        /// exceptions become a dive log failure report.
        /// </summary>
        private LocalSyncV3Report AlterLocalWriteUpdateDetailsSetDiveLogDetails(SyncProcessContext context)
        {
            Log("V4Sync.AlterLocalWriteUpdateDetailsSetDiveLogDetails");
            IDataService dataService = context.DataService;
            List<DiveLogDetails> detailsToCache = context.RetrievedCloudResource.Details;
            List<SyncV3Metadata> detailsToCacheMeta = context.ToDownloadResource.DetailsMetas;

            // Unlike the cache step before it, no filter on cached dives applies here, so details
            // for dives not in the cache are still stored.
            if (detailsToCache.Count > 0 && detailsToCacheMeta.Count > 0)
            {
                try
                {
                    // Receives the full planned details meta list, including ids whose details did
                    // not arrive.
                    dataService.SetDiveLogDetails(detailsToCacheMeta, detailsToCache);
                }
                catch (SQLite4Unity3d.SQLiteException e)
                {
                    return new LocalSyncV3Report
                    {
                        DiveLogFailureReason = CloudSyncFailureReasons.SQLError(e)
                    };
                }
                catch (Exception e)
                {
                    return new LocalSyncV3Report
                    {
                        DiveLogFailureReason = CloudSyncFailureReasons.ExceptionError(e)
                    };
                }
            }
            else
            {
                Log("AlterLocalWriteUpdateDetailsSetDiveLogDetails complete no update");
                return null;
            }
            
            Log("AlterLocalWriteUpdateDetailsSetDiveLogDetails complete");
            return null;
        }

        /// <summary>
        /// Applies the planned deletes to the data service, then removes those ids from the local
        /// cache and marks them dirty. It runs even when the list is empty and returns null on
        /// success.
        /// </summary>
        private static LocalSyncV3Report AlterLocalWriteDeletes(SyncProcessContext context)
        {
            ILocalCache localCache = context.LocalCache;
            IDataService dataService = context.DataService;
            List<SyncV3Metadata> deletesToDelete = context.ToInsertAndUpdateResource.DeletesMetas;

            LogManager.Trace($"V4Sync.AlterLocalWriteDeletes: Deletes to handle {deletesToDelete.Count}");
            try
            {
                // The data service is updated before the cache, so if SetDeletes throws, the cache
                // still holds the dives and no ids are marked dirty.
                dataService.SetDeletes(deletesToDelete);
                List<long> deletedIds = deletesToDelete.Select(meta => meta.Id).ToList();
                localCache.RemoveFromCache(deletedIds);
                context.DirtyDiveIds.AddRange(deletedIds); // account for a situation where we get a delete after an update and miss the dirty indicator.
            }
            catch (SQLite4Unity3d.SQLiteException e)
            {
                // An SQLite error here is reported as a delete failure.
                return new LocalSyncV3Report
                {
                    DeletesFailureReason = CloudSyncFailureReasons.SQLError(e)
                };
            }
            catch (Exception e)
            {
                return new LocalSyncV3Report
                {
                    DiveLogFailureReason = CloudSyncFailureReasons.ExceptionError(e)
                };
            }

            return null;
        }


        /// <summary>
        /// Refetches details for ids the first request could not process. The ids arrive as strings
        /// and are parsed with long.Parse for each call. Each round replaces the unprocessed list
        /// with the cloud's new one and adds only successful rounds' details, so the loop ends on
        /// an error code, on no ids left, or after MAX_SECOND_PASS_RETRIES rounds.
        /// </summary>
        private static async Task<GetDiveLogDetailsByIdsResult> PerformSecondPassGetDiveLogDetailsByIds(List<string> unprocessedIds, ISyncCloudService cloudService)
        {
            int maxTries = MAX_SECOND_PASS_RETRIES;
            GetDiveLogDetailsByIdsResult result = new GetDiveLogDetailsByIdsResult
            {
                DiveLogDetails = new List<DiveLogDetails>(),
                UnprocessedIds = unprocessedIds,
                ErrorCode = 0
            };

            LogManager.Trace($"unprocessed details:{result.UnprocessedIds.Count}", LogManager.LOGLEVEL.WARNING);
            // With an empty list the loop body never runs, and the result has no details, no
            // leftover ids and error code 0.
            while (result.ErrorCode == 0 && maxTries > 0 && result.UnprocessedIds.Count > 0)
            {
                 maxTries--;
                 GetDiveLogDetailsByIdsResult secondPassResult = await cloudService.GetDiveLogDetailsByIdsAsync(result.UnprocessedIds.Select(long.Parse).ToList()).ConfigureAwait(false);
                 result.ErrorCode = secondPassResult.ErrorCode;
                 result.FailureMessage = secondPassResult.FailureMessage;
                 // Replaced rather than merged, so the caller sees only ids left after the last
                 // attempted round.
                 result.UnprocessedIds = secondPassResult.UnprocessedIds;
                 if (result.ErrorCode == 0)
                 {
                     result.DiveLogDetails.AddRange(secondPassResult.DiveLogDetails);
                 }
            }

            return result;
        }
        
        /// <summary>
        /// Same retry loop as the details version, but for dive logs: it stops at the first error
        /// code, when no ids remain, or after MAX_SECOND_PASS_RETRIES calls, and returns the logs
        /// gathered from successful rounds.
        /// </summary>
        private static async Task<GetDiveLogsByIdsResult> PerformSecondPassGetDiveLogsByIds(List<string> unprocessedDiveLogIds, ISyncCloudService cloudService)
        {
            int maxTries = MAX_SECOND_PASS_RETRIES;
            GetDiveLogsByIdsResult result = new GetDiveLogsByIdsResult
            {
                DiveLogs = new List<DiveLog>(),
                UnprocessedIds = unprocessedDiveLogIds,
                ErrorCode = 0
            };
            LogManager.Trace($"unprocessedDiveLogIds: {result.UnprocessedIds.Count}", LogManager.LOGLEVEL.WARNING);
            while (result.ErrorCode == 0 && maxTries > 0 && result.UnprocessedIds.Count > 0)
            {
                maxTries--;
                LogManager.Trace($"Warning, there were {result.UnprocessedIds.Count} unprocessed diveLogs. Retrieving in second pass.",  LogManager.LOGLEVEL.WARNING);
                GetDiveLogsByIdsResult secondPassResult = await cloudService.GetDiveLogsByIdsAsync(result.UnprocessedIds.Select(long.Parse).ToList()).ConfigureAwait(false);
                result.ErrorCode = secondPassResult.ErrorCode;
                result.FailureMessage = secondPassResult.FailureMessage;
                // After the last round, ids the cloud still reports as unprocessed stay here.
                // AlterLocal ignores them, and their metas are culled because no dive arrived.
                result.UnprocessedIds = secondPassResult.UnprocessedIds;

                if (result.ErrorCode == 0)
                {
                    result.DiveLogs.AddRange(secondPassResult.DiveLogs);    
                }
            }

            return result;
        }

        /// <summary>
        /// Keeps the dives whose DiveID is in the given id list, in their original order, and logs
        /// each dropped id. List.Contains makes this a linear search per dive.
        /// </summary>
        private static List<DiveLog> CullDiveLogsWithMissingMeta(List<DiveLog> diveLogs, List<long> diveLogIds)
        {
            List<DiveLog> culledLogs = new List<DiveLog>();
            foreach (DiveLog diveLog in diveLogs)
            {
                if (diveLogIds.Contains(diveLog.DiveID))
                {
                    culledLogs.Add(diveLog);
                }
                else
                {
                    LogManager.Trace($"Warning, missing dlmeta {diveLog.DiveID}");
                }
            }

            return culledLogs;
        }

        /// <summary>
        /// Keeps the metas whose Id has a retrieved dive, in their original order, and logs each
        /// meta that has no dive.
        /// </summary>
        private static List<SyncV3Metadata> CullMetaWithMissingDiveLogs(List<SyncV3Metadata> metasList, List<long> diveLogIds)
        {
            List<SyncV3Metadata> culledMetas = new List<SyncV3Metadata>();
            foreach (SyncV3Metadata metadata in metasList)
            {
                if (diveLogIds.Contains(metadata.Id))
                {
                    culledMetas.Add(metadata);
                }
                else
                {
                    LogManager.Trace($"Warning, missing diveLog {metadata.Id}");
                }
            }

            return culledMetas;
        }

        /// <summary>
        /// Reads the records behind each planned upload from the local data service and sends logs,
        /// details and deletes to the cloud with the token for each kind. Failures are collected
        /// per kind into the report, and the changed lists always hold the planned metas, even for
        /// a kind that failed.
        /// </summary>
        private async Task<RemoteSyncV3Report> AlterCloud(SyncProcessContext context, string diveLogSyncToken, string detailsSyncToken, string deleteSyncToken)
        {
            ISyncCloudService cloudService = context.CloudService;
            IDataService dataService = context.DataService;
            List<SyncV3Metadata> diveLogsToUpload = context.ToUploadResource.DiveLogMetas;
            List<SyncV3Metadata> detailsToUpload = context.ToUploadResource.DetailsMetas;
            List<SyncV3Metadata> deletesToUpload = context.ToUploadResource.DeletesMetas;

            context.ProgressProviderState = ProgressProviderState.UPLOAD_DATA;
            NotifyProgress(context, 0, 1, "CloudSyncable:Send:");

            // Records are read locally by the ids in the upload metadata. Deletes need no stored
            // record, so each is built from its metadata, with the server time used as
            // DeletedAsOf.
            List<DiveLog> sendDiveLogs = dataService.GetDiveLogsByIds(diveLogsToUpload.Select(metadata =>metadata.Id).ToList());
            List<DiveLogDetails> sendDiveLogDetails = dataService.GetDiveLogDetailsByIds(detailsToUpload.Select(x=>x.Id).ToList());
            List<DeletedLogs> sendDeletedLogs = deletesToUpload.Select(x => new DeletedLogs {DiveID = x.Id, DeletedAsOf = x.LastModifiedServerTime}).ToList();
            NotifyProgress(context, 0.2f, 1f, "CloudSyncable:Send:");


            // Queue all three async tasks
            Task<SetDiveLogsResult> sendDivesTask = cloudService.SetDiveLogsAsync(diveLogSyncToken, diveLogsToUpload, sendDiveLogs);
            // All three uploads start here and run at the same time. The awaits below only choose
            // the order in which progress is reported.
            Task<SetDiveLogDetailsResult> sendDetailsTask = cloudService.SetDiveLogDetailsAsync(detailsSyncToken, detailsToUpload, sendDiveLogDetails);
            Task<SetDeletesResult> sendDeletesTask = cloudService.SetDeletesAsync(deleteSyncToken, deletesToUpload, sendDeletedLogs);

            NotifyProgress(context, 0.3f, 1f, "CloudSyncable:Send:");

            // Deletes are awaited first, then logs, then details, moving progress through 0.4, 0.5
            // and 0.6 of the UPLOAD_DATA stage.
            await Task.WhenAll(new[] { sendDeletesTask }).ConfigureAwait(false);
            NotifyProgress(context, 0.4f, 1f, "CloudSyncable:Send:");

            await Task.WhenAll(new[] { sendDivesTask }).ConfigureAwait(false);
            NotifyProgress(context, 0.5f, 1f, "CloudSyncable:Send:");

            await Task.WhenAll(new[] { sendDetailsTask }).ConfigureAwait(false);
            NotifyProgress(context, 0.6f, 1f, "CloudSyncable:Send:");

            // Each task is already complete, so these awaits just fetch the results and turn error
            // codes above 0 into failure reasons.
            SetDiveLogsResult diveLogsResult = await sendDivesTask.ConfigureAwait(false);

            SyncFailureReason diveLogsFailureReason = null;
            SyncFailureReason detailsFailureReason = null;
            SyncFailureReason deletesFailureReason = null;

            if (diveLogsResult.ErrorCode > 0)
            {
                diveLogsFailureReason = new SyncFailureReason
                {
                    Code = diveLogsResult.ErrorCode,
                    DeveloperMessage = diveLogsResult.FailureMessage
                };
            }

            SetDiveLogDetailsResult detailsResult = await sendDetailsTask.ConfigureAwait(false);
            if (detailsResult.ErrorCode > 0)
            {
                detailsFailureReason = new SyncFailureReason
                {
                    Code = detailsResult.ErrorCode,
                    DeveloperMessage = detailsResult.FailureMessage
                };
            }

            SetDeletesResult deletesResult = await sendDeletesTask.ConfigureAwait(false);
            if (deletesResult.ErrorCode > 0)
            {
                deletesFailureReason = new SyncFailureReason
                {
                    Code = deletesResult.ErrorCode,
                    DeveloperMessage = deletesResult.FailureMessage
                };
            }

            NotifyProgress(context, 1f, 1f, "CloudSyncable:Send:");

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
        /// Passes a service's progress into NotifyProgress, so it is scaled by whatever stage the
        /// context is in when the event arrives.
        /// </summary>
        private void CloudAndDataServiceProgressRelay(SyncProcessContext context, object sender, ProgressEvent e)
        {
            NotifyProgress(context, (int)e.numerator, (int)e.denominator, e.flavourtext);
        }

        /// <summary>
        /// Maps a fraction within the current stage to an overall figure out of 100. Each of the
        /// four stages from DOWNLOAD_DATA to UPLOAD_DATA gets a quarter. Example: WRITE_DETAILS at
        /// 3 of 4 gives 75 / 4 = 18.75, plus the 50 before it, so 68.75. The event is queued on
        /// EventProcessor with denominator 100.
        /// </summary>
        protected void NotifyProgress(SyncProcessContext context, float numerator, float denominator, string flavourtext)
        {
            
            float nStages = 4f;
            float totalProgressNumerator = 0;
            // One stage's share of the 100 total: the fraction times 100, divided across the four
            // stages.
            float stageProgress = (numerator * 100 / denominator) / nStages;

            switch (context.ProgressProviderState)
            {
                case ProgressProviderState.NOT_STARTED:
                // Before the download stage the overall figure stays 0 whatever the fraction.
                case ProgressProviderState.GATHER_METADATA:
                    break;
                case ProgressProviderState.DOWNLOAD_DATA:
                    totalProgressNumerator = stageProgress;
                    break;
                case ProgressProviderState.WRITE_LOGS:
                    totalProgressNumerator = 100 / nStages + stageProgress;
                    break;
                case ProgressProviderState.WRITE_DETAILS:
                    totalProgressNumerator = 200 / nStages + stageProgress;
                    break;
                case ProgressProviderState.UPLOAD_DATA:
                    totalProgressNumerator = 300 / nStages + stageProgress;
                    break;
                case ProgressProviderState.FINISHED:
                    totalProgressNumerator = 100;
                    break;
                default:
                    // An undefined state value throws before any event is queued.
                    throw new ArgumentOutOfRangeException();
            }

            // A negative figure is dropped rather than reported, which only happens when the
            // numerator or denominator passed in is negative.
            if (totalProgressNumerator < 0)
            {
                return;
            }

            // The figure and text are captured by the delegate, so the values sent are those
            // computed for this call.
            EventProcessor.instance.QueueEvent(
                delegate
                {
                    Progress?.Invoke(this, new ProgressEvent
                    {
                        numerator = totalProgressNumerator,
                        denominator = 100f,
                        flavourtext = flavourtext
                    });
                });
        }

        /// <summary>
        /// Stages in the order a run moves through them. NotifyProgress gives 0 for the first two,
        /// a quarter of the range to each of the next four, and 100 to FINISHED. WRITE_DETAILS also
        /// covers the details store and delete writes, which set no stage of their own.
        /// </summary>
        public enum ProgressProviderState
        {
            NOT_STARTED = 0,
            GATHER_METADATA,
            DOWNLOAD_DATA,
            WRITE_LOGS,
            WRITE_DETAILS,
            UPLOAD_DATA,
            FINISHED
        }
    }
}
