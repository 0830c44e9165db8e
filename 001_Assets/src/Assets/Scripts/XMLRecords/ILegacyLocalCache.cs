/*
 * Older dive log cache contract built on serialized record lists and delete lists read from and
 * removed at paths. It has the same Invalidated event shape as ILocalCache.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Persistence.LocalCache;

namespace Assets.Scripts.XMLRecords
{
    public interface ILegacyLocalCache
    {
        event EventHandler<InvalidateEvent<long>> Invalidated;
        void Delete(DiveLog diveLog);
        /// <summary>
        /// force defaults to false when it is omitted.
        /// </summary>
        void RefreshLocalRecordList(bool force = false);
        void SerializeDeleteList(DeleteList deleteList);
        /// <summary>
        /// Reports the outcome through the success and failure callbacks.
        /// </summary>
        void SerializeRecordList(List<DiveLog> diveLogs, Action onSuccess, Action onFail);
        void AddOrUpdate(DiveLog diveLog);
        List<DiveLog> GetDiveLogList(string optionalRoot = null);
        DeleteList GetCurrentDeleteList();
        DiveLog GetDiveLog(long DiveID);
        RecordList DeserializeRecordList(string path);
        void RemoveRecordList(string path);
    }
}
