namespace Assets.Scripts.DiveLogParser.Variable_Classes
{
    /// <summary>
    /// One 32-byte record of the dive manifest, as ManifestRecordVersion2Parser reads it.
    /// </summary>
    public class ManifestRecord
    {
        /// <summary>
        /// Opening records 0x10 to 0x17 and closing records 0x20 to 0x27: eight of each.
        /// </summary>
        private const uint CLOSING_RECORDS_LENGTH = 8 * 32;

        public uint DiveNumber;
        public uint StartTime;
        public uint EndTime;
        public uint DiveTimeInSeconds;
        public double MaxDepth;
        public uint AutoIncrementValue;
        public uint OpeningRecordAddress;
        public uint ClosingRecordAddress;
        public int UnitSystem;
        public int Temperature;
        public int Mode;
        public int Version;

        /// <summary>
        /// Where the dive sits in the device memory: its opening record's address in hex.
        /// </summary>
        public string FileLocation
        {
            get { return OpeningRecordAddress.ToString("X8"); }
        }

        /// <summary>
        /// Bytes from the opening record to the end of the closing records: what a download of
        /// this dive reads from the device memory.
        /// </summary>
        public uint MemorySize
        {
            get { return ClosingRecordAddress - OpeningRecordAddress + CLOSING_RECORDS_LENGTH; }
        }
    }
}
