/*
 * Factory for the SyncFailureReason with code 10 and a developer message about failing to update
 * dive logs; each call returns a new instance.
 */
namespace Assets.Scripts.Persistence.LocalCache
{
    internal class SQliteLocalCacheSyncFailureReasons
    {
        public static SyncFailureReason CouldNotUpdateDiveLogs()
        {
            return new SyncFailureReason
            {
                Code = 10,
                DeveloperMessage = "Could Not Update Dive Logs"
            };
        }
    }
}
