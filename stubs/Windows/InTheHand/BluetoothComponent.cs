// Stand-in for 32feet's InTheHand.Net.Bluetooth.BluetoothComponent: asynchronous discovery of the
// classic devices of the simulated radio.
using System;
using System.Linq;
using System.Threading.Tasks;
using InTheHand.Net.Sockets;
using Windows.Radio;

namespace InTheHand.Net.Bluetooth
{
    public class BluetoothComponent
    {
        public BluetoothComponent(BluetoothClient client)
        {
        }

        public event EventHandler<DiscoverDevicesEventArgs> DiscoverDevicesProgress;
        public event EventHandler<DiscoverDevicesEventArgs> DiscoverDevicesComplete;

        /// <summary>
        /// Reports each classic device as it is found, then all of them. Authenticated and
        /// remembered take bonded devices, unknown the others; every simulated device is
        /// discoverable.
        /// </summary>
        public void DiscoverDevicesAsync(int maxDevices, bool authenticated, bool remembered, bool unknown, bool discoverableOnly, object state)
        {
            Task.Run(async () =>
            {
                var found = SimulatedRadio.Devices.Where(device => !device.IsLowEnergy && (device.Bonded ? authenticated || remembered : unknown))
                                          .Take(maxDevices)
                                          .Select(device => new BluetoothAddress(device.Address))
                                          .ToArray();
                foreach (var address in found)
                {
                    await Task.Delay(SimulatedRadio.SCAN_INTERVAL_MS);
                    DiscoverDevicesProgress?.Invoke(this, new DiscoverDevicesEventArgs(new[] { address }));
                }
                DiscoverDevicesComplete?.Invoke(this, new DiscoverDevicesEventArgs(found));
            });
        }
    }

    public class DiscoverDevicesEventArgs : EventArgs
    {
        public DiscoverDevicesEventArgs(BluetoothAddress[] devices)
        {
            Devices = devices;
        }

        public BluetoothAddress[] Devices { get; }
    }
}
