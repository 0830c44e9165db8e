/*
 * Holds dive-log records in memory for a few recently opened dives, keyed by dive ID. On a miss it
 * loads the records from the data service and evicts the least recently accessed entry when the
 * cache is over capacity. GetDisplayableDiveLogRecords builds on the raw lookup: it keeps records
 * without raw bytes and trims them to the dive's expected sample count.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Assets.Scripts.Persistence.LocalCache
{
    public class DiveLogRecordsCache
    {
        private int _maxCapacity;
        private const int DEFAULT_MAX_CAPACITY = 5;
        private Dictionary<long, DiveLogRecordsCacheItem> _cachedDiveLogRecords = new Dictionary<long, DiveLogRecordsCacheItem>();

        public DiveLogRecordsCache(int maxCapacity = DEFAULT_MAX_CAPACITY)
        {
            _maxCapacity = maxCapacity;
        }

        public List<DiveLogRecord> GetDisplayableDiveLogRecords(IDataService dataService, DiveLog diveLog)
        {
            var rawDiveLogRecordCache = GetRawDiveLogRecords(dataService, diveLog.DiveID);

            // Records whose RawBytes is null are the displayable ones; the others carry raw data.
            var displayableDiveLogRecords = rawDiveLogRecordCache.Where(record => record.RawBytes == null).ToList();
            var expectedNumberOfDiveSamples = diveLog.GetExpectedNumberOfDiveSamples(displayableDiveLogRecords);

            // The clamp compares against the raw list's count, which includes records with raw
            // bytes; either way, Take never returns more than exist.
            if (rawDiveLogRecordCache.Count() < expectedNumberOfDiveSamples)
            {
                // We need to check if the count is smaller than expected. If the raw dive log records count is smaller
                // than we expected, we just send smaller count since cloud data is corrupted.
                expectedNumberOfDiveSamples = rawDiveLogRecordCache.Count();
            }

            // trim to duration
            return displayableDiveLogRecords.Take(expectedNumberOfDiveSamples).ToList();
        }

        public List<DiveLogRecord> GetRawDiveLogRecords(IDataService dataService, long diveId)
        {
            if (_cachedDiveLogRecords.TryGetValue(diveId, out var cacheItem))
            {
                // update last accessed time
                cacheItem.LastAccessedTime = DateTime.Now;
                // The cached list instance itself is returned, so every caller shares it.
                return cacheItem.RawDiveLogRecordsCache;
            }

            // The test is strictly greater than, so one entry is evicted only once the count
            // exceeds the limit. With the default of 5, a sixth dive is added without eviction,
            // and from then on each new dive evicts one and the count stays at 6.
            if (_cachedDiveLogRecords.Count > _maxCapacity)
            {
                // remove oldest
                var earliestAccessedTimeItem = _cachedDiveLogRecords.OrderBy(keyValuePair => keyValuePair.Value.LastAccessedTime.Ticks).First();
                _cachedDiveLogRecords.Remove(earliestAccessedTimeItem.Key);
            }

            var diveLogRecordsWithRaw = dataService.GetDiveLogRecordsWithRaw(diveId);

            _cachedDiveLogRecords[diveId] = new DiveLogRecordsCacheItem
            {
                DiveId = diveId,
                LastAccessedTime = DateTime.Now,
                RawDiveLogRecordsCache = diveLogRecordsWithRaw
            };

            return diveLogRecordsWithRaw;
        }

        public void Clear()
        {
            _cachedDiveLogRecords.Clear();
        }

        /// <summary>
        /// DiveId duplicates the dictionary key, and LastAccessedTime is local time used only for
        /// eviction order.
        /// </summary>
        private class DiveLogRecordsCacheItem
        {
            public long DiveId;
            public DateTime LastAccessedTime;
            public List<DiveLogRecord> RawDiveLogRecordsCache;
        }
    }
}
