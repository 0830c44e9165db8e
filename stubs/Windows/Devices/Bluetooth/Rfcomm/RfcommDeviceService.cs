// Stand-in for Windows.Devices.Bluetooth.Rfcomm.RfcommDeviceService: a service of a classic device
// that a StreamSocket connects to by host name and service name.
using System.Linq;
using Windows.Networking;

namespace Windows.Devices.Bluetooth.Rfcomm
{
    public class RfcommDeviceService
    {
        internal RfcommDeviceService(ulong address, RfcommServiceId serviceId)
        {
            ConnectionHostName = new HostName("(" + string.Join(":", address.ToString("X12").Chunk(2).Select(pair => new string(pair))) + ")");
            ServiceId = serviceId;
        }

        public HostName ConnectionHostName { get; }
        public string ConnectionServiceName => ServiceId.Uuid.ToString("B");
        public RfcommServiceId ServiceId { get; }
    }
}
