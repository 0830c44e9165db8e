// Stand-in for Windows.Devices.Bluetooth.BluetoothDevice: a classic device of the simulated radio.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Windows.Devices.Bluetooth.Rfcomm;
using Windows.Devices.Enumeration;
using Windows.Foundation;
using Windows.Radio;

namespace Windows.Devices.Bluetooth
{
    public class BluetoothDevice : IDisposable
    {
        private readonly SimulatedDevice _device;

        private BluetoothDevice(SimulatedDevice device)
        {
            _device = device;
            _device.StatusChanged += () => ConnectionStatusChanged?.Invoke(this, null);
        }

        public event TypedEventHandler<BluetoothDevice, object> ConnectionStatusChanged;

        public ulong BluetoothAddress => _device.Address;
        public BluetoothConnectionStatus ConnectionStatus => _device.ConnectionStatus;
        public BluetoothClassOfDevice ClassOfDevice => new BluetoothClassOfDevice(_device.ClassOfDevice);
        public DeviceInformation DeviceInformation => new DeviceInformation(_device, null);

        /// <summary>
        /// Null when no classic device has this id.
        /// </summary>
        public static Task<BluetoothDevice> FromIdAsync(string deviceId)
        {
            return Task.FromResult(Wrap(SimulatedRadio.FindById(deviceId)));
        }

        /// <summary>
        /// Null when no classic device has this address.
        /// </summary>
        public static Task<BluetoothDevice> FromBluetoothAddressAsync(ulong address)
        {
            return Task.FromResult(Wrap(SimulatedRadio.FindByAddress(address)));
        }

        public static string GetDeviceSelectorFromConnectionStatus(BluetoothConnectionStatus connectionStatus)
        {
            return Aqs.Selector(false, "System.Devices.Aep.IsConnected", Aqs.Boolean(connectionStatus == BluetoothConnectionStatus.Connected));
        }

        public static string GetDeviceSelectorFromBluetoothAddress(ulong bluetoothAddress)
        {
            return Aqs.Selector(false, "System.DeviceInterface.Bluetooth.DeviceAddress", bluetoothAddress.ToString("x12"));
        }

        public static string GetDeviceSelectorFromPairingState(bool pairingState)
        {
            return Aqs.Selector(false, "System.Devices.Aep.IsPaired", Aqs.Boolean(pairingState));
        }

        /// <summary>
        /// The serial port service is offered only once the device is bonded; before that the
        /// list is empty.
        /// </summary>
        public Task<RfcommDeviceServicesResult> GetRfcommServicesForIdAsync(RfcommServiceId serviceId)
        {
            var services = new List<RfcommDeviceService>();
            // Other service ids give an empty list and still report Success. The real call returns
            // whatever services the device advertises for that id.
            if (_device.Bonded && serviceId.Uuid == RfcommServiceId.SerialPort.Uuid)
                services.Add(new RfcommDeviceService(_device.Address, serviceId));
            return Task.FromResult(new RfcommDeviceServicesResult(BluetoothError.Success, services));
        }

        /// <summary>
        /// Closes the connection to the device.
        /// </summary>
        public void Dispose()
        {
            _device.SetStatus(BluetoothConnectionStatus.Disconnected);
        }

        private static BluetoothDevice Wrap(SimulatedDevice device)
        {
            return device == null || device.IsLowEnergy ? null : new BluetoothDevice(device);
        }
    }
}
