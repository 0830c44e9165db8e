/*
 * Keeps an in-memory copy of the dive logs, keyed by dive ID, along with the circuit-mode rows for
 * each dive that are used to work out its display mode. Both Setup overloads replace the two
 * dictionaries wholesale from a data source and then derive every log's DisplayMode. SetDiveLog
 * refreshes a single entry the same way. Remove and Clear act on both dictionaries together so
 * they stay in step, and GetDiveLog returns null for IDs that are not cached.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Persistence.LocalCache.Schema;
using Assets.Scripts.Persistence.LocalCache.SyncV2;

namespace Assets.Scripts.Persistence.LocalCache
{
    public class DiveListCache
    {
        private Dictionary<long, DiveLog> _cache = new Dictionary<long, DiveLog>();
        private Dictionary<long, List<CircuitModeCacheItem>> _circuitModeCache = new Dictionary<long, List<CircuitModeCacheItem>>();

        public Dictionary<long, DiveLog>.ValueCollection Values => _cache.Values;

        public void Setup(TordefenCloudDataServiceSyncable tordefenCloudDataServiceSyncable)
        {
            // populate cache from dive sqlite
            _cache = tordefenCloudDataServiceSyncable.GetDiveLogsWithRaw().ToDictionary(keySelector: log => log.DiveID);
            _circuitModeCache = CircuitModeCacheItem.GetCircuitModeCacheDictionary(tordefenCloudDataServiceSyncable.GetConnection());

            // Display modes are derived only after both dictionaries are loaded, because
            // SetupDisplayModeFor reads the circuit-mode dictionary.
            foreach (var log in _cache)
            {
                SetupDisplayModeFor(log.Value, _circuitModeCache);
            }
        }

        /// <summary>
        /// Same as the other overload, except the circuit-mode rows are read through the
        /// IDataService rather than a raw connection.
        /// </summary>
        public void Setup(IDataService dataService)
        {
            _cache = dataService.GetDiveLogsWithRaw().ToDictionary(keySelector: log => log.DiveID);
            _circuitModeCache = CircuitModeCacheItem.GetCircuitModeCacheDictionary(dataService);

            foreach (var log in _cache)
            {
                SetupDisplayModeFor(log.Value, _circuitModeCache);
            }
        }

        public void Remove(long diveLogDiveId)
        {
            _cache.Remove(diveLogDiveId);
            _circuitModeCache.Remove(diveLogDiveId);
        }

        public void Clear()
        {
            _cache = new Dictionary<long, DiveLog>();
            _circuitModeCache = new Dictionary<long, List<CircuitModeCacheItem>>();
        }

        public bool ContainsKey(long diveId)
        {
            return _cache.ContainsKey(diveId);
        }

        public DiveLog GetDiveLog(long diveId)
        {
            if (_cache.ContainsKey(diveId))
            {
                return _cache[diveId];
            }

            return null;
        }

        /// <summary>
        /// Re-reads the dive from the data service rather than taking a caller's object, so the
        /// cache holds what was actually stored.
        /// </summary>
        public void SetDiveLog(IDataService dataService, long diveId)
        {
            var diveLog = dataService.GetDiveLogByIdWithRaw(diveId);
            var circuitModeItems = dataService.GetCircuitModeByDiveId(diveLog.DiveID);

            _cache[diveLog.DiveID] = diveLog;
            // ToList stores a list of its own in the cache, whatever enumerable the data service
            // returns.
            _circuitModeCache[diveLog.DiveID] = circuitModeItems.ToList();

            SetupDisplayModeFor(diveLog, _circuitModeCache);
        }

        public void UpdateDetails(DiveLogDetails details)
        {
            try
            {
                // For an uncached dive the indexer throws KeyNotFoundException, a SystemException,
                // so the update is only traced and nothing is added.
                _cache[details.DiveID].DiveLogDetails = details;
            }
            catch (System.SystemException)
            {
                LogManager.Trace(string.Format("DiveListCache.UpdateDetails: missing {0}", details.DiveID));
            }
        }

        /// <summary>
        /// DisplayMode starts as the stored Mode and is overridden only when circuit-mode rows
        /// exist for that dive.
        /// </summary>
        private static void SetupDisplayModeFor(DiveLog log, IReadOnlyDictionary<long, List<CircuitModeCacheItem>> circuitModeCache)
        {
            log.DiveLogHeader.DisplayMode = log.DiveLogHeader.Mode;

            if (circuitModeCache.TryGetValue(log.DiveID, out var items))
            {
                log.DiveLogHeader.DisplayMode = DiveLog.GetDisplayModeForDiveLog(log, items);
            }
        }
    }
}
