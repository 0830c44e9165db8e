/*
 * Reply to a details-by-id request: the DiveLogDetails found, ids left unprocessed, error code and
 * failure message.
 */
using System.Collections.Generic;

namespace Assets.Scripts.Sync.SyncV3
{
    public class GetDiveLogDetailsByIdsResult
    {
        public List<DiveLogDetails> DiveLogDetails { get; set; }
        public int ErrorCode { get; set; }
        public List<string> UnprocessedIds { get; set; }
        public string FailureMessage { get; set; }
    }
}
