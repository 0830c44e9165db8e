// Stand-in for Windows.Devices.Bluetooth.GenericAttributeProfile.GattCharacteristic: the data
// characteristic of a simulated device. Each written packet is [packet count, packet index,
// payload]; the payload goes to the device's dive computer, and its reply comes back as
// notifications in the same packet form, on another thread.
using System;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Radio;
using Windows.Storage.Streams;

namespace Windows.Devices.Bluetooth.GenericAttributeProfile
{
    public class GattCharacteristic
    {
        private const int HEADER_BYTES = 2;
        private readonly SimulatedDevice _device;
        private bool _notifying;
        private Task _notifications = Task.CompletedTask;

        internal GattCharacteristic(SimulatedDevice device, GattDeviceService service, Guid uuid)
        {
            _device = device;
            Service = service;
            Uuid = uuid;
        }

        public event TypedEventHandler<GattCharacteristic, GattValueChangedEventArgs> ValueChanged;

        public Guid Uuid { get; }
        public GattDeviceService Service { get; }

        /// <summary>
        /// Opens the connection to the device; Notify starts the notifications.
        /// </summary>
        public Task<GattCommunicationStatus> WriteClientCharacteristicConfigurationDescriptorAsync(GattClientCharacteristicConfigurationDescriptorValue clientCharacteristicConfigurationDescriptorValue)
        {
            _notifying = clientCharacteristicConfigurationDescriptorValue == GattClientCharacteristicConfigurationDescriptorValue.Notify;
            _device.SetStatus(BluetoothConnectionStatus.Connected);
            return Task.FromResult(GattCommunicationStatus.Success);
        }

        public async Task<GattWriteResult> WriteClientCharacteristicConfigurationDescriptorWithResultAsync(GattClientCharacteristicConfigurationDescriptorValue clientCharacteristicConfigurationDescriptorValue)
        {
            return new GattWriteResult(await WriteClientCharacteristicConfigurationDescriptorAsync(clientCharacteristicConfigurationDescriptorValue));
        }

        /// <summary>
        /// Unreachable once the device is disconnected.
        /// </summary>
        public Task<GattCommunicationStatus> WriteValueAsync(IBuffer value, GattWriteOption writeOption)
        {
            if (_device.ConnectionStatus != BluetoothConnectionStatus.Connected)
                return Task.FromResult(GattCommunicationStatus.Unreachable);
            var reply = _device.Exchange(value.ToArray().Skip(HEADER_BYTES).ToArray());
            var packetPayload = Service.Session.MaxPduSize - HEADER_BYTES;
            var packets = reply.Chunk(packetPayload).ToArray();
            // Like a radio, notifications arrive on another thread, one reply after the other.
            lock (_device)
            {
                _notifications = _notifications.ContinueWith(_ =>
                {
                    for (var i = 0; _notifying && i < packets.Length; i++)
                    {
                        var packet = new byte[] { (byte)packets.Length, (byte)i }.Concat(packets[i]).ToArray();
                        ValueChanged?.Invoke(this, new GattValueChangedEventArgs(packet.AsBuffer()));
                    }
                }, TaskScheduler.Default);
            }
            return Task.FromResult(GattCommunicationStatus.Success);
        }
    }
}
