using System.Collections.Generic;
using Assets.Scripts.DeviceCommunication.Application;
using Assets.Scripts.DeviceCommunication.Helpers;
using TELRELOR_CONSOLE_SCHEMA;

namespace Assets.Scripts.DeviceCommunication.Connection
{
    /// <summary>
    /// Reply to "connect" (device, link type and protocol); on success ConnectedDevice is a
    /// ConnectedAOBTDevice (protocol 2) or a ConnectedOneTimeDevice.
    /// </summary>
    public class ConnectToDiveComputerResult : TELRELOR_CONSOLE_SCHEMA.DeviceCommunication.Connection.ConnectionResult, IResponseDTO
    {
        public IConnectedDevice ConnectedDevice { get; set; }
    }

    /// <summary>
    /// Reply to "protocols": 1 for DiveCAN, 2 for PCHMP (AOBT), 0 for unknown.
    /// </summary>
    public class ConnectionProtocolResult : OperationResult, IResponseDTO
    {
        public List<int> ConnectionProtocols { get; set; }
    }
}
