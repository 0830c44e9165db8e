/*
 * Groups per-dive circuit settings read from the dive sample table and turns them into header
 * modes. Both loaders produce flat rows of dive id, circuit mode and switch type, one through the
 * data service and one through a direct SQL query that keeps only rows whose RawBytes is NULL.
 * Both then pass the rows through ConvertToListDictionary to key them by dive id. GetHeaderModes
 * maps one dive's rows through DiveLogRecord.GetDiveMode and
 * DiveLogHeader.HeaderModeFromDiveLogRecordMode.
 */
using System.Collections.Generic;
using System.Linq;
using SQLite4Unity3d;

namespace Assets.Scripts.Persistence.LocalCache.Schema
{
    public class CircuitModeCacheItem
    {
        public long DiveId { get; set; }
        public int CircuitMode { get; set; }

        public int CircuitSwitchType { get; set; }

        public static Dictionary<long, List<CircuitModeCacheItem>> GetCircuitModeCacheDictionary(IDataService dataService)
        {
            var circuitModeCacheItems =
                dataService.GetCircuitModesByDiveId();
            return ConvertToListDictionary(circuitModeCacheItems);
        }

        public static Dictionary<long, List<CircuitModeCacheItem>> GetCircuitModeCacheDictionary(SQLiteConnection connection)
        {
            var circuitModeCacheItems =
                connection.Query<CircuitModeCacheItem>("select distinct diveLogId as DiveId, currentcircuitsetting as CircuitMode, circuitswitchtype as CircuitSwitchType from dive_log_records where RawBytes is NULL");
            return ConvertToListDictionary(circuitModeCacheItems);
        }

        private static Dictionary<long, List<CircuitModeCacheItem>> ConvertToListDictionary(
            IEnumerable<CircuitModeCacheItem> circuitModeCacheItems)
        {
            var circuitModeCacheDictionary = new Dictionary<long, List<CircuitModeCacheItem>>();
            foreach (var circuitModeCacheItem in circuitModeCacheItems)
            {
                // Rows for the same dive are appended to one list in the order they arrive; a dive
                // with no rows gets no key.
                if (!circuitModeCacheDictionary.ContainsKey(circuitModeCacheItem.DiveId))
                {
                    circuitModeCacheDictionary[circuitModeCacheItem.DiveId] = new List<CircuitModeCacheItem>();
                }
                circuitModeCacheDictionary[circuitModeCacheItem.DiveId].Add(circuitModeCacheItem);
            }
            return circuitModeCacheDictionary;
        }


        public static IEnumerable<int> GetHeaderModes(List<CircuitModeCacheItem> circuitModeCacheItems)
        {
            // The Select is lazy: each row's header mode is worked out only when the result is
            // enumerated, one mode per row, so two rows can give the same mode.
            var headerModes = circuitModeCacheItems.Select(circuitModeCacheItem =>
                DiveLogHeader.HeaderModeFromDiveLogRecordMode(DiveLogRecord.GetDiveMode(
                    circuitModeCacheItem.CircuitMode, circuitModeCacheItem.CircuitSwitchType)));

            return headerModes;
        }
    }
}
