using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.DiveLogParser.Utility;
using Assets.Scripts.Utility;

namespace Assets.Scripts.UI.DeviceCommunication
{
    /// <summary>
    /// The dives offered in the manifest's checkbox dialog, in order: checkbox i is record i.
    /// </summary>
    public class ManifestCheckboxListVo
    {
        public const string DATE_FORMAT = "MM-dd-yyyy";
        public const string DIVE_NUMBER_STRING = "Dive #";

        public List<ManifestRecordDto> ManifestRecords { get; private set; }

        public ManifestCheckboxListVo(List<ManifestRecordDto> manifestRecords)
        {
            ManifestRecords = manifestRecords;
        }

        /// <summary>
        /// One label a record, e.g. "Dive #12 03-14-2026 30.5 m (45:10)".
        /// </summary>
        public string[] GetCheckboxListStrings()
        {
            return ManifestRecords.Select(dto => dto.ManifestRecord).Select(record =>
                $"{DIVE_NUMBER_STRING}{record.DiveNumber} {DiveLogUtil.FromUnixTime(record.StartTime).ToString(DATE_FORMAT)} " +
                $"{UnitFormatter.AutomaticConverterString(record.MaxDepth, record.UnitSystem)} ({UnitFormatter.FriendlyTimeFromSeconds((int)record.DiveTimeInSeconds)})").ToArray();
        }
    }
}
