// Stand-in for Windows.Devices.Enumeration.DeviceInformationUpdate of the Windows Runtime.
namespace Windows.Devices.Enumeration
{
    public class DeviceInformationUpdate
    {
        public string Id { get; }
        public DeviceInformationKind Kind { get; }
    }
}
