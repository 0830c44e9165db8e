// Stand-in for Windows.Devices.Bluetooth.Rfcomm.RfcommDeviceServicesResult of the Windows Runtime.
using System.Collections.Generic;

namespace Windows.Devices.Bluetooth.Rfcomm
{
    public class RfcommDeviceServicesResult
    {
        internal RfcommDeviceServicesResult(BluetoothError error, IReadOnlyList<RfcommDeviceService> services)
        {
            Error = error;
            Services = services;
        }

        public BluetoothError Error { get; }
        public IReadOnlyList<RfcommDeviceService> Services { get; }
    }
}
