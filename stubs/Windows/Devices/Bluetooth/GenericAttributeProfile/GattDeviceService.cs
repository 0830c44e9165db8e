// Stand-in for Windows.Devices.Bluetooth.GenericAttributeProfile.GattDeviceService: a GATT service
// of a simulated low energy device with its one data characteristic.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Windows.Radio;

namespace Windows.Devices.Bluetooth.GenericAttributeProfile
{
    public class GattDeviceService
    {
        private readonly GattCharacteristic _characteristic;

        internal GattDeviceService(SimulatedDevice device, Guid uuid, Guid characteristicUuid)
        {
            Uuid = uuid;
            _characteristic = new GattCharacteristic(device, this, characteristicUuid);
        }

        public Guid Uuid { get; }
        public GattSession Session { get; } = new GattSession();

        /// <summary>
        /// Every simulated low energy device offers the same services, so the selector names the
        /// low energy devices.
        /// </summary>
        public static string GetDeviceSelectorFromUuid(Guid serviceUuid)
        {
            return "System.Devices.Aep.ProtocolId:=\"" + Guid.Parse(SimulatedDevice.LE_PROTOCOL_ID).ToString("B") + "\"";
        }

        /// <summary>
        /// The dive computer service of the low energy device with this id; null when there is none.
        /// </summary>
        public static async Task<GattDeviceService> FromIdAsync(string deviceId)
        {
            var device = await BluetoothLEDevice.FromIdAsync(deviceId);
            return device == null ? null : (await device.GetGattServicesAsync(BluetoothCacheMode.Uncached)).Services[0];
        }

        public IReadOnlyList<GattCharacteristic> GetCharacteristics(Guid characteristicUuid)
        {
            return GetCharacteristicsForUuidAsync(characteristicUuid, BluetoothCacheMode.Uncached).Result.Characteristics;
        }

        public Task<GattCharacteristicsResult> GetCharacteristicsForUuidAsync(Guid characteristicUuid, BluetoothCacheMode cacheMode)
        {
            var found = new List<GattCharacteristic>();
            if (_characteristic.Uuid == characteristicUuid) found.Add(_characteristic);
            return Task.FromResult(new GattCharacteristicsResult(GattCommunicationStatus.Success, found));
        }
    }
}
