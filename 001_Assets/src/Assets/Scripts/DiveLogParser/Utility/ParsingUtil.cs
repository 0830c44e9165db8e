namespace Assets.Scripts.DiveLogParser.Utility
{
    /// <summary>
    /// Big-endian field readers shared by the log and manifest parsers.
    /// </summary>
    public static class ParsingUtil
    {
        /// <summary>
        /// Two bytes, most significant first: 0x01 0x2C gives 300.
        /// </summary>
        public static uint ParseWord(byte[] data, uint offset)
        {
            return (uint)(data[offset] << 8 | data[offset + 1]);
        }

        /// <summary>
        /// Four bytes, most significant first.
        /// </summary>
        public static uint ParseQuad(byte[] data, uint offset)
        {
            return (uint)(data[offset] << 24 | data[offset + 1] << 16 | data[offset + 2] << 8 | data[offset + 3]);
        }

        /// <summary>
        /// Temperatures are stored as a signed byte: 0xFE (254) reads as -2.
        /// </summary>
        public static int CorrectByteForNegativeTemperature(int temperature)
        {
            return temperature > sbyte.MaxValue ? temperature - 256 : temperature;
        }
    }
}
