// Stand-in for Windows.Devices.Bluetooth.Rfcomm.RfcommServiceId of the Windows Runtime.
using System;

namespace Windows.Devices.Bluetooth.Rfcomm
{
    /// <summary>
    /// Unlike Windows, offers no FromUuid factory.
    /// </summary>
    public class RfcommServiceId
    {
        private RfcommServiceId(Guid uuid)
        {
            Uuid = uuid;
        }

        public Guid Uuid { get; }

        public static RfcommServiceId SerialPort { get; } = new RfcommServiceId(Guid.Parse("00001101-0000-1000-8000-00805F9B34FB"));
    }
}
