namespace TELRELOR_CONSOLE_SCHEMA.DeviceCommunication.Connection
{
    /// <summary>
    /// Reply to "connect": the link type (1 classic, 2 low energy) and its protocol.
    /// </summary>
    public class ConnectionResult : OperationResult
    {
        public string DeviceId { get; set; }
        public int ConnectionType { get; set; }
        public int ConnectionProtocol { get; set; }
    }
}
