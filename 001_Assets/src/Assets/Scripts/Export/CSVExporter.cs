/*
 * Exports one dive as CSV. It fetches the displayable records for the dive's ID from the local
 * cache adaptor, formats them with the log through ToCSV, and overwrites the target file with the
 * text.
 */
using Assets.Scripts.Extensions;
using Assets.Scripts.Persistence.LocalCache.SyncV2;
using System.Collections.Generic;
using System.IO;

namespace Assets.Scripts.Export
{
    public class CSVExporter : IDiveExport
    {
        public bool ExportDive(DiveLog diveLog, string filename)
        {
            List<DiveLogRecord> diveLogRecords = LocalCacheToSyncableAdaptor.Instance.GetDisplayableDiveLogRecords(diveLog.DiveID);
            string diveLogToCSV = diveLog.ToCSV(diveLogRecords);
            File.WriteAllText(filename, diveLogToCSV);
            return true;
        }
    }
}
