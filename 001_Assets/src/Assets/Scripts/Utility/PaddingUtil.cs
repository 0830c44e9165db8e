/*
 * Pads data up to a minimum size: byte arrays get trailing zeros and numeric text gets leading
 * zeros.
 */
namespace Assets.Scripts.Utility
{
    public class PaddingUtil
    {
        public static byte[] PadBytes(byte[] bytes, int minSize)
        {
            // The result is always exactly minSize long, so five bytes with minSize 3 keep only
            // the first three.
            byte[] newBytes = new byte[minSize];

            for (int i = 0; i < minSize; i++)
            {
                if (i < bytes.Length)
                {
                    newBytes[i] = bytes[i];
                }
                else
                {
                    newBytes[i] = 0;
                }
            }
            return newBytes;
        }
        public static string AddZerosToString(string numText, int minSize)
        {
            // Text already at or over minSize is returned unchanged, while "7" with minSize 3
            // becomes "007".
            while (numText.Length < minSize)
            {
                numText = "0" + numText;
            }
            return numText;
        }

    }
}
