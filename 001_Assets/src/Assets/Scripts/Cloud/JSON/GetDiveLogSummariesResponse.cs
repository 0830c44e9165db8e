using System.Collections.Generic;
using Assets.Scripts.Sync.SyncV3;

namespace Assets.Scripts.Cloud.JSON
{
    /// <summary>
    /// The cloud's dive log summaries: each stored dive log's id with its last change.
    /// </summary>
    public class GetDiveLogSummariesResponse
    {
        public class Data
        {
            public List<SyncV3Metadata> Summaries;
        }
    }
}
