/*
 * Two report shapes, one local and one remote. Each pairs a failure reason with the list of
 * changed metadata for dive logs, details and deletes.
 */
using System.Collections.Generic;
using Assets.Scripts.Persistence;

namespace Assets.Scripts.Sync.SyncV3
{
    public class LocalSyncV3Report
    {
        public SyncFailureReason DiveLogFailureReason;
        public SyncFailureReason DetailsFailureReason;
        public SyncFailureReason DeletesFailureReason;
        public List<SyncV3Metadata> DiveLogsChanged;
        public List<SyncV3Metadata> DetailsChanged;
        public List<SyncV3Metadata> DeletesChanged;
    }

    /// <summary>
    /// Has the same fields as LocalSyncV3Report, kept as a separate type for the remote side.
    /// </summary>
    public class RemoteSyncV3Report
    {
        public SyncFailureReason DiveLogFailureReason;
        public SyncFailureReason DetailsFailureReason;
        public SyncFailureReason DeletesFailureReason;
        public List<SyncV3Metadata> DiveLogsChanged;
        public List<SyncV3Metadata> DetailsChanged;
        public List<SyncV3Metadata> DeletesChanged;
    }
}
