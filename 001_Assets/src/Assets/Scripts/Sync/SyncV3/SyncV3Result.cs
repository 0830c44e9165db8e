using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Persistence;

namespace Assets.Scripts.Sync.SyncV3
{
    /// <summary>
    /// The outcome of one sync run: 0, or the status of the first failure (1 to 3 a metadata
    /// fetch, LOCAL_CHANGE_FAILED a write on this device, REMOTE_CHANGE_FAILED an upload), with
    /// what changed on each side.
    /// </summary>
    public class SyncV3Result
    {
        public const int LOCAL_CHANGE_FAILED = 4;
        public const int REMOTE_CHANGE_FAILED = 5;

        public int StatusCode;
        public SyncFailureReason SyncFailReason;
        public LocalSyncV3Report LocalChangeReport;
        public RemoteSyncV3Report RemoteChangeReport;

        /// <summary>
        /// The failures the change reports hold, local ones first.
        /// </summary>
        public List<SyncFailureReason> GetSyncFailureReasons()
        {
            return LocalFailures().Concat(RemoteFailures()).ToList();
        }

        /// <summary>
        /// Keeps a status already set; else the status of the side that failed.
        /// </summary>
        public int GetFailureStatusCode(int statusCode)
        {
            if (statusCode > 0) return statusCode;
            if (LocalFailures().Any()) return LOCAL_CHANGE_FAILED;
            return RemoteFailures().Any() ? REMOTE_CHANGE_FAILED : statusCode;
        }

        private IEnumerable<SyncFailureReason> LocalFailures()
        {
            return LocalChangeReport == null ? Enumerable.Empty<SyncFailureReason>() :
                new[] { LocalChangeReport.DiveLogFailureReason, LocalChangeReport.DetailsFailureReason, LocalChangeReport.DeletesFailureReason }.Where(reason => reason != null);
        }

        private IEnumerable<SyncFailureReason> RemoteFailures()
        {
            return RemoteChangeReport == null ? Enumerable.Empty<SyncFailureReason>() :
                new[] { RemoteChangeReport.DiveLogFailureReason, RemoteChangeReport.DetailsFailureReason, RemoteChangeReport.DeletesFailureReason }.Where(reason => reason != null);
        }

        public override string ToString()
        {
            return "SyncV3Result " + StatusCode + " " + SyncFailReason;
        }
    }

    /// <summary>
    /// Failures of writing a sync's changes into the local store.
    /// </summary>
    public static class CloudSyncFailureReasons
    {
        public const int SQL_ERROR = 20;
        public const int EXCEPTION_ERROR = 21;

        public static SyncFailureReason SQLError(System.Exception exception)
        {
            return new SyncFailureReason { Code = SQL_ERROR, DeveloperMessage = exception.ToString(), UserMessage = "Your dives could not be saved on this device." };
        }

        public static SyncFailureReason ExceptionError(System.Exception exception)
        {
            return new SyncFailureReason { Code = EXCEPTION_ERROR, DeveloperMessage = exception.ToString(), UserMessage = "Your dives could not be synced." };
        }
    }
}
