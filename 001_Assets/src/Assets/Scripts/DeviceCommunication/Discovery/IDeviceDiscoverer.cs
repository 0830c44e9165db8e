using System;
using System.Threading.Tasks;

namespace Assets.Scripts.DeviceCommunication.Discovery
{
    /// <summary>
    /// Devices are reported through events as they appear or vanish during a scan.
    /// </summary>
    public interface IDeviceDiscoverer
    {
        event EventHandler<DiscoveredDevice> DeviceDiscovered;

        event EventHandler<DiscoveredDevice> DeviceRemoved;

        /* not currently used, but here incase we add 'device updated' functionality
         */
        event EventHandler<DiscoveredDevice> DeviceUpdated;


        /// <summary>
        /// Scan completion arrives by event, separate from the task ScanForDevicesAsync returns.
        /// </summary>
        event EventHandler<ScanFinishedEventArgs> ScanFinished;

        /* callers should inspect each known device
         * implementations should not parse the device id
         */
        Task<RequestAvailableScanTypesResult> GetAvailableScanTypesAsync();

        // when protocol == 4 (DONT_CARE), return something reasonable
        Task<ScanForDevicesResult> ScanForDevicesAsync(int preferredScanType);
        
        Task<StopScanForDevicesResult> StopScanForDevicesAsync();

        Task<GetBondedDevicesResult> GetBondedDevicesAsync();
    }

    /// <summary>
    /// These values differ from CONNECTION_PROTOCOL: here DONT_CARE is 4, there it is 0. Do not
    /// cast between them.
    /// </summary>
    public static class ScanType
    {
        public const int UNKNOWN = 0;
        public const int BLUETOOTH_CLASSIC = 1;
        public const int BLUETOOTH_LOW_ENERGY = 2;
        public const int BLUETOOTH_DUAL = 3;
        public const int DONT_CARE = 4;
    }
}
