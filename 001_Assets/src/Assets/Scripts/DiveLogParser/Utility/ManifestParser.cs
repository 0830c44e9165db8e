/*
 * Turns a raw manifest page into records. The constructor keeps the byte array. GetManifestRecords
 * checks it, walks it in 32-byte steps, copies each occupied slot and hands the copy to the
 * version-2 record parser. The result pairs a result code with the records. A null or misaligned
 * page gives NoData or BadLength with an empty array, not a null one.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.DiveLogParser.Utility.ManifestRecordParsers;
using Assets.Scripts.DiveLogParser.Variable_Classes;

namespace Assets.Scripts.DiveLogParser.Utility
{
    /// <summary>
    /// Splits a manifest page (up to 48 records of 32 bytes, 1536 bytes) into ManifestRecords.
    /// Records whose block type bytes are zero or 0xFF are empty slots and are skipped.
    /// </summary>
    public class ManifestParser
    {
        public const int MANIFEST_RECORD_SIZE = 32;

        private readonly byte[] _manifestBytes;
        private readonly IManifestRecordParser _recordParser = new ManifestRecordVersion2Parser();

        public ManifestParser(byte[] manifestBytes)
        {
            _manifestBytes = manifestBytes;
        }

        public ManifestParserResult GetManifestRecords()
        {
            if (_manifestBytes == null)
            {
                return new ManifestParserResult { ResultCode = ResultCode.NoData, ManifestRecords = new ManifestRecord[0] };
            }

            // A length that is not a multiple of 32, such as 1530 bytes, rejects the whole page,
            // so a partial trailing record is never read. A zero-length array passes and yields Ok
            // with no records.
            if (_manifestBytes.Length % MANIFEST_RECORD_SIZE != 0)
            {
                return new ManifestParserResult { ResultCode = ResultCode.BadLength, ManifestRecords = new ManifestRecord[0] };
            }

            var records = new List<ManifestRecord>();
            for (int offset = 0; offset < _manifestBytes.Length; offset += MANIFEST_RECORD_SIZE)
            {
                // Only the slot's first byte decides whether it is empty.
                byte blockType = _manifestBytes[offset];
                if (blockType == 0x00 || blockType == 0xFF)
                {
                    continue;
                }

                // Each record gets its own 32-byte copy, so the record parser reads offsets from
                // 0.
                var recordBytes = new byte[MANIFEST_RECORD_SIZE];
                Array.Copy(_manifestBytes, offset, recordBytes, 0, MANIFEST_RECORD_SIZE);
                records.Add(_recordParser.GetManifestRecord(recordBytes));
            }

            return new ManifestParserResult { ResultCode = ResultCode.Ok, ManifestRecords = records.ToArray() };
        }
    }

    public class ManifestParserResult
    {
        public ResultCode ResultCode;
        public ManifestRecord[] ManifestRecords;
    }
}
