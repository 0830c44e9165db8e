/*
 * Starts a connection to a device given its ID and connection type, reports the outcome through
 * DiveComputerConnectResult, and queries the available protocols asynchronously.
 */
using System;
using System.Threading.Tasks;
using Assets.Scripts.DeviceCommunication.Discovery;

namespace Assets.Scripts.DeviceCommunication.Connection
{
    public interface IDeviceConnector
    {
        event EventHandler<ConnectToDiveComputerResult> DiveComputerConnectResult;

        void ConnectToDevice(string deviceId, int connectionType);

        Task<ConnectionProtocolResult> GetAvailableConnectionProtocols(string deviceId, int connectionType);
    }
}
