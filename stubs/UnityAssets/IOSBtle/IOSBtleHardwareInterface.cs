// Stand-in for the iOS Bluetooth LE plugin (the native CoreBluetooth bridge the iOS discoverer
// drives). This is a desktop, where no CoreBluetooth exists: each call refuses with an exception, as
// the engine's Android bridge does off Android.
using System;

namespace Assets.Plugins
{
    public class IOSBtleHardwareInterface
    {
        public void Initialize(bool asCentral, bool asPeripheral, Action onInitialized, Action<string> onError,
            Action<string> onConnected, Action<string, string> onServiceDiscovered,
            Action<string, string, string> onCharacteristicDiscovered, Action<string> onDisconnected,
            Action<string, string, string> onNotified, Action<string, string, byte[]> onValueRead,
            Action<string> onWritten)
        {
            throw NotOnIOS();
        }

        public void ScanForPeripheralsWithServices(string[] serviceUuids, Action<string, string, string> onDiscovered,
            Action<string, string, int, byte[]> onAdvertisingInfo, bool allowDuplicates)
        {
            throw NotOnIOS();
        }

        public void StopScan()
        {
            throw NotOnIOS();
        }

        private static Exception NotOnIOS()
        {
            return new PlatformNotSupportedException("Bluetooth LE through CoreBluetooth needs iOS; this is a desktop.");
        }
    }
}
