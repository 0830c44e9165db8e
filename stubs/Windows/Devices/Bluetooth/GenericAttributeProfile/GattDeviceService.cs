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

        public Task<GattCharacteristicsResult> GetCharacteristicsForUuidAsync(Guid characteristicUuid, BluetoothCacheMode cacheMode)
        {
            var found = new List<GattCharacteristic>();
            if (_characteristic.Uuid == characteristicUuid) found.Add(_characteristic);
            return Task.FromResult(new GattCharacteristicsResult(GattCommunicationStatus.Success, found));
        }
    }
}
