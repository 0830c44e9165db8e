/*
 * Reply to a metadata request: a list of SyncV3Metadata, a Token string, an error code and failure
 * message.
 */
using System.Collections.Generic;

namespace Assets.Scripts.Sync.SyncV3
{
    public class GetSyncV3MetadataResult
    {
        public List<SyncV3Metadata> SyncV3Metadata { get; set; }
        public string Token { get; set; }
        public int ErrorCode { get; set; }
        public string FailureMessage { get; set; }
    }
}
