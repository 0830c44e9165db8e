using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Cloud;
using Assets.Scripts.Persistence.LocalCache;
using Assets.Scripts.Sync.SyncV3;

namespace Assets.Scripts.Sync.SyncV4
{
    /// <summary>
    /// One sync run of one user: who syncs, the stores it works on (the local cache with its
    /// active data service at the start, and the cloud), the state and timings the listeners read,
    /// the plan V4Sync works out and the result.
    /// </summary>
    public class SyncProcessContext
    {
        /// <summary>
        /// Metadata and items of one step of the plan; every list starts empty.
        /// </summary>
        public class SyncResource
        {
            public List<SyncV3Metadata> DiveLogMetas = new List<SyncV3Metadata>();
            public List<SyncV3Metadata> DetailsMetas = new List<SyncV3Metadata>();
            public List<SyncV3Metadata> DeletesMetas = new List<SyncV3Metadata>();
            public List<DiveLog> DiveLogs = new List<DiveLog>();
            public List<DiveLogDetails> Details = new List<DiveLogDetails>();
        }

        public readonly string UserName;
        public readonly ServiceCredentials Credentials;
        public readonly ILocalCache LocalCache;
        public readonly ISyncCloudService CloudService;
        public readonly IDataService DataService;

        public SyncThreadController.SyncThreadState SyncState;
        public V4Sync.ProgressProviderState ProgressProviderState;
        public SyncV3Result SyncV3Result = new SyncV3Result();
        public string ProcessMessageStatus;
        public Action RunCompleteDelegate;
        public List<long> DirtyDiveIds = new List<long>();

        public DateTimeLog EntireProcessTimeLog = new DateTimeLog { LogName = "EntireProcess" };
        public DateTimeLog SyncProcessTimeLog = new DateTimeLog { LogName = "SyncProcess" };
        public DateTimeLog UIProcessTimeLog = new DateTimeLog { LogName = "UIProcess" };

        public readonly SyncResource ToDownloadResource = new SyncResource();
        public readonly SyncResource ToInsertAndUpdateResource = new SyncResource();
        public readonly SyncResource ToUploadResource = new SyncResource();
        public readonly SyncResource RetrievedCloudResource = new SyncResource();

        public SyncProcessContext(string userName, ServiceCredentials credentials, ILocalCache localCache, ISyncCloudService cloudService)
        {
            UserName = userName;
            Credentials = credentials;
            LocalCache = localCache;
            CloudService = cloudService;
            DataService = localCache.GetActiveDataService();
        }

        /// <summary>
        /// The latest change time among the records this run changed on either side, in UTC;
        /// DateTime.MinValue when it changed nothing.
        /// </summary>
        public DateTime GetLatestModifiedDateTime()
        {
            var reports = new[]
            {
                SyncV3Result?.LocalChangeReport?.DiveLogsChanged, SyncV3Result?.LocalChangeReport?.DetailsChanged, SyncV3Result?.LocalChangeReport?.DeletesChanged,
                SyncV3Result?.RemoteChangeReport?.DiveLogsChanged, SyncV3Result?.RemoteChangeReport?.DetailsChanged, SyncV3Result?.RemoteChangeReport?.DeletesChanged
            };
            return reports.Where(list => list != null).SelectMany(list => list)
                .Select(meta => meta.LastModifiedServerTime.Kind == DateTimeKind.Unspecified ? DateTime.SpecifyKind(meta.LastModifiedServerTime, DateTimeKind.Utc) : meta.LastModifiedServerTime.ToUniversalTime())
                .DefaultIfEmpty(DateTime.MinValue).Max();
        }
    }
}
