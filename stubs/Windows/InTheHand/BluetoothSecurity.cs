// Stand-in for 32feet's InTheHand.Net.Bluetooth.BluetoothSecurity: bonding with the classic
// devices of the simulated radio.
using Windows.Radio;

namespace InTheHand.Net.Bluetooth
{
    public static class BluetoothSecurity
    {
        /// <summary>
        /// Bonds when the device is in range and the PIN is its own.
        /// </summary>
        public static bool PairRequest(BluetoothAddress device, string pin)
        {
            var found = SimulatedRadio.FindByAddress(device.Value);
            if (found == null || found.IsLowEnergy || found.Pin != pin) return false;
            found.Bonded = true;
            return true;
        }

        /// <summary>
        /// Removes the bond; false when the device was not bonded.
        /// </summary>
        public static bool RemoveDevice(BluetoothAddress device)
        {
            var found = SimulatedRadio.FindByAddress(device.Value);
            if (found == null || !found.Bonded) return false;
            found.Bonded = false;
            return true;
        }
    }
}
