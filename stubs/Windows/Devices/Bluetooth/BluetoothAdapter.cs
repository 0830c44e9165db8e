// Stand-in for Windows.Devices.Bluetooth.BluetoothAdapter: the simulated radio, a dual-mode
// adapter that supports classic and the low energy central role.
using System.Threading.Tasks;

namespace Windows.Devices.Bluetooth
{
    public class BluetoothAdapter
    {
        public bool IsClassicSupported => true;
        public bool IsCentralRoleSupported => true;

        public static Task<BluetoothAdapter> GetDefaultAsync()
        {
            return Task.FromResult(new BluetoothAdapter());
        }
    }
}
