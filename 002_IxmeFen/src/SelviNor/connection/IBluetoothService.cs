/*
 * Abstracts the Bluetooth adapter for BluetoothConnection, which calls Connect with a device
 * address and the serial port service id, then GetStream for the stream it reads and writes, and
 * RemoveDevice to unpair.
 */
using InTheHand.Net;
using InTheHand.Net.Bluetooth;
using System;
using System.IO;

namespace IxmeFen.SelviNor.connection
{
    /// <summary>
    /// Serial over classic Bluetooth to a DiveCAN host controller.
    /// </summary>
    public interface IBluetoothService
    {
        bool Connected();
        bool RemoveDevice(BluetoothAddress address);
        bool Pair(BluetoothAddress address, string pin);
        void SetRemotePin(string pin);
        void Connect(BluetoothAddress address, Guid service);
        Stream GetStream();
        void Disconnect();
        void DiscoverDevicesAsync(EventHandler<DiscoverDevicesEventArgs> onProgress, EventHandler<DiscoverDevicesEventArgs> onComplete, bool discoverableOnly);
    }
}
