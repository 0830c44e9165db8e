/*
 * Extends the local cache contract with one method returning a Syncable<long, DiveLog>.
 */
using Assets.Scripts.Persistence.LocalCache;

namespace Assets.Scripts.Persistence.LocalCache.SyncV2
{
    public interface ILocalCacheToSyncableAdaptor : ILocalCache
    {
        Syncable<long, DiveLog> GetSyncable();
    }
}
