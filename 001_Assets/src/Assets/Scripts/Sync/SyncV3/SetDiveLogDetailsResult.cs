/*
 * Reply to a set-details request: error code, failure message, a server DateTime and ids left
 * unprocessed.
 */
using System;
using System.Collections.Generic;

namespace Assets.Scripts.Sync.SyncV3
{
    public class SetDiveLogDetailsResult
    {
        public int ErrorCode { get; set; }
        public string FailureMessage { get; set; }
        public DateTime ServerTime { get; set; }
        public List<string> UnprocessedIds { get; set; }
    }
}
