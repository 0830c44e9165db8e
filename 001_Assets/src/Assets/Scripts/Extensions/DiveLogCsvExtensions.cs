using System.Collections.Generic;
using Assets.Scripts.Export;

namespace Assets.Scripts.Extensions
{
    public static class DiveLogCsvExtensions
    {
        /// <summary>
        /// The dive's spreadsheet text: the summary row, then one row per given record.
        /// </summary>
        public static string ToCSV(this DiveLog diveLog, List<DiveLogRecord> diveLogRecords)
        {
            return DiveLogToCsv.ConvertToCsvString(diveLog, diveLogRecords);
        }
    }
}
