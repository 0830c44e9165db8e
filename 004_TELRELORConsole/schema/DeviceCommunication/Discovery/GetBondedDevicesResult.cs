namespace TELRELOR_CONSOLE_SCHEMA.DeviceCommunication.Discovery
{
    /// <summary>
    /// Reply to "bondeddevices".
    /// </summary>
    public class GetBondedDevicesResult : OperationResult
    {
        public DiscoveredDevice[] BondedDevices { get; set; }
    }
}
