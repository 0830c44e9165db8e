namespace TELRELOR_CONSOLE_SCHEMA.DeviceCommunication.Discovery
{
    /// <summary>
    /// Scan types of "scan" and "scantypes"; BestEffort starts the widest mode supported.
    /// </summary>
    public static class ScanType
    {
        public const int Unknown = 0;
        public const int Classic = 1;
        public const int Le = 2;
        public const int Dual = 3;
        public const int BestEffort = 4;

        /// <summary>
        /// The constant's name, e.g. 2 gives "Le"; other values give "Unknown".
        /// </summary>
        public static string Stringify(int scanType)
        {
            switch (scanType)
            {
                case Classic: return "Classic";
                case Le: return "Le";
                case Dual: return "Dual";
                case BestEffort: return "BestEffort";
                default: return "Unknown";
            }
        }
    }
}
