// Stand-in for the Windows Runtime's Bluetooth enumerations (Windows.Devices.Bluetooth).
namespace Windows.Devices.Bluetooth
{
    public enum BluetoothConnectionStatus
    {
        Disconnected = 0,
        Connected = 1,
    }

    public enum BluetoothCacheMode
    {
        Cached = 0,
        Uncached = 1,
    }

    public enum BluetoothError
    {
        Success = 0,
    }
}
