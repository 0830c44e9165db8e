/*
 * A dive-log syncable whose in-memory state is mirrored in an SQLite data service. Construction
 * brings the database to the minimum version on both sides of the V3 sync metadata step. It then
 * loads dives without raw data into items and deleted dives into deleteList. Single writes and
 * deletes call the base first and then the store. Sync runs the base merge and, when it succeeds,
 * writes the result to the store while relaying the store's progress events.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Persistence.LocalCache.Schema;
using Assets.Scripts.Sync.SyncV3;
using Assets.Scripts.UI.Helpers;
using UnityEngine;


namespace Assets.Scripts.Persistence.LocalCache.SyncV2
{
    public class TordefenCloudDataServiceSyncable : Syncable<long, DiveLog>
    {
        private readonly IDataService _connection;

        public TordefenCloudDataServiceSyncable(IDataService dataservice)
        {
            _connection = dataservice;
            // The version update runs before and after the V3 metadata step, and the dives are
            // loaded only after both.
            _connection.UpdateDbToMinVersion();
            UpgradeFromV2ToV3Sync.GenerateV3SyncMetadataIfNeeded(_connection);
            _connection.UpdateDbToMinVersion();

            List<DiveLog> diveLogsFromCache = _connection.GetDiveLogsWithNoRaw();
            items = new Dictionary<long, DiveLog>();
            foreach (var diveLog in diveLogsFromCache)
            {
                // When an id repeats, the first dive read is kept and the later ones are only
                // logged.
                if (!items.ContainsKey(diveLog.DiveID))
                {
                    items.Add(diveLog.DiveID, diveLog);
                }
                else
                {
                    Debug.LogWarning("Duplicate Detected: '" + diveLog.DiveID + "'");
                }
            }

            if (deleteList == null)
            {
                deleteList = new Dictionary<long, System.DateTime>();
            }

            // Stored deletions overwrite any entry already in the map for the same id.
            foreach (var deletedLog in _connection.GetDeletedLogs())
            {
                deleteList[deletedLog.DiveID] = deletedLog.DeletedAsOf;
            }
        }

        public override void Sync(Syncable<long, DiveLog> rhs, System.Action<IEnumerable<long>, IEnumerable<long>> onSuccess,
            System.Action<SyncFailureReason> onFailure)
        {
            // Store writes happen only inside the base success callback; a base failure goes
            // straight to onFailure.
            base.Sync(rhs, (changedKeys, deletedKeys) =>
                {
                    // Store progress is relayed while the writes run. Both completion paths
                    // unsubscribe, the success path only after onSuccess has run.
                    _connection.Progress += ConnectionOnProgress;

                    // Materialised once, so the same keys are iterated here and handed to
                    // onSuccess.
                    List<long> deletedKeysList = deletedKeys.ToList();
                    foreach (var delKey in deletedKeysList)
                    {
                        // A deleted key is removed from the store, with its recorded delete time,
                        // only when deleteList has an entry for it.
                        if (deleteList.ContainsKey(delKey))
                        {
                            _connection.RemoveDiveLog(delKey, deleteList[delKey]);
                        }
                    }

                    // Only dives whose ids are among the changed keys are written.
                    _connection.AddOrUpdateDiveLogs(
                        items.Values.Where(x => changedKeys.Contains(x.DiveID))
                    , () =>
                        {
                            onSuccess(changedKeys, deletedKeysList);
                            _connection.Progress -= ConnectionOnProgress;
                        }, () =>
                        {
                            _connection.Progress -= ConnectionOnProgress;
                            onFailure(SQliteLocalCacheSyncFailureReasons.CouldNotUpdateDiveLogs());
                        });
                }
                , onFailure);
        }

        private void ConnectionOnProgress(object sender, ProgressEvent progressEvent)
        {
            // Re-raises the store's progress as this syncable's own through OnProgress.
            OnProgress(sender, progressEvent);
        }

        public override void AddOrUpdate(long key, DiveLog value)
        {   
            base.AddOrUpdate(key, value);
            _connection.AddOrUpdateDiveLogAndDetails(value);            
        }

        public void UpdateDiveLogDetails(DiveLogDetails details)
        {            
            // Throws KeyNotFoundException if the dive is not in items; the details are set on the
            // in-memory dive before the base and the store are updated.
            DiveLog diveLog = items[details.DiveID];
            diveLog.DiveLogDetails = details;
            base.AddOrUpdate(details.DiveID, diveLog);
            _connection.AddOrUpdateDiveLogDetails(details);
        }

        public override void Delete(long key, System.DateTime? asOf = null)
        {
            base.Delete(key, asOf);
            _connection.RemoveDiveLog(key);
        }

        public void Clear()
        {
            // Empties both maps, then drops and recreates the database, so every stored dive and
            // deletion is gone.
            items = new Dictionary<long, DiveLog>();
            deleteList = new Dictionary<long, System.DateTime>();
            _connection.DropDB();
            _connection.CreateDB();
        }

        public List<DiveLog> GetDiveLogsWithRaw()
        {
            return _connection.GetDiveLogsWithRaw();
        }

        public List<DiveLog> GetDiveLogsWithNoRaw()
        {
            return _connection.GetDiveLogsWithNoRaw();
        }

        public DiveLog GetDiveLogWithRaw(long diveId)
        {
            return _connection.GetDiveLogByIdWithRaw(diveId);
        }

        public List<DiveLogRecord> GetDiveLogRecordsWithRaw(long diveId)
        {            
            return _connection.GetDiveLogRecordsWithRaw(diveId);
        }

        public List<DiveLogRecord> GetDiveLogRecordsWithNoRaw(long diveId)
        {
            return _connection.GetDiveLogRecordsWithNoRaw(diveId);
        }

        public IDataService GetConnection()
        {
            // Exposes the underlying data service; the adaptor uses it for writes that carry a
            // server time and to re-read single dives.
            return _connection;
        }
    }
}
