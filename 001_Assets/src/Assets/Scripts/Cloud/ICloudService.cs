/*
 * Declares the cloud operations on dive logs: uploading logs, fetching them by ID, fetching
 * summaries changed since a given time, getting and putting dive details, deleting logs, and
 * reading the current cloud version. It also inherits the sync and progress-reporting contracts.
 * No call returns a value; each reports its outcome through a success callback or a failure
 * callback.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Cloud.JSON;
using Assets.Scripts.Sync.SyncV3;
using Assets.Scripts.UI.Helpers;

namespace Assets.Scripts.Cloud
{
    public interface ICloudService : ISyncCloudService, IProgressProvider
    {
        void PutDiveLogs(IEnumerable<DiveLog> diveLogs, Action<long> onSuccess, Action<long> onFailure);
        void GetDiveLogs(IEnumerable<long> diveLogIDs, Action<DiveLog> onSuccess, Action<long> onFailure);
        void GetDiveLogSummaries(DateTime since, Action<GetDiveLogSummariesResponse.Data> onSuccess, Action onFailure);
        void GetDiveDetails(List<string> diveIDs, Action<List<DiveLogDetails>> onSuccess, Action onFailure);
        void PutDiveDetails(IEnumerable<DiveLog> diveLogs, Action onSuccess, Action onFailure);
        void DeleteDiveLogs(IEnumerable<long> diveLogIDs, Action onSuccess, Action onFailure);
        void GetCurrentCloudVersion(Action<CloudService.VersionResponse> onSuccess, Action<CloudServiceFailureResponse> onFailure);
    }
}
