/*
 * Reply to a deletes-by-id request: error code, failure message and the DeletedLogs returned.
 */
using System.Collections.Generic;
using Assets.Scripts.Persistence.LocalCache.Schema;

namespace Assets.Scripts.Sync.SyncV3
{
    public class GetDeletesByIdsResult
    {
        public int ErrorCode { get; set; }
        public string FailureMessage { get; set; }
        public List<DeletedLogs> Deletes { get; set; }
    }
}
