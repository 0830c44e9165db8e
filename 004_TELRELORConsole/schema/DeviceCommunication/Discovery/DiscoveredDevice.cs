namespace TELRELOR_CONSOLE_SCHEMA.DeviceCommunication.Discovery
{
    /// <summary>
    /// A device seen by a scan: Id is its hex address, ConnectionType 1 for classic, 2 for low
    /// energy, SignalStrength 0 when unknown.
    /// </summary>
    public class DiscoveredDevice
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public bool Bonded { get; set; }
        public bool Connected { get; set; }
        public int ConnectionType { get; set; }
        public int SignalStrength { get; set; }
    }
}
