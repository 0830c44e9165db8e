// Stand-in for 32feet's InTheHand.Net.Sockets.BluetoothClient: a serial (RFCOMM) connection to a
// classic device of the simulated radio, bonding first with the PIN that was set.
using System;
using System.IO;
using System.Net.Sockets;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Devices.Bluetooth;
using Windows.Devices.Bluetooth.Rfcomm;
using Windows.Radio;
using Windows.Storage.Streams;

namespace InTheHand.Net.Sockets
{
    public class BluetoothClient
    {
        private SimulatedDevice _device;
        private RfcommLink _link;
        private string _pin;

        public bool Connected => _link != null && _device.ConnectionStatus == BluetoothConnectionStatus.Connected;

        public void SetPin(string pin)
        {
            _pin = pin;
        }

        /// <summary>
        /// Throws a SocketException when the device is not in range, offers no such service or
        /// refuses the PIN.
        /// </summary>
        public void Connect(BluetoothAddress address, Guid service)
        {
            var device = SimulatedRadio.FindByAddress(address.Value);
            if (device == null || device.IsLowEnergy || service != RfcommServiceId.SerialPort.Uuid)
                throw new SocketException((int)SocketError.HostNotFound);
            if (!device.Bonded && !Bluetooth.BluetoothSecurity.PairRequest(address, _pin))
                throw new SocketException((int)SocketError.AccessDenied);
            _device = device;
            _link = device.OpenRfcomm();
        }

        public Stream GetStream()
        {
            if (!Connected) throw new InvalidOperationException("Not connected.");
            // Each call returns a new stream over the simulated link, where 32feet returns a
            // NetworkStream.
            return new LinkStream(_link);
        }

        public void Close()
        {
            _device?.SetStatus(BluetoothConnectionStatus.Disconnected);
            _link = null;
        }

        /// <summary>
        /// The serial link as a stream: reads wait for what the device sends.
        /// </summary>
        private class LinkStream : Stream
        {
            private readonly RfcommLink _link;

            public LinkStream(RfcommLink link)
            {
                _link = link;
            }

            public override bool CanRead => true;
            public override bool CanSeek => false;
            public override bool CanWrite => true;
            public override long Length => throw new NotSupportedException();
            public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }

            public override int Read(byte[] buffer, int offset, int count)
            {
                var data = _link.ReadAsync(new byte[count].AsBuffer(), (uint)count, InputStreamOptions.Partial).Result.ToArray();
                Array.Copy(data, 0, buffer, offset, data.Length);
                return data.Length;
            }

            public override void Write(byte[] buffer, int offset, int count)
            {
                _link.WriteAsync(buffer.AsSpan(offset, count).ToArray().AsBuffer()).Wait();
            }

            public override void Flush()
            {
            }

            public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
            public override void SetLength(long value) => throw new NotSupportedException();
        }
    }
}
