using System;
using System.Threading.Tasks;
using TELRELOR.DeviceCommunication.Discovery;
using TELRELOR_CONSOLE_SCHEMA.DeviceCommunication.DataLink;

namespace TELRELOR.DeviceCommunication.DataLink
{
    /// <summary>
    /// Interface representing a data connection to a dive computer 
    /// </summary>
    public interface IDiveComputerDataLink
    {
        /// <summary>
        /// Carries the device address as an uppercase hex string.
        /// </summary>
        event EventHandler<string> OnDeviceDisconnected;

        /// <summary>
        /// Raised after a complete frame has been queued, so a readFrameAsync call that follows
        /// should find it at once.
        /// </summary>
        event EventHandler OnFrameReady;

        /// <summary>
        /// Tell the data layer to send the given bytes to the data device
        /// </summary>
        /// <param name="bytes">The data to send through the layer to the device</param>
        Task<DataLinkSendResult> SendAsync(byte[] bytes);

        /// <summary>
        /// Request the next frame from the data layer.
        /// If the data link has a frame ready for consumption, it will add it to the response and set Success to true in the result.    
        /// </summary>
        /// <returns>The object containing the requested frame if it was available and Success==true, or status information detailing why it is not available</returns>
        Task<DataLinkReadResult<byte[]>> readFrameAsync(int timeoutMs);

        /// <summary>
        /// Returns a failed result with code 12 when the device is already disconnected.
        /// </summary>
        Task<DisconnectFromDiveComputerResult> Disconnect();
        // 2 for LE, 1 for Classic
        int ConnectionType { get; }
        /// <summary>
        /// The classic link always returns 1; the LE link returns the value it was built with.
        /// </summary>
        int ConnectionProtocol{ get; }
        
        /// <summary>
        /// In the classic link this counts all received frames, in the LE link only unread ones.
        /// </summary>
        int FramesReady { get; }
    }
}
