using System.Collections.Generic;
using TELRELOR_CONSOLE_SCHEMA;

namespace TELRELOR.DeviceCommunication.Discovery
{
    /// <summary>
    /// Reply to "protocols": 1 for DiveCAN, 2 for PCHMP, 0 for unknown.
    /// </summary>
    public class QueryConnectionProtocolResult : OperationResult
    {
        public List<int> ConnectionProtocols { get; set; }
    }
}
