/*
 * Adapts the dive-log syncable to the local cache interfaces the app uses. Writes go to
 * TordefenCloudDataServiceSyncable, which keeps dives in memory and writes them to the SQLite data
 * service. DiveListCache holds the dive list that readers get, and a single-entry cache keeps the
 * samples of the dive asked for last. Local changes update that list and then raise Invalidated,
 * while the overloads taking a server time update the store and the list without raising it.
 * Swapping the data service rebuilds everything, and record-list syncs run as a per-frame
 * coroutine before merging into the syncable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Assets.Scripts.Persistence.LocalCache.Schema;
using Assets.Scripts.Sync.SyncV3;
using Assets.Scripts.UI.Helpers;
using Newtonsoft.Json;
using UnityEngine;

namespace Assets.Scripts.Persistence.LocalCache.SyncV2
{
    public class LocalCacheToSyncableAdaptor : ILocalCacheToSyncableAdaptor, ILocalCache, Assets.Scripts.XMLRecords.ILegacyLocalCache
    {
        /// <summary>
        /// UseThisDataService replaces this instance; every read and write goes through whichever
        /// instance is current.
        /// </summary>
        private TordefenCloudDataServiceSyncable _tordefenCloudDataServiceSyncable;

        private const string DATABASE_NAME = "TordefenDesktop.db";

        [Obsolete("Should be passed in, not a singleton.")]
        public static ILocalCache Instance
        {
            get
            {
                // Built on first read from the account path current at that moment, then kept in a
                // static field; it holds a LocalCache, not this adaptor.
                if (_localCacheInstance == null)
                {
                    DataService dataService =
                        new DataService(AccountManager.Instance.GetCurrentDataPath() + "/" + DATABASE_NAME);
                    dataService.UpdateDbToMinVersion();
                    _localCacheInstance = new LocalCache(dataService);
                }

                return _localCacheInstance;
            }
        }

        [Obsolete("Should be passed in, not a singleton.")]
        public static ILocalCacheToSyncableAdaptor SyncableInstance
        {
            get
            {
                // Each read builds a new adaptor over a fresh data service and syncable and stores
                // it in m_Instance, so two reads do not share a list cache.
                m_Instance =
                    new LocalCacheToSyncableAdaptor(new TordefenCloudDataServiceSyncable(
                        new DataService(AccountManager.Instance.GetCurrentDataPath() + "/" +
                                        DATABASE_NAME)));
                return m_Instance;
            }
        }

        public Syncable<long, DiveLog> GetSyncable()
        {
            return _tordefenCloudDataServiceSyncable;
        }


        private static LocalCacheToSyncableAdaptor m_Instance;
        private DiveListCache _diveListCache;
        /// <summary>
        /// Id of the dive whose samples sit in _rawDiveLogRecordsCache; -1 means nothing is cached,
        /// so the next sample read queries the store.
        /// </summary>
        private long _rawDiveLogRecordsCacheId = -1;
        private List<DiveLogRecord> _rawDiveLogRecordsCache;
        private static LocalCache _localCacheInstance;


        public LocalCacheToSyncableAdaptor(TordefenCloudDataServiceSyncable tordefenCloudDataServiceSyncable)
        {
            _tordefenCloudDataServiceSyncable = tordefenCloudDataServiceSyncable;
            _diveListCache = new DiveListCache();
            // Setup fills the list cache from the syncable passed in.
            _diveListCache.Setup(_tordefenCloudDataServiceSyncable);
        }

        public void Delete(DiveLog diveLog)
        {
            // The syncable records the deletion and removes the dive from the store. The list
            // cache is updated next and listeners are told last, so handlers see a cache without
            // the dive.
            _tordefenCloudDataServiceSyncable.Delete(diveLog.DiveID);
            if (_diveListCache != null)
            {
                _diveListCache.Remove(diveLog.DiveID);
            }

            InvalidateRecordList(new List<long>() {diveLog.DiveID});
        }

        public void Delete(long diveId)
        {
            _tordefenCloudDataServiceSyncable.Delete(diveId);
            if (_diveListCache != null)
            {
                _diveListCache.Remove(diveId);
            }

            InvalidateRecordList(new List<long>() {diveId});
        }

        public void Delete(List<long> diveLogIds)
        {
            // All deletions run first, followed by a single Invalidated event that carries every
            // id in the list.
            foreach (var diveLogId in diveLogIds)
            {
                _tordefenCloudDataServiceSyncable.Delete(diveLogId);
                if (_diveListCache != null)
                {
                    _diveListCache.Remove(diveLogId);
                }
            }

            InvalidateRecordList(diveLogIds);
        }

        public void SetDataService(IDataService dataService)
        {
        }

        public void UseThisDataService(IDataService dataService)
        {
            // Replacing the syncable reloads items and the delete list from the new connection.
            // Invalidating everything makes the list cache rebuild from it, and the samples are
            // read from it again.
            _tordefenCloudDataServiceSyncable = new TordefenCloudDataServiceSyncable(dataService);
            _rawDiveLogRecordsCacheId = -1;
            InvalidateRecordList(null, true);
        }

        public IDataService GetActiveDataService()
        {
            return _tordefenCloudDataServiceSyncable.GetConnection();
        }

        public void ReloadDivesForCurrentUser()
        {
            // Opens a new data service at the current account's path, so after an account switch
            // the adaptor reads the new user's database.
            DataService dataService =
                new DataService(AccountManager.Instance.GetCurrentDataPath() + "/" + DATABASE_NAME);
            UseThisDataService(dataService);
        }

        public void AddOrUpdate(DiveLog diveLog)
        {
            // The syncable's override writes the dive and its details to the store; SetDiveLog
            // then re-reads this dive from that connection so the list shows the stored form.
            _tordefenCloudDataServiceSyncable.AddOrUpdate(diveLog.DiveID, diveLog);
            if (_diveListCache != null)
            {
                _diveListCache.SetDiveLog(_tordefenCloudDataServiceSyncable.GetConnection(), diveLog.DiveID);
            }

            InvalidateRecordList(new List<long>() {diveLog.DiveID});
        }

        public void UpdateDiveLogDetails(DiveLogDetails details)
        {
            // The syncable looks the dive up by id in its items, which throws KeyNotFoundException
            // when the dive was never loaded.
            _tordefenCloudDataServiceSyncable.UpdateDiveLogDetails(details);
            if (_diveListCache != null)
            {
                _diveListCache.UpdateDetails(details);
            }

            InvalidateRecordList(new List<long>() {details.DiveID});
        }

        public List<DiveLog> GetDiveLogList(Func<DiveLog, bool> filterFunc = null)
        {
            // The list cache is recreated if missing. ToList snapshots the values, null entries
            // are dropped, and the optional filter runs last on what is left.
            if (_diveListCache == null)
            {
                _diveListCache = new DiveListCache();
                _diveListCache.Setup(_tordefenCloudDataServiceSyncable);
            }

            if (filterFunc == null)
            {
                return _diveListCache.Values.ToList().Where(log => log != null).ToList();
            }

            return _diveListCache.Values.ToList().Where(log => log != null).Where(filterFunc).ToList();
        }

        public DiveLog GetDiveLogFromCacheById(long diveId)
        {
            // Reads the list cache without the null check that GetDiveLog makes.
            return _diveListCache.GetDiveLog(diveId);
        }

        public DiveLog GetDiveLog(long diveId)
        {
            if (_diveListCache == null)
            {
                _diveListCache = new DiveListCache();
                _diveListCache.Setup(_tordefenCloudDataServiceSyncable);
            }

            return _diveListCache.GetDiveLog(diveId);
        }

        public List<DiveLog> GetDiveLogsByIds(List<long> diveLogIds)
        {
            // Each dive is checked with List.Contains, so the cost grows with the size of both
            // lists.
            return GetDiveLogList(log => diveLogIds.Contains(log.DiveID));
        }

        public List<DiveLogRecord> GetDisplayableDiveLogRecords(long diveId)
        {
            var result = _rawDiveLogRecordsCache;
            // Reuses the cached samples when the same dive is asked for again; otherwise it
            // fetches all rows, raw ones included, and caches them under this id.
            if (_rawDiveLogRecordsCacheId != diveId)
            {
                _rawDiveLogRecordsCacheId = diveId;
                _rawDiveLogRecordsCache = _tordefenCloudDataServiceSyncable.GetDiveLogRecordsWithRaw(_rawDiveLogRecordsCacheId);
                result = _rawDiveLogRecordsCache;
            }

            // Only rows without RawBytes are shown. The dive log decides how many of them to show,
            // and that number is capped by the full row count, raw rows included; Take also stops
            // at the end of the shown rows. Example: with 120 rows, 100 of them without RawBytes,
            // an expected 90 gives the first 90, and an expected 150 is capped to 120, so Take
            // yields all 100.
            var displayableResult = result.Where(record => record.RawBytes == null).ToList();
            int expectedCount = GetDiveLog(diveId).GetExpectedNumberOfDiveSamples(displayableResult);
            if (result.Count() < expectedCount)
            {
                expectedCount = result.Count();
            }

            return displayableResult.Take(expectedCount).ToList();
        }

        public List<DiveLogRecord> GetRawDiveLogRecords(long diveId)
        {
            // Returns the cached list object itself, so edits by the caller show up in later reads
            // of this dive.
            if (_rawDiveLogRecordsCacheId == diveId)
            {
                return _rawDiveLogRecordsCache;
            }


            _rawDiveLogRecordsCacheId = diveId;
            _rawDiveLogRecordsCache = _tordefenCloudDataServiceSyncable.GetDiveLogRecordsWithRaw(_rawDiveLogRecordsCacheId);
            return _rawDiveLogRecordsCache;
        }

        public void Sync(List<DiveLog> divelogs, Action<IEnumerable<long>, IEnumerable<long>> onSuccess,
            Action<SyncFailureReason> onFailure)
        {
            // The incoming dives become a separate syncable that the store-backed one merges with.
            Syncable<long, DiveLog> syncableRhs = new Syncable<long, DiveLog>();
            foreach (var diveLog in divelogs)
            {
                syncableRhs.AddOrUpdate(diveLog.DiveID, diveLog);
            }

            _tordefenCloudDataServiceSyncable.Sync(syncableRhs, onSuccess,
                onFailure);
            // The list cache is cleared as soon as Sync has been called, not inside its callbacks.
            _diveListCache.Clear();
        }


        public void RemoveRecordList(string path)
        {
            Debug.LogWarning(" RemoveRecordList called");
        }

        public void SerializeDeleteList(DeleteList deleteList)
        {
            foreach (var record in deleteList.Records)
            {
                // Matches on FileName against the in-memory dives and deletes the first match;
                // records with no match are skipped.
                var diveLog = _tordefenCloudDataServiceSyncable.items.Where(x =>
                    x.Value.FileName == record.FileName).Select(x => x.Value).FirstOrDefault();
                if (diveLog != null)
                {
                    _tordefenCloudDataServiceSyncable.Delete(diveLog.DiveID);
                }
            }
        }

        public void SerializeRecordList(List<DiveLog> diveLogs, Action onSuccess, Action onFail = null)
        {
            // Runs once SerializeTask has collected the dives. It merges them into the syncable;
            // on success it rebuilds everything from the current account's store before calling
            // onSuccess, and on failure it logs the reason and calls onFail.
            Action<Syncable<long, DiveLog>> callback = (syncableRhs) =>
            {
                _tordefenCloudDataServiceSyncable.Sync(syncableRhs,
                    (IEnumerable<long> changedKeys, IEnumerable<long> deletedkeys) =>
                    {
                        //Force re-read from db
                        ReloadDivesForCurrentUser();

                        if (null != onSuccess)
                        {
                            onSuccess();
                        }
                    },
                    (syncFailurereason) =>
                    {
                        Debug.LogError("[LocalCacheToSyncableAdaptor.SerializeRecordList]Sync failed: " +
                                       syncFailurereason.DeveloperMessage);
                        if (null != onFail)
                        {
                            onFail();
                        }
                    });
            };
            
            IEnumerator enumerator = SerializeTask(diveLogs, callback);
            // The callback fires only after the coroutine has visited every dive, one dive per
            // frame.
            TaskRunner.Instance.Run(enumerator, true);
        }

        private IEnumerator SerializeTask(List<DiveLog> diveLogs, Action<Syncable<long, DiveLog>> onComplete)
        {
            Syncable<long, DiveLog> syncableRhs = new Syncable<long, DiveLog>();

            foreach (var diveLog in diveLogs)
            {
                //See if we've deleted this diveLog and don't add in it this is the case
                if (_tordefenCloudDataServiceSyncable.deleteList != null &&
                    _tordefenCloudDataServiceSyncable.deleteList.ContainsKey(diveLog.DiveID))
                {
                    DateTime dateDeleted = _tordefenCloudDataServiceSyncable.deleteList[diveLog.DiveID];
                    if (dateDeleted > diveLog.DiveLogDetails.Timestamp)
                    {
                        Debug.Log($"Not adding db/unparsed log because it's been deleted.");
                        // Yielding in both branches spreads the work at one dive per frame.
                        yield return new WaitForEndOfFrame();
                        continue;
                    }
                }

                syncableRhs.AddOrUpdate(diveLog.DiveID, diveLog);
                yield return new WaitForEndOfFrame();
            }


            onComplete(syncableRhs);
        }


        public RecordList DeserializeRecordList(string path)
        {
            // Returns an empty RecordList when the file is missing or cannot be read as a
            // RecordList; both cases are logged, not thrown.
            var tmpRecords = new RecordList();
            if (File.Exists(path))
            {
                // The using block closes the file even when deserializing throws.
                using (var fileStream = File.Open(path, FileMode.Open))
                {
                    try
                    {
                        var reader = new XmlSerializer(typeof(RecordList));
                        tmpRecords = (RecordList) reader.Deserialize(fileStream);
                    }
                    catch (Exception e)
                    {
                        Debug.LogError(
                            "There was an exception in getting the record list in DeserializeRecordList in XMLManager.cs with the message " +
                            e.Message);
                    }
                }
            }
            else
            {
                Debug.LogError("Path did not exist in DeserializeRecordList in XMLManager.cs " + path);
            }

            return tmpRecords;
        }


        private void InvalidateRecordList(IEnumerable<long> ids, bool invalidateAll = false,
            InvalidateEvent<long>.ChangeSources changeSource = InvalidateEvent<long>.ChangeSources.Local)
        {
            // With invalidateAll, the list cache is reloaded from the current syncable before the
            // listeners run, so they read fresh data.
            if (invalidateAll)
            {
                _diveListCache.Clear();
                _diveListCache.Setup(_tordefenCloudDataServiceSyncable);
            }

            var invalidateEvent = new InvalidateEvent<long>()
            {
                Ids = ids,
                InvalidateAll = invalidateAll,
                ChangeSource = changeSource
            };
            if (Invalidated != null)
            {
                // Each handler is called in subscription order; an exception from one arrives
                // wrapped in TargetInvocationException, and the handlers after it are not called.
                var invocationList = Invalidated.GetInvocationList();
                foreach (var invocation in invocationList)
                {
                    invocation.DynamicInvoke(this, invalidateEvent);
                }
            }
        }

        public List<DiveLog> GetDiveLogList(string optionalRoot)
        {
            // The cast selects the filter overload with no filter, so the full list without nulls
            // is returned.
            return GetDiveLogList((Func<DiveLog, bool>)null);
        }

        public DeleteList GetCurrentDeleteList()
        {
            // With no delete map an empty DeleteList is returned; otherwise each deleted id
            // becomes a record with its delete time, always marked ReliableTime "true".
            if (_tordefenCloudDataServiceSyncable.deleteList == null)
            {
                return new DeleteList();
            }

            var selectIdsFromCache = _tordefenCloudDataServiceSyncable.deleteList.Select(x => new DeleteRecord
            {
                DiveID = x.Key,
                Timestamp = x.Value,
                ReliableTime = "true"
            });
            return new DeleteList {Records = selectIdsFromCache.ToList()};
        }

        public void RefreshLocalRecordList(bool force = false)
        {
            // Swaps in a fresh data service for the current account, which rebuilds the caches.
            ReloadDivesForCurrentUser();
        }
        
        /// <summary>
        /// A server-driven write: stored with the server's time, no listeners told.
        /// </summary>
        public void AddOrUpdate(DiveLog diveLog, DateTime lastModifiedServerDataTime)
        {
            // Setting items directly bypasses the syncable's AddOrUpdate, which would store the
            // dive without this time; the write below stores it with the time.
            _tordefenCloudDataServiceSyncable.items[diveLog.DiveID] = diveLog;
            _tordefenCloudDataServiceSyncable.GetConnection().AddOrUpdateDiveLogAndDetails(diveLog, lastModifiedServerDataTime);
            _diveListCache?.SetDiveLog(_tordefenCloudDataServiceSyncable.GetConnection(), diveLog.DiveID);
        }

        public void CacheServiceAddOrUpdate(List<DiveLog> diveLogs, List<DateTime> lastModifiedServerDataTime,
            Action<int, int> progressCallback = null)
        {
            // The two lists are paired by index, so the times list must be at least as long as
            // diveLogs. Progress reports a zero-based index: three logs report (0,3), (1,3) and
            // (2,3).
            for (var i = 0; i < diveLogs.Count; i++)
            {
                AddOrUpdate(diveLogs[i], lastModifiedServerDataTime[i]);
                progressCallback?.Invoke(i, diveLogs.Count);
            }
        }

        /// <summary>
        /// A server-driven details write: stored with the server's time, no listeners told.
        /// </summary>
        public void UpdateDiveLogDetails(DiveLogDetails details, DateTime lastModifiedServerDataTime)
        {
            // A dive not held in memory still has its details written to the store; only the
            // in-memory update is skipped.
            if (_tordefenCloudDataServiceSyncable.items.TryGetValue(details.DiveID, out var diveLog))
            {
                diveLog.DiveLogDetails = details;
            }

            _tordefenCloudDataServiceSyncable.GetConnection().AddOrUpdateDiveLogDetails(details, lastModifiedServerDataTime);
            _diveListCache?.UpdateDetails(details);
        }

        public void CacheServiceUpdateDiveLogDetails(List<DiveLogDetails> details, List<DateTime> lastModifiedServerDataTime,
            Action<int, int> progressCallback)
        {
            // Uses the same index pairing and zero-based progress as CacheServiceAddOrUpdate.
            for (var i = 0; i < details.Count; i++)
            {
                UpdateDiveLogDetails(details[i], lastModifiedServerDataTime[i]);
                progressCallback?.Invoke(i, details.Count);
            }
        }

        public void InvalidateDiveIds(IEnumerable<long> ids,
            InvalidateEvent<long>.ChangeSources changeSource = InvalidateEvent<long>.ChangeSources.Local)
        {
            // Raises Invalidated for the given ids without reloading any cache.
            InvalidateRecordList(ids, false, changeSource);
        }

        /// <summary>
        /// Reloads the dive list from the store and forgets the cached samples.
        /// </summary>
        public void RebuildCache()
        {
            // Unlike UseThisDataService, it keeps the current syncable and raises no Invalidated
            // event.
            _diveListCache.Clear();
            _diveListCache.Setup(_tordefenCloudDataServiceSyncable);
            _rawDiveLogRecordsCacheId = -1;
        }

        /// <summary>
        /// Drops dives from the list cache only; the store keeps them.
        /// </summary>
        public void RemoveFromCache(List<long> diveLogIds)
        {
            // No event is raised, and nothing happens when the list cache is missing.
            foreach (var diveLogId in diveLogIds)
            {
                _diveListCache?.Remove(diveLogId);
            }
        }

        /// <summary>
        /// Raised only through InvalidateRecordList, with this adaptor as sender.
        /// </summary>
        public event EventHandler<InvalidateEvent<long>> Invalidated;

    }
}
