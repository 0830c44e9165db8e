// Stand-in for 32feet's InTheHand.Net.BluetoothAddress: the 48-bit address of a classic device.
namespace InTheHand.Net
{
    public class BluetoothAddress
    {
        public BluetoothAddress(ulong address)
        {
            Value = address;
        }

        public ulong Value { get; }
    }
}
