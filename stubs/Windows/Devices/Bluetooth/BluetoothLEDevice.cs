// Stand-in for Windows.Devices.Bluetooth.BluetoothLEDevice: a low energy device of the simulated
// radio, offering the legacy and PCHMP GATT services.
using System;
using System.Linq;
using System.Threading.Tasks;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using Windows.Devices.Enumeration;
using Windows.Foundation;
using Windows.Radio;

namespace Windows.Devices.Bluetooth
{
    public class BluetoothLEDevice : IDisposable
    {
        /// <summary>
        /// Service UUID and the UUID of its one characteristic.
        /// </summary>
        private static readonly string[][] SERVICES =
        {
            new[] { "fe25c237-0ece-443c-b0aa-e02033e7029d", "27b7570b-359e-45a3-91bb-cf7e70049bd2" },
            new[] { "9313b260-84d8-45d1-8ccb-bbb3b185aa28", "9313b261-84d8-45d1-8ccb-bbb3b185aa28" },
        };

        private readonly SimulatedDevice _device;

        private BluetoothLEDevice(SimulatedDevice device)
        {
            _device = device;
            _device.StatusChanged += () => ConnectionStatusChanged?.Invoke(this, null);
        }

        public event TypedEventHandler<BluetoothLEDevice, object> ConnectionStatusChanged;

        public ulong BluetoothAddress => _device.Address;
        public BluetoothConnectionStatus ConnectionStatus => _device.ConnectionStatus;
        public DeviceInformation DeviceInformation => new DeviceInformation(_device, null);

        /// <summary>
        /// Null when no low energy device has this id.
        /// </summary>
        public static Task<BluetoothLEDevice> FromIdAsync(string deviceId)
        {
            return Task.FromResult(Wrap(SimulatedRadio.FindById(deviceId)));
        }

        /// <summary>
        /// Null when no low energy device has this address.
        /// </summary>
        public static Task<BluetoothLEDevice> FromBluetoothAddressAsync(ulong bluetoothAddress)
        {
            return Task.FromResult(Wrap(SimulatedRadio.FindByAddress(bluetoothAddress)));
        }

        public static string GetDeviceSelectorFromConnectionStatus(BluetoothConnectionStatus connectionStatus)
        {
            return Aqs.Selector(true, "System.Devices.Aep.IsConnected", Aqs.Boolean(connectionStatus == BluetoothConnectionStatus.Connected));
        }

        public static string GetDeviceSelectorFromPairingState(bool pairingState)
        {
            return Aqs.Selector(true, "System.Devices.Aep.IsPaired", Aqs.Boolean(pairingState));
        }

        public Task<GattDeviceServicesResult> GetGattServicesAsync(BluetoothCacheMode cacheMode)
        {
            var services = SERVICES.Select(uuids => new GattDeviceService(_device, Guid.Parse(uuids[0]), Guid.Parse(uuids[1]))).ToList();
            return Task.FromResult(new GattDeviceServicesResult(GattCommunicationStatus.Success, services));
        }

        /// <summary>
        /// Closes the connection to the device.
        /// </summary>
        public void Dispose()
        {
            _device.SetStatus(BluetoothConnectionStatus.Disconnected);
        }

        private static BluetoothLEDevice Wrap(SimulatedDevice device)
        {
            return device == null || !device.IsLowEnergy ? null : new BluetoothLEDevice(device);
        }
    }
}
