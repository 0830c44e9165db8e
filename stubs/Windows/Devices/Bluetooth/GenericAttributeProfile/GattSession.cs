// Stand-in for Windows.Devices.Bluetooth.GenericAttributeProfile.GattSession of the Windows Runtime.
namespace Windows.Devices.Bluetooth.GenericAttributeProfile
{
    public class GattSession
    {
        public bool MaintainConnection { get; set; }

        /// <summary>
        /// The largest packet, in bytes, that one write or notification carries.
        /// </summary>
        public ushort MaxPduSize => 59;
    }
}
