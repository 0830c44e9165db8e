/*
 * Builds a ManifestRecord from the raw bytes of a single manifest record.
 */
using Assets.Scripts.DiveLogParser.Variable_Classes;

namespace Assets.Scripts.DiveLogParser.Utility
{
    public interface IManifestRecordParser
    {
        ManifestRecord GetManifestRecord(byte[] manifestRecordBytes);
    }
}
