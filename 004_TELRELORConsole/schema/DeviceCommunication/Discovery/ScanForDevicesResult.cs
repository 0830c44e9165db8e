namespace TELRELOR_CONSOLE_SCHEMA.DeviceCommunication.Discovery
{
    /// <summary>
    /// Reply to "scan": the scan type actually started.
    /// </summary>
    public class ScanForDevicesResult : OperationResult
    {
        public int InitiatedScanType { get; set; }
    }
}
