using InTheHand.Net;
using InTheHand.Net.Bluetooth;
using InTheHand.Net.Sockets;
using IxmeFen.SelviNor.@event;
using System;
using System.IO;

namespace IxmeFen.SelviNor.connection.bluetooth
{
    /// <summary>
    /// Provides Serial over Bluetooth connection to DiveCAN host controller, such as a dive computer
    /// </summary>
    public class ThirtyTwoFeetBluetoothService : IBluetoothService
    {
        
        /// <summary>
        /// Every operation except pairing and device removal goes through this client. The caller
        /// supplies the first one, and a new one replaces it after each disconnect.
        /// </summary>
        private BluetoothClient _client;

        /// <summary>
        /// Creates new instance of ThirtyTwoFeetBluetoothService object
        /// </summary>
        public ThirtyTwoFeetBluetoothService(BluetoothClient client)
        {
            _client = client;
        }


        /// <summary>
        /// Checks and returns connection state.
        /// </summary>
        /// <returns>Returns true if bluetooth client is connected, false otherwise.</returns>
        public bool Connected()
        {
            return _client.Connected;
        }

        /// <summary>
        /// Removes bluetooth device from sustem paired list.
        /// </summary>
        /// <param name="address">address of the device</param>       
        public bool RemoveDevice(BluetoothAddress address)
        {
            // Acts on the system's paired-device list, not on the current connection.
            return BluetoothSecurity.RemoveDevice(address);
        }

        public bool Pair(BluetoothAddress address, string pin)
        {
            // The pin is handed to the OS pairing request. The result is whether that request
            // succeeded.
            return BluetoothSecurity.PairRequest(address, pin);
        }

        public void SetRemotePin(string pin)
        {
            _client.SetPin(pin);
        }


        /// <summary>
        /// Perform async connection to host controller.
        /// </summary>
        /// <param name="address">address of the device</param>
        /// <param name="service">service id for SPP service (normaly 00001101-0000-1000-8000-00805F9B34FB )</param>
        public void Connect(BluetoothAddress address, Guid service)
        {
            _client.Connect(address, service);
        }

        public Stream GetStream()
        {
            // The stream belongs to _client, so Disconnect closes the client that backs it.
            return _client.GetStream();
        }

        public void Disconnect()
        {
            _client.Close();
            _client = new BluetoothClient();
        }



        public void DiscoverDevicesAsync(EventHandler<DiscoverDevicesEventArgs> onProgress, EventHandler<DiscoverDevicesEventArgs> onComplete, bool discoverableOnly)
        {
            // Each call creates a new component, so the handlers are attached only to this
            // discovery run.
            BluetoothComponent bluetoothComponentClient = new BluetoothComponent(_client);
            bluetoothComponentClient.DiscoverDevicesProgress += onProgress;
            bluetoothComponentClient.DiscoverDevicesComplete += onComplete;
            // Returns up to 255 devices and includes authenticated, remembered and unknown
            // devices. discoverableOnly limits the results to devices that are currently
            // discoverable.
            bluetoothComponentClient.DiscoverDevicesAsync(255, true, true, true, discoverableOnly, null);
        }
    }
}
