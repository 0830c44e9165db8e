// Stand-in for Windows.Devices.Bluetooth.BluetoothClassOfDevice of the Windows Runtime.
namespace Windows.Devices.Bluetooth
{
    public class BluetoothClassOfDevice
    {
        public BluetoothClassOfDevice(uint rawValue)
        {
            RawValue = rawValue;
        }

        public uint RawValue { get; }
    }
}
