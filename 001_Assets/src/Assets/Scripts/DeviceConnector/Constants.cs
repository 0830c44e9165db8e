/*
 * Enumerations used by the device connector: the connection protocol to use, the current phase of
 * a data transfer, and the overall connection and download state of the dive computer.
 */
namespace Assets.Scripts.DeviceConnector
{
    public enum CONNECTION_PROTOCOL
    {
        /// <summary>
        /// DONT_CARE is 0 here, while ScanType.DONT_CARE is 4, so protocol codes and scan type
        /// codes cannot be used in place of each other.
        /// </summary>
        DONT_CARE = 0,
        BLUETOOTH_CLASSIC = 1,
        BLUETOOTH_LOW_ENERGY = 2,
        IRDA = 3
    }

    public enum ConnectorTransferState
    {
        Default,
        BuildManifest,
        ManifestTransfer,
        DiagnosticsManifestTransfer,
        DiveLogTransfer,
        LegacyLogTransfer,
        DiagnosticLogTransfer,
    }

    public enum DIVE_COMPUTER_STATE
    {
        NOT_CONNECTED,
        ERROR,
        SCANNING,
        CONNECTING,
        CONNECTED,
        DOWNLOADING,
        DONE_DOWNLOADING,
        PARSE_DEVICE_INFO,
        AQUIRED_DEVICE_INFO,
        AQUIRING_DEVICE_INFO,
        PARSE_MANIFEST,
        PARSE_DIVELOG,
        SHOW_DIVES_TO_DOWNLOAD,
        UPDATE_STARTUP_TEXT,
        UPDATE_STARTUP_IMG,
        PETREL_FORMAT_CMD_SUPPORTED,
        IDLE,
        BUDGET_DEVICELIST,
    }
}
