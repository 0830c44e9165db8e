/*
 * Runs one sync pass between a local cache and a cloud service and reports each phase to
 * subscribers. Start launches a fire-and-forget chain: it stamps the start time and raises the
 * start event, then runs V4Sync and stores its result on the context. On failure it sets a fail
 * status. On a zero status code it invalidates the dirty dive ids in the local cache and reports
 * success. The SyncProcessContext carries the shared state (timings, phase, status message,
 * result, dirty ids and completion callback). V4Sync progress is forwarded to
 * OnCloudAndDataServiceProgress.
 */
using Assets.Scripts.Persistence;
using Assets.Scripts.Persistence.LocalCache;
using Assets.Scripts.Sync.SyncV3;
using Assets.Scripts.Sync.SyncV4;
using Assets.Scripts.UI.Helpers;
using System;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;

namespace Assets.Scripts.Sync.SyncV4
{

    public class SyncThreadController
    {
        /// <summary>
        /// Phase stored in the context's SyncState. This code sets Syncing before the sync call, Ui
        /// before cache invalidation, and Idle after a failure of status 1 or more or after
        /// success.
        /// </summary>
        public enum SyncThreadState
        {
            Idle,
            Syncing,
            DataUpdate,
            Ui
        }

        public const string SYNC_MESSAGE_FAIL = "FAILED";
        public const string SYNC_COMPLETE_SUCCESS = "SYNC_COMPLETE_SUCCESS";
        public const string ERROR_SYNC_FAIL = "ERROR_SYNC_FAIL";

        public Action<SyncProcessContext> OnSyncFlowStart;
        public Action<SyncProcessContext> OnSyncFlowSuccess;
        public Action<SyncProcessContext> OnSyncFlowError;
        public Action<SyncProcessContext> OnSyncFlowStateChange;
        public Action<ProgressEvent> OnCloudAndDataServiceProgress;

        private readonly V4Sync _sync;
        private readonly ILocalCache _localCache;
        private readonly ISyncCloudService _cloudService;

        public SyncThreadController(ISyncCloudService cloudService, ILocalCache localCache)
        {
            _localCache = localCache;
            _cloudService = cloudService;
            _sync = new V4Sync();
            // The subscription lasts as long as the controller, so progress reaches whoever is
            // attached to OnCloudAndDataServiceProgress at the moment each event fires.
            _sync.Progress += (sender, progressEvent) =>
            {
                OnCloudAndDataServiceProgress?.Invoke(progressEvent);
            };
        }

        /// <summary>
        /// Returns at once because MasterSyncProcess is async void, so the caller cannot await it
        /// or catch its exceptions. Callers learn the outcome only through the events and
        /// RunCompleteDelegate.
        /// </summary>
        public void Start(SyncProcessContext context)
        {
            MasterSyncProcess(context);
        }

        public void Stop(SyncProcessContext context)
        {
            LogManager.Trace("SyncThreadController.Stop: Not implemented ", LogManager.LOGLEVEL.ERROR);
        }

        //--------------------------------------

        private async void MasterSyncProcess(SyncProcessContext processContext)
        {
            // ConfigureAwait(false) lets the following code resume off Unity's main thread, so
            // each Unity-facing step is preceded by an end-of-frame wait.
            await DiscreetStartSyncFlow(processContext).ConfigureAwait(false);
            await DiscreetSyncTask(processContext).ConfigureAwait(false);
            // Any nonzero status takes this branch, including negative ones. Only codes of 1 or
            // more already received the detailed message and the Idle state in SyncThreadProcess,
            // and this line replaces that message with FAILED.
            if (processContext.SyncV3Result.StatusCode != 0) {
                processContext.ProcessMessageStatus = SYNC_MESSAGE_FAIL;
                // On failure the completion callback runs before the error event. On success it
                // runs after the success event.
                processContext.RunCompleteDelegate?.Invoke();
                // Only the frame wait and the error handlers are guarded. A throwing subscriber is
                // logged instead of escaping the async void method.
                try {
                    await new WaitForEndOfFrame();
                    OnSyncFlowError?.Invoke(processContext);
                } catch (Exception ex) {
                    LogManager.Trace($"SyncThreadController.SyncProcess: Error[{ex}]");
                }
            } else {
                await new WaitForEndOfFrame();
                await DiscreetTaskProcessUiUpdate(processContext).ConfigureAwait(false);
                await new WaitForEndOfFrame();
                await DiscreetTaskWrapupSuccess(processContext).ConfigureAwait(false);
            }
        }

        //--------------------------------------

        public async Task DiscreetStartSyncFlow(SyncProcessContext processContext)
        {
            processContext.EntireProcessTimeLog.Start = DateTime.UtcNow;
            OnSyncFlowStart?.Invoke(processContext);
        }

        //--------------------------------------

        public async Task DiscreetSyncTask(SyncProcessContext processContext)
        {
            await SyncThreadProcess(processContext).ConfigureAwait(false);
        }

        //--------------------------------------

        public async Task DiscreetTaskWrapupSuccess(SyncProcessContext processContext)
        {
            processContext.EntireProcessTimeLog.End = DateTime.UtcNow;

            // Idle is raised before the status changes, so state-change listeners still see the
            // previous ProcessMessageStatus.
            SetSyncState(processContext, SyncThreadState.Idle);
            processContext.ProcessMessageStatus = SYNC_COMPLETE_SUCCESS;

            OnSyncFlowSuccess?.Invoke(processContext);

            processContext.RunCompleteDelegate?.Invoke();
        }

        //--------------------------------------

        private async Task SyncThreadProcess(SyncProcessContext processContext)
        {
            SetSyncState(processContext, SyncThreadState.Syncing);
            processContext.SyncProcessTimeLog.Start = DateTime.UtcNow;

            // The result is kept on the context because MasterSyncProcess reads its StatusCode to
            // choose the failure or success path.
            processContext.SyncV3Result = await _sync.RunSyncProcess(processContext, _localCache, _cloudService, DateTime.MinValue, processContext.Credentials).ConfigureAwait(false);

            if (processContext.SyncV3Result.StatusCode >= 1)
            {
                processContext.ProcessMessageStatus = $"{ERROR_SYNC_FAIL}: {processContext.SyncV3Result.GetSyncFailureReasons()}";

                await new WaitForEndOfFrame();
                SetSyncState(processContext, SyncThreadState.Idle);
            }

            // The end time is recorded on both outcomes.
            processContext.SyncProcessTimeLog.End = DateTime.UtcNow;
        }
        
        //--------------------------------------------------

        //Most of this is not really Async, since none of this is IO bound, but needs to be called async so as to not block the main
        //Unity thread as a block using the main tools thread pool is done for the UI updating
        public async Task DiscreetTaskProcessUiUpdate(SyncProcessContext processContext)
        {
            await ProcessUIUpdateFromInvalidate(processContext, Settings.sortSetting);
        }

        //--------------------------------------

        private async Task ProcessUIUpdateFromInvalidate(SyncProcessContext processContext, Settings.SORT_SETTINGS sortSettings)
        {
            LogManager.Trace("SyncThreadController.ProcessUIUpdateFromInvalidate Start");

            processContext.UIProcessTimeLog.Start = DateTime.UtcNow;

            //send a copy of this list so that if anything else writes to it, we don't fail
            var uniqueIds = processContext.DirtyDiveIds.Distinct().ToList();

            processContext.DirtyDiveIds = uniqueIds;

            //Get this to the next frame
            await Awaiters.EndOfFrame;

            SetSyncState(processContext, SyncThreadState.Ui);
				
            LogManager.Trace($"SyncThreadController.ProcessUIUpdateFromInvalidate InvalidateDiveIds {uniqueIds.Count}");
            // The ids are marked as remote-origin changes, so cache listeners can tell them apart
            // from local edits.
            _localCache.InvalidateDiveIds(uniqueIds, InvalidateEvent<long>.ChangeSources.Remote);

            processContext.UIProcessTimeLog.End = DateTime.UtcNow;
        }
        
        //--------------------------------------------------

        private void SetSyncState(SyncProcessContext processContext, SyncThreadState state)
        {
            // Every phase change goes through here, so the state-change event fires once per
            // transition.
            processContext.SyncState = state;
            OnSyncFlowStateChange?.Invoke(processContext);
        }
        

    }
}
