namespace Assets.Scripts.Utility.UIMapping
{
    /// <summary>
    /// Shows the OEM code a dive computer's log header carries (DiveLogHeader.OEM_...).
    /// </summary>
    public static class Oem
    {
        /// <summary>
        /// The code in hex, as the mobile details screen shows it: 16 gives "10".
        /// </summary>
        public static string FromInt(int oemCode)
        {
            return oemCode.ToString("X");
        }
    }
}
