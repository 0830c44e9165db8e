using System;
using System.Threading.Tasks;
using Assets.Scripts.DeviceCommunication.Discovery;

namespace Assets.Scripts.DeviceCommunication.DataLink
{
    /// <summary>
    /// One physical link; higher layers build commands on top of raw frames.
    /// </summary>
    public interface IDiveComputerDataLink
    {
        /// <summary>
        /// Invoked when a device disconnects.  This is not the result of an intentional disconnect.
        /// </summary>
        event EventHandler<string> OnDeviceDisconnected;

        /// <summary>
        /// Sends data back to the dive computer
        /// </summary>
        /// <param name="bytes">The data to send</param>
        Task<DataLinkSendResult> SendAsync(byte[] bytes);

        /// <summary>
        /// Read a single frame (uninterreupted clump of data) from the dive computer
        /// </summary>
        Task<DataLinkReadResult<byte[]>> readFrameAsync(int timeoutMs);

        /// <summary>
        /// Signals that a frame is waiting; read it with readFrameAsync.
        /// </summary>
        event EventHandler OnFrameReady;

        /// <summary>
        /// Sends a disconnection request to all devices
        /// </summary>
        Task<DisconnectFromDiveComputerResult> Disconnect();
        
        int ConnectionType { get; }

        /// <summary>
        /// Lets callers poll the frame count instead of blocking in a read.
        /// </summary>
        Task<int> GetFramesAvailable();
    }
}
