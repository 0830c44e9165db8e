/*
 * Reply to a dive-logs-by-id request: the DiveLog entries found, ids left unprocessed, error code
 * and failure message.
 */
using System.Collections.Generic;

namespace Assets.Scripts.Sync.SyncV3
{
    public class GetDiveLogsByIdsResult
    {
        public int ErrorCode { get; set; }
        public string FailureMessage { get; set; }
        public List<string> UnprocessedIds { get; set; }
        public List<DiveLog> DiveLogs { get; set; }

    }
}
