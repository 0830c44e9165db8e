/*
 * Implements discovery on iOS through a Bluetooth LE native plugin wrapper. The constructor
 * creates and initialises the wrapper, registering callbacks that only trace connection events. A
 * scan passes two of this class's methods to the wrapper, and these turn plugin reports into
 * DeviceDiscovered and DeviceUpdated events. Every device and result reported here uses connection
 * type 2, the only scan type offered.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Assets.Plugins;
using Assets.Scripts.DeviceCommunication.PlatformHelpers.Windows10;
using TELRELOR_CONSOLE_SCHEMA;

namespace Assets.Scripts.DeviceCommunication.Discovery.IOS
{
    public class IOSDeviceDiscovererAdaptor : IDeviceDiscoverer
    {
        public event EventHandler<DiscoveredDevice> DeviceDiscovered;
        public event EventHandler<DiscoveredDevice> DeviceRemoved;
        public event EventHandler<DiscoveredDevice> DeviceUpdated;
        public event EventHandler<ScanFinishedEventArgs> ScanFinished;

        private IOSBtleHardwareInterface _nativeInterface;
        
        public IOSDeviceDiscovererAdaptor()
        {
            _nativeInterface = new IOSBtleHardwareInterface();
            // The connection, service and characteristic callbacks only write traces; the last
            // four handlers are passed as null.
            _nativeInterface.Initialize(true, false, OnInitialized, OnInitError,
                
                connectedId =>
                {
                    LogManager.Trace($"Connected to {connectedId}");
                },
                (connectedId, service) =>
                {
                    LogManager.Trace($"Discovered service for {connectedId}: {service}");

                },
                (connectedId, service, characteristic) =>
                {
                    LogManager.Trace($"Discovered characteristic for {connectedId}: {service} : {characteristic}");      
                },
                null, null, null, null);
        }

        private void OnInitError(string obj)
        {
        }

        private void OnInitialized()
        {
        }

        public async Task<RequestAvailableScanTypesResult> GetAvailableScanTypesAsync()
        {
            return new RequestAvailableScanTypesResult()
            {
                AvailableScanTypes = new List<int>()
                {
                    2
                },
                Success = true
            };
        }

        /// <summary>
        /// preferredScanType is not consulted. The scan always starts with an empty service list,
        /// and InitiatedScanType is always 2, matching the single type that
        /// GetAvailableScanTypesAsync offers.
        /// </summary>
        public async Task<ScanForDevicesResult> ScanForDevicesAsync(int preferredScanType)
        {
            _nativeInterface.ScanForPeripheralsWithServices(new string[] { },
                OnPeripheralDiscovered, ActionAdvertisingInfo, true);

            return new ScanForDevicesResult()
            {
                Success = true,
                InitiatedScanType = 2
            };
        }

        /// <summary>
        /// Each advertising report becomes a DeviceUpdated event with the RSSI as SignalStrength.
        /// Only id, name and rssi are carried over; the advertising bytes are not passed on.
        /// </summary>
        private  void ActionAdvertisingInfo(string id, string name , int rssi, byte[] advertisingData)
        {
            DeviceUpdated?.Invoke(this, new DiscoveredDevice()
            {
                ConnectionType = 2,
                Name = name,
                Bonded = false,
                Connected = false,
                Id = id,
                SignalStrength = rssi
            });
        }

        /// <summary>
        /// Discovery reports carry no RSSI, so SignalStrength keeps its default value. The service
        /// argument is not passed on.
        /// </summary>
        private void OnPeripheralDiscovered(string id, string name, string service)
        {
            DeviceDiscovered?.Invoke(this, new DiscoveredDevice()
            {
                ConnectionType = 2,
                Name = name,
                Bonded = false,
                Connected = false,
                Id = id
            });
        }

        /// <summary>
        /// Stops the native scan and reports success unconditionally.
        /// </summary>
        public async Task<StopScanForDevicesResult> StopScanForDevicesAsync()
        {
            _nativeInterface.StopScan();

            return new StopScanForDevicesResult()
            {
                Success = true
            };
        }

        public async Task<GetBondedDevicesResult> GetBondedDevicesAsync()
        {
            // Returns a result with no properties assigned, so whatever defaults the result type
            // has are what callers see.
            return new GetBondedDevicesResult();
        }
    }
}
