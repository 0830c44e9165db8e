namespace ProjectTests.DiveLogs
{
    public static class LogBytes
    {
        /// <summary>
        /// A record of the given size: type byte first, then big-endian fields (offset, value, width).
        /// </summary>
        public static byte[] Rec(int size, params (int At, long Value, int Width)[] fields)
        {
            var bytes = new byte[size];
            foreach (var (at, value, width) in fields)
            {
                for (int i = 0; i < width; i++)
                {
                    bytes[at + i] = (byte)(value >> (8 * (width - 1 - i)));
                }
            }

            return bytes;
        }
    }
}
