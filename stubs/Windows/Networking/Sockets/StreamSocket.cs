// Stand-in for Windows.Networking.Sockets.StreamSocket of the Windows Runtime, for Bluetooth RFCOMM
// connections: the host name is the device's address, the service the serial port service.
using System;
using System.Globalization;
using System.Threading.Tasks;
using Windows.Radio;
using Windows.Storage.Streams;

namespace Windows.Networking.Sockets
{
    public class StreamSocket : IDisposable
    {
        private RfcommLink _link;

        public IInputStream InputStream => _link;
        public IOutputStream OutputStream => _link;

        /// <summary>
        /// Fails like a refused connection unless the host is a bonded classic device in range.
        /// </summary>
        public Task ConnectAsync(HostName remoteHostName, string remoteServiceName, SocketProtectionLevel protectionLevel)
        {
            var device = SimulatedRadio.FindByAddress(ulong.Parse(remoteHostName.RawName.Trim('(', ')').Replace(":", ""), NumberStyles.HexNumber));
            if (device == null || device.IsLowEnergy || !device.Bonded)
                throw new InvalidOperationException("No connection could be made to " + remoteHostName.RawName + " " + remoteServiceName);
            _link = device.OpenRfcomm();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Closes the connection.
        /// </summary>
        public void Dispose()
        {
            _link?.Close();
        }
    }
}
