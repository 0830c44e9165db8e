using Windows.Devices.Enumeration;

namespace DeviceEnumeration
{
    /// <summary>
    /// A device found while looking for the dive computer.
    /// </summary>
    public class DeviceInformationDisplay
    {
        public DeviceInformation DeviceInformation { get; }

        public DeviceInformationDisplay(DeviceInformation deviceInformation)
        {
            DeviceInformation = deviceInformation;
        }
    }
}
