namespace Assets.Scripts.Utility.UIMapping
{
    /// <summary>
    /// Names the language code a dive computer reports for its firmware (identifier 0x8012, the
    /// log header's language) as the firmware list names it.
    /// </summary>
    public static class FirmwareLanguage
    {
        public const string ENGLISH = "English";
        public const string UNKNOWN = "Language Unknown";

        /// <summary>
        /// 0 is English; codes the app has no firmware name for give UNKNOWN.
        /// </summary>
        public static string FromInt(int languageCode)
        {
            return languageCode == 0 ? ENGLISH : UNKNOWN;
        }
    }
}
