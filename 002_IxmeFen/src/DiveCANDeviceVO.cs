namespace IxmeFen
{
    /// <summary>
    /// One device on the dive computer's DiveCAN bus, as read by identifier during a device list.
    /// </summary>
    public class DiveCANDeviceVO
    {
        public int Id;
        public int ManufacturerId;
        public string Description;
        public string SerialNumber;
        public string SoftwareVersion;
        public string HardwareType;
        public string FirmwareLanguage;
        public bool LogUploadSupported;
        public uint LogMemAddress;
        public uint LogMemSize;
        public bool FirmwareDownloadSupported;
        public uint FirmwareMemAddress;
        public uint FirmwareMemMaxSize;
    }
}
