using Assets.Scripts.DeviceCommunication.Discovery;

namespace Assets.Scripts.DeviceCommunication.TELRELORTestCore.Batch
{
    /// <summary>
    /// Rules the mock devices follow in place of a radio.
    /// </summary>
    public static class MockHelpers
    {
        /// <summary>
        /// Whether a scan of scanType finds a device of connectionType: a dual or don't-care scan
        /// finds classic and low energy devices, a classic or low energy scan only its own kind.
        /// </summary>
        public static bool AreCompatibleBtProtocols(int connectionType, int scanType)
        {
            switch (scanType)
            {
                case ScanType.BLUETOOTH_DUAL:
                case ScanType.DONT_CARE:
                    return connectionType == ScanType.BLUETOOTH_CLASSIC || connectionType == ScanType.BLUETOOTH_LOW_ENERGY;
                default:
                    return connectionType == scanType;
            }
        }
    }
}
