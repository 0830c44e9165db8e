using System;
using System.Threading.Tasks;
using Assets.Scripts.DeviceCommunication.Application;
using Assets.Scripts.DeviceCommunication.Application.AOBT;
using Assets.Scripts.DeviceCommunication.DataLink.Windows;
using Assets.Scripts.DeviceCommunication.Helpers.Communicators;
using Assets.Scripts.DeviceCommunication.PlatformHelpers.Windows10;
using Assets.Scripts.Persistence.LocalCache;
using TELRELOR_CONSOLE_SCHEMA.Commands;

namespace Assets.Scripts.DeviceCommunication.Connection.Windows
{
    /// <summary>
    /// Connects to dive computers through the TELRELORDaemon. A connected device gets a data link
    /// over the daemon and the communicator of its protocol: AOBT (protocol 2) over the legacy
    /// DiveCAN communicator, or the legacy communicator alone for a one-time connection.
    /// </summary>
    public class Windows10DeviceConnectorAdaptor : IDeviceConnector
    {
        /// <summary>
        /// The protocol that the console reports for an AOBT (PCHMP) dive computer.
        /// </summary>
        public const int AOBT_PROTOCOL = 2;

        /// <summary>
        /// Connecting reads the device's services, which takes longer than other requests.
        /// </summary>
        public const int CONNECT_TIMEOUT_MS = 30000;

        public const int PROTOCOLS_TIMEOUT_MS = 10000;

        private readonly TELRELORDaemon _daemon;
        private readonly ILocalCache _localCache;

        public event EventHandler<ConnectToDiveComputerResult> DiveComputerConnectResult;

        public Windows10DeviceConnectorAdaptor(TELRELORDaemon daemon, ILocalCache localCache)
        {
            _daemon = daemon;
            _localCache = localCache;
        }

        /// <summary>
        /// The result is raised by DiveComputerConnectResult, on the main thread when an
        /// EventProcessor runs.
        /// </summary>
        public async void ConnectToDevice(string deviceId, int connectionType)
        {
            var receipt = _daemon.SendCommand(new ConnectCommand()
            {
                CommandName = "connect",
                DeviceID = deviceId,
                ConnectionType = connectionType
            });
            var result = await _daemon.ExpectResponse<ConnectToDiveComputerResult>(CONNECT_TIMEOUT_MS, receipt);
            result.DeviceId = deviceId;
            if (result.Success)
            {
                result.ConnectedDevice = CreateConnectedDevice(result);
            }
            TELRELORDaemon.Raise(() => DiveComputerConnectResult?.Invoke(this, result));
        }

        public async Task<ConnectionProtocolResult> GetAvailableConnectionProtocols(string deviceId, int connectionType)
        {
            var receipt = _daemon.SendCommand(new GetProtocolsCommand()
            {
                CommandName = "protocols",
                DeviceID = deviceId,
                ConnectionType = connectionType
            });
            return await _daemon.ExpectResponse<ConnectionProtocolResult>(PROTOCOLS_TIMEOUT_MS, receipt);
        }

        private IConnectedDevice CreateConnectedDevice(ConnectToDiveComputerResult result)
        {
            var dataLink = new Windows10DataLinkAdaptor(_daemon, result.DeviceId, result.ConnectionType);
            var legacyCommunicator = new BluetoothCommunicator(dataLink);
            if (result.ConnectionProtocol == AOBT_PROTOCOL)
            {
                return new ConnectedAOBTDevice()
                {
                    DeviceId = result.DeviceId,
                    ConnectionType = result.ConnectionType,
                    ConnectionProtocol = result.ConnectionProtocol,
                    Communicator = new AOBTCommunicator(dataLink, legacyCommunicator, _localCache)
                };
            }
            return new ConnectedOneTimeDevice()
            {
                DeviceId = result.DeviceId,
                ConnectionType = result.ConnectionType,
                ConnectionProtocol = result.ConnectionProtocol,
                Communicator = legacyCommunicator
            };
        }
    }
}
