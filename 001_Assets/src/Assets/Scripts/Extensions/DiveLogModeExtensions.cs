using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Graph.Helpers;

namespace Assets.Scripts.Extensions
{
    public static class DiveLogModeExtensions
    {
        /// <summary>
        /// The dive mode's name from the header (e.g. "OC Rec" or "Free Dive"); for a header with
        /// no known mode, the circuit ("OC", "CC", "SC") the samples start on.
        /// </summary>
        public static string GetDiveModeText(this DiveLog diveLog, List<DiveLogRecord> diveLogRecords)
        {
            var header = diveLog.DiveLogHeader;
            if (header.DisplayMode == DiveLogHeader.MODE_UNKNOWN && diveLogRecords.Count > 0)
            {
                var first = diveLogRecords.First();
                return DiveLogRecord.GetDiveMode(first.CircuitMode, first.CircuitSwitchType).GetCircuitModeName();
            }

            return DiveLogHeader.GetModeName(header.DisplayMode, header.OCRecSubMode, diveLog.GetLogVersion());
        }
    }
}
