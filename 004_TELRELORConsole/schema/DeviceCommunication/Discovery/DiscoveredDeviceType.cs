namespace TELRELOR_CONSOLE_SCHEMA.DeviceCommunication.Discovery
{
    /// <summary>
    /// Connection type of a device that could not be opened as classic or low energy.
    /// </summary>
    public enum DiscoveredDeviceType
    {
        Invalid = 0,
    }
}
