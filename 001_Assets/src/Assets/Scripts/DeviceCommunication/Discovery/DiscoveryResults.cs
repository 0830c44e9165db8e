using System;
using Assets.Scripts.DeviceCommunication.Helpers;
using TELRELOR_CONSOLE_SCHEMA;

namespace Assets.Scripts.DeviceCommunication.Discovery
{
    /// <summary>
    /// A device seen by a scan, as the console's schema describes it.
    /// </summary>
    public class DiscoveredDevice : TELRELOR_CONSOLE_SCHEMA.DeviceCommunication.Discovery.DiscoveredDevice
    {
    }

    /// <summary>
    /// Payload of the "scanfinished" event.
    /// </summary>
    public class ScanFinishedEventArgs : EventArgs
    {
    }

    public class RequestAvailableScanTypesResult : TELRELOR_CONSOLE_SCHEMA.DeviceCommunication.Discovery.RequestAvailableScanTypesResult, IResponseDTO
    {
    }

    public class ScanForDevicesResult : TELRELOR_CONSOLE_SCHEMA.DeviceCommunication.Discovery.ScanForDevicesResult, IResponseDTO
    {
    }

    public class StopScanForDevicesResult : TELRELOR_CONSOLE_SCHEMA.DeviceCommunication.Discovery.StopScanForDevicesResult, IResponseDTO
    {
    }

    /// <summary>
    /// Reply to "bondeddevices", with the app's device type.
    /// </summary>
    public class GetBondedDevicesResult : OperationResult, IResponseDTO
    {
        public DiscoveredDevice[] BondedDevices { get; set; }
    }

    /// <summary>
    /// Link types of a device: 1 classic, 2 low energy (the values of ScanType).
    /// </summary>
    public static class ConnectionType
    {
        public const int UNKNOWN = ScanType.UNKNOWN;
        public const int BLUETOOTH_CLASSIC = ScanType.BLUETOOTH_CLASSIC;
        public const int BLUETOOTH_LOW_ENERGY = ScanType.BLUETOOTH_LOW_ENERGY;

        /// <summary>
        /// A readable name of the link type, e.g. 2 gives "Bluetooth LE".
        /// </summary>
        public static string Stringify(int connectionType)
        {
            switch (connectionType)
            {
                case BLUETOOTH_CLASSIC: return "Bluetooth Classic";
                case BLUETOOTH_LOW_ENERGY: return "Bluetooth LE";
                case ScanType.BLUETOOTH_DUAL: return "Bluetooth Dual";
                default: return "Unknown";
            }
        }
    }

    /// <summary>
    /// What a scan is allowed to look for; passed as the preferred scan type.
    /// </summary>
    public static class PermissionNeeds
    {
        /// <summary>
        /// Peripherals of either link type, bonded ones included: the widest scan.
        /// </summary>
        public const int DISCOVERY_PERIPHERAL_WITH_BONDING = ScanType.DONT_CARE;
    }
}
