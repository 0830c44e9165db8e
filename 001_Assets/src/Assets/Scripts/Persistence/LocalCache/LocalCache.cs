/*
 * Acts as the front for dive data, writing through to an IDataService while keeping a
 * DiveListCache of logs and a DiveLogRecordsCache of per-dive records. Changes go to the data
 * service first, after which the cached entry is refreshed or dropped, and several of them then
 * raise Invalidated so listeners can reload the affected IDs. An invalidate-all request rebuilds
 * both caches from the current data service before the event fires. The replaceable UtcNow clock
 * stamps detail edits and is handed to any data service set afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Assets.Scripts.Persistence.LocalCache
{
    public class LocalCache : ILocalCache
    {
        private DiveListCache _diveListCache;
        private DiveListCache _doubleDiveListCache;
        private readonly DiveLogRecordsCache _diveLogRecordsCache;
        private IDataService _dataService;

        /// <summary>
        /// Defaults to real UTC. SetDateTimeCallback swaps it but does not push it to the current
        /// data service; only SetDataService and UseThisDataService do that.
        /// </summary>
        private Func<DateTime> UtcNow = () => DateTime.UtcNow;

        public LocalCache(IDataService dataService)
        {
            _dataService = dataService;
            _diveListCache = new DiveListCache();
            _diveListCache.Setup(_dataService);
            _diveLogRecordsCache = new DiveLogRecordsCache();
        }

        /// <summary>
        /// The supplied cache is Setup against the data service, so its previous contents are
        /// replaced.
        /// </summary>
        public LocalCache(IDataService dataService, DiveListCache diveListCache)
        {
            _dataService = dataService;
            _diveListCache = diveListCache;
            _diveListCache.Setup(_dataService);
            _diveLogRecordsCache = new DiveLogRecordsCache();
        }

        public event EventHandler<InvalidateEvent<long>> Invalidated;

        public void SetDateTimeCallback(Func<DateTime> utcFunc)
        {
            UtcNow = utcFunc;
        }

        public void Delete(DiveLog diveLog)
        {
            _dataService.RemoveDiveLog(diveLog.DiveID);
            
            // The null checks matter because the list cache may be null; GetDiveLogList and
            // GetDiveLog recreate it on demand.
            _diveListCache?.Remove(diveLog.DiveID);

            InvalidateDiveList(new List<long> { diveLog.DiveID }, false);
        }

        public void Delete(long diveId)
        {
            Delete(diveId, null);
        }

        /// <summary>
        /// Unlike Delete(DiveLog) and Delete(List), this path and the single-ID overload raise no
        /// Invalidated event.
        /// </summary>
        public void Delete(long diveId, DateTime? asOf = null)
        {
            _dataService.RemoveDiveLog(diveId, asOf);
            _diveListCache?.Remove(diveId);
        }

        public void Delete(List<long> diveLogIds)
        {
            foreach (var diveLogId in diveLogIds)
            {
                _dataService.RemoveDiveLog(diveLogId);
                _diveListCache?.Remove(diveLogId);
            }
            // One event carries all the IDs after every deletion has finished.
            InvalidateDiveList(diveLogIds, false);
        }

        /// <summary>
        /// Drops the entries from the list cache only; the data service is untouched and no event
        /// is raised.
        /// </summary>
        public void RemoveFromCache(List<long> diveLogIds)
        {
            foreach (var diveLogId in diveLogIds)
            {
                _diveListCache?.Remove(diveLogId);
            }
        }

        public IDataService GetActiveDataService()
        {
            return _dataService;
        }

        public void ReloadDivesForCurrentUser()
        {
            InvalidateDiveList(null, true);
        }

        /// <summary>
        /// The cache keeps the previous service's logs until the next rebuild; UseThisDataService
        /// differs only by triggering that rebuild and an event.
        /// </summary>
        public void SetDataService(IDataService dataService)
        {
            _dataService = dataService;
            _dataService.SetDateTimeCallback(UtcNow);
        }

        public void UseThisDataService(IDataService dataService)
        {
            _dataService = dataService;
            _dataService.SetDateTimeCallback(UtcNow);
            InvalidateDiveList(null, true);
        }

        /// <summary>
        /// This overload raises no event; the batch loop below relies on it to load many logs
        /// without an event per log.
        /// </summary>
        public void AddOrUpdate(DiveLog diveLog, DateTime lastModifiedServerDateTime)
        {
            _dataService.AddOrUpdateDiveLogAndDetails(diveLog, lastModifiedServerDateTime);

            _diveListCache?.SetDiveLog(_dataService, diveLog.DiveID);
        }

        public void AddOrUpdate(DiveLog diveLog)
        {
            _dataService.AddOrUpdateDiveLogAndDetails(diveLog);

            _diveListCache?.SetDiveLog(_dataService, diveLog.DiveID);

            InvalidateDiveList(new List<long> { diveLog.DiveID }, false);
        }

        /// <summary>
        /// The timestamp list is indexed in parallel and must be at least as long as diveLogs. The
        /// progress index is zero-based, so three logs report (0,3), (1,3) and (2,3).
        /// </summary>
        public void CacheServiceAddOrUpdate(List<DiveLog> diveLogs, List<DateTime> lastModifiedServerDateTime, Action<int, int> progressCallback)
        {
            for (int i = 0; i < diveLogs.Count; ++i)
            {
                var diveLog = diveLogs[i];
                AddOrUpdate(diveLog, lastModifiedServerDateTime[i]);
                progressCallback?.Invoke(i, diveLogs.Count);
            }
        }

        public void UpdateDiveLogDetails(DiveLogDetails details)
        {
            // The clock is read twice, once for the main timestamp and once for the stored server
            // time, so the two values can differ slightly.
            details.UpdateMainTimestamp(UtcNow());
            UpdateDiveLogDetails(details, UtcNow());
            InvalidateDiveList(new List<long> { details.DiveID }, false);
        }

        public void UpdateDiveLogDetails(DiveLogDetails details, DateTime lastModifiedServerDateTime)
        {
            _dataService.AddOrUpdateDiveLogDetails(details, lastModifiedServerDateTime);
            _diveListCache?.UpdateDetails(details);
        }

        public void CacheServiceUpdateDiveLogDetails(List<DiveLogDetails> details, List<DateTime> lastModifiedServerDataTime,
            Action<int, int> progressCallback = null)
        {
            for (int i = 0; i < details.Count; ++i)
            {
                var detail = details[i];
                UpdateDiveLogDetails(detail, lastModifiedServerDataTime[i]);
                progressCallback?.Invoke(i, details.Count);
            }
        }

        /// <summary>
        /// The list cache is recreated and filled lazily if it is null; null logs are always
        /// filtered out before the caller's filter runs.
        /// </summary>
        public List<DiveLog> GetDiveLogList(Func<DiveLog, bool> filterFunc = null)
        {
            if (_diveListCache == null)
            {
                _diveListCache = new DiveListCache();
                _diveListCache.Setup(_dataService);
            }

            if (filterFunc == null)
            {
                return _diveListCache.Values.Where(log => log != null).ToList();
            }
            else
            {
                return _diveListCache.Values.Where(log => log != null).Where(filterFunc).ToList();
            }
        }

        public DiveLog GetDiveLog(long diveId)
        {
            if (_diveListCache == null)
            {
                _diveListCache = new DiveListCache();
                _diveListCache.Setup(_dataService);
            }

            return _diveListCache.GetDiveLog(diveId);
        }

        public List<DiveLog> GetDiveLogsByIds(List<long> diveLogIds)
        {
            // List.Contains is linear, so the cost is the number of cached logs times the number
            // of IDs.
            return GetDiveLogList(log => diveLogIds.Contains(log.DiveID));
        }

        public List<DiveLogRecord> GetDisplayableDiveLogRecords(long diveId)
        {
            var diveLog = GetDiveLog(diveId);
            // The cached DiveLog provides the expected sample count used to trim the records.
            return _diveLogRecordsCache.GetDisplayableDiveLogRecords(_dataService, diveLog);
        }

        public List<DiveLogRecord> GetRawDiveLogRecords(long diveId)
        {
            return _diveLogRecordsCache.GetRawDiveLogRecords(_dataService, diveId);
        }

        /// <summary>
        /// Reloads the log list from the current data service and drops every cached record list.
        /// </summary>
        public void RebuildCache()
        {
            _diveListCache.Clear();
            _diveListCache.Setup(_dataService);
            _diveLogRecordsCache.Clear();
        }

        public void InvalidateDiveIds(IEnumerable<long> ids, InvalidateEvent<long>.ChangeSources changeSource = InvalidateEvent<long>.ChangeSources.Local)
        {
            InvalidateDiveList(ids, false, changeSource);
        }

        private void InvalidateDiveList(IEnumerable<long> ids, bool invalidateAll = false, InvalidateEvent<long>.ChangeSources changeSource = InvalidateEvent<long>.ChangeSources.Local)
        {
            if (invalidateAll)
            {
                // The rebuild runs before the event, so handlers reading the cache see fresh data.
                RebuildCache();
            }

            Invalidated?.Invoke(this, new InvalidateEvent<long>
            {
                Ids = ids,
                InvalidateAll = invalidateAll,
                ChangeSource = changeSource
            });
        }
    }
}
