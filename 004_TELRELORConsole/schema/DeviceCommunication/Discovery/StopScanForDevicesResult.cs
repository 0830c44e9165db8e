namespace TELRELOR_CONSOLE_SCHEMA.DeviceCommunication.Discovery
{
    /// <summary>
    /// Reply to "stopscan".
    /// </summary>
    public class StopScanForDevicesResult : OperationResult
    {
    }
}
