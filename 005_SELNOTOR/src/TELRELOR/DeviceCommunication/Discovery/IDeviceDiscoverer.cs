using System;
using System.Threading.Tasks;
using TELRELOR_CONSOLE_SCHEMA.DeviceCommunication.Discovery;

namespace TELRELOR.DeviceCommunication.Discovery
{
    /// <summary>
    /// Results are reported through the events as devices appear, change or vanish, and
    /// OnScanFinished marks the end of a scan.
    /// </summary>
    public interface IDeviceDiscoverer
    {
        event EventHandler<DiscoveredDevice> OnDeviceDiscovered;
        event EventHandler<DiscoveredDevice> OnDeviceRemoved;
        event EventHandler<DiscoveredDevice> OnDeviceUpdated;
        event EventHandler<ScanFinishedEventArgs> OnScanFinished;

        /// <summary>
        /// Callers can query the supported scan types first and pass one of them to
        /// ScanForDevicesAsync.
        /// </summary>
        Task<RequestAvailableScanTypesResult> GetAvailableScanTypesAsync();
        

        /// <summary>
        /// Requests that the implementation begins scanning for devices using the provided scan type
        /// </summary>
        Task<ScanForDevicesResult> ScanForDevicesAsync(int preferredScanType);

        /// <summary>
        /// Requests that the implementation stops scanning for devices
        /// </summary>
        Task<StopScanForDevicesResult> StopScanForDevicesAsync();
    }
}
