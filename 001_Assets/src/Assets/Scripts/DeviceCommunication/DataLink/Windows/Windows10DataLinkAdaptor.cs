using System;
using System.Threading.Tasks;
using Assets.Scripts.DeviceCommunication.PlatformHelpers.Windows10;
using TELRELOR_CONSOLE_SCHEMA.Commands;

namespace Assets.Scripts.DeviceCommunication.DataLink.Windows
{
    /// <summary>
    /// The link to one device connected through the TELRELORDaemon: frames go out with
    /// "sendframe", come back with "readframe", and the daemon's frameready and
    /// devicedisconnected events for this device are raised as the link's own.
    /// </summary>
    public class Windows10DataLinkAdaptor : IDiveComputerDataLink
    {
        /// <summary>
        /// A send waits up to this many milliseconds for the daemon's reply.
        /// </summary>
        public const int SEND_TIMEOUT_MS = 5000;

        /// <summary>
        /// Added to a read's own timeout for the trip through the daemon.
        /// </summary>
        public const int DAEMON_MARGIN_MS = 2000;

        private readonly TELRELORDaemon _daemon;
        private readonly string _deviceId;

        public event EventHandler<string> OnDeviceDisconnected;
        public event EventHandler OnFrameReady;

        public int ConnectionType { get; }

        public Windows10DataLinkAdaptor(TELRELORDaemon daemon, string deviceId, int connectionType)
        {
            _daemon = daemon;
            _deviceId = deviceId;
            ConnectionType = connectionType;

            _daemon.FrameReady += (sender, id) =>
            {
                if (id == _deviceId) OnFrameReady?.Invoke(this, EventArgs.Empty);
            };
            _daemon.DeviceDisconnected += (sender, id) =>
            {
                if (id == _deviceId) OnDeviceDisconnected?.Invoke(this, id);
            };
        }

        public async Task<DataLinkSendResult> SendAsync(byte[] bytes)
        {
            var receipt = _daemon.SendCommand(new SendFrameCommand()
            {
                CommandName = "sendframe",
                DeviceID = _deviceId,
                Data = bytes
            });
            return await _daemon.ExpectResponse<DataLinkSendResult>(SEND_TIMEOUT_MS, receipt);
        }

        public async Task<DataLinkReadResult<byte[]>> readFrameAsync(int timeoutMs)
        {
            var receipt = _daemon.SendCommand(new ReadFrameCommand()
            {
                CommandName = "readframe",
                DeviceID = _deviceId,
                Timeout = timeoutMs
            });
            return await _daemon.ExpectResponse<DataLinkReadResult<byte[]>>(timeoutMs + DAEMON_MARGIN_MS, receipt);
        }

        public async Task<DisconnectFromDiveComputerResult> Disconnect()
        {
            var receipt = _daemon.SendCommand(new DisconnectCommand()
            {
                CommandName = "disconnect",
                DeviceID = _deviceId
            });
            return await _daemon.ExpectResponse<DisconnectFromDiveComputerResult>(SEND_TIMEOUT_MS, receipt);
        }

        /// <summary>
        /// The frames waiting to be read; 0 when the daemon cannot tell.
        /// </summary>
        public async Task<int> GetFramesAvailable()
        {
            var receipt = _daemon.SendCommand(new GetFramesAvailableCommand()
            {
                CommandName = "frames",
                DeviceID = _deviceId
            });
            var result = await _daemon.ExpectResponse<DataLinkReadResult<int>>(SEND_TIMEOUT_MS, receipt);
            return result.Success ? result.Data : 0;
        }
    }
}
