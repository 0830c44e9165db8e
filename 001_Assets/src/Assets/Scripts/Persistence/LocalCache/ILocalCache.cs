/*
 * Declares the in-memory dive log cache. It raises Invalidated with long ids, takes upserts and
 * deletes by log, by id or by id list, and reads logs and records. It can also be pointed at a
 * different IDataService.
 */
using System;
using System.Collections.Generic;

namespace Assets.Scripts.Persistence.LocalCache
{
    public interface ILocalCache
    {
        event EventHandler<InvalidateEvent<long>> Invalidated;
        void Delete(DiveLog diveLog);
        void Delete(long diveId);
        void Delete(List<long> diveLogIds);
        void UseThisDataService(IDataService dataService);
        void SetDataService(IDataService dataService);
        IDataService GetActiveDataService();
        void ReloadDivesForCurrentUser();
        void AddOrUpdate(DiveLog diveLog);
        void AddOrUpdate(DiveLog diveLog, DateTime lastModifiedServerDataTime);
        /// <summary>
        /// The log list and the DateTime list are passed side by side; progressCallback is optional
        /// and receives two ints.
        /// </summary>
        void CacheServiceAddOrUpdate(List<DiveLog> diveLog, List<DateTime> lastModifiedServerDataTime, Action<int, int> progressCallback = null);
        /// <summary>
        /// When no change source is given, Local is used.
        /// </summary>
        void InvalidateDiveIds(IEnumerable<long> ids, InvalidateEvent<long>.ChangeSources changeSource = InvalidateEvent<long>.ChangeSources.Local);
        void RebuildCache();
        void UpdateDiveLogDetails(DiveLogDetails details);
        void UpdateDiveLogDetails(DiveLogDetails details, DateTime lastModifiedServerDataTime);
        void CacheServiceUpdateDiveLogDetails(List<DiveLogDetails> details, List<DateTime> lastModifiedServerDataTime, Action<int, int> progressCallback);
        /// <summary>
        /// filterFunc defaults to null; it has the same type that IDiveLogFilter.GetFilter returns.
        /// </summary>
        List<DiveLog> GetDiveLogList(Func<DiveLog, bool> filterFunc = null);
        DiveLog GetDiveLog(long diveId);
        List<DiveLog> GetDiveLogsByIds(List<long> diveLogIds);
        List<DiveLogRecord> GetDisplayableDiveLogRecords(long diveId);
        List<DiveLogRecord> GetRawDiveLogRecords(long diveId);
        void RemoveFromCache(List<long> diveLogIds);
    }
}
