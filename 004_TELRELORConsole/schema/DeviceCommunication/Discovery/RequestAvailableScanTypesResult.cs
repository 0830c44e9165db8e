using System.Collections.Generic;

namespace TELRELOR_CONSOLE_SCHEMA.DeviceCommunication.Discovery
{
    /// <summary>
    /// Reply to "scantypes": the ScanType values this machine supports.
    /// </summary>
    public class RequestAvailableScanTypesResult : OperationResult
    {
        public List<int> AvailableScanTypes { get; set; }
    }
}
