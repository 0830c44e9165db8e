// Stand-in for an RFCOMM serial channel to a classic device: bytes written go to the device's dive
// computer, its replies wait here to be read.
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage.Streams;

namespace Windows.Radio
{
    internal class RfcommLink : IInputStream, IOutputStream
    {
        private readonly SimulatedDevice _device;
        private readonly List<byte> _received = new List<byte>();
        private readonly SemaphoreSlim _dataArrived = new SemaphoreSlim(0);
        private bool _closed;

        public RfcommLink(SimulatedDevice device)
        {
            _device = device;
        }

        public Task<uint> WriteAsync(IBuffer buffer)
        {
            if (_closed) throw new System.IO.IOException("The Bluetooth connection is closed.");
            var reply = _device.Exchange(buffer.ToArray());
            if (reply.Length > 0)
            {
                lock (_received) _received.AddRange(reply);
                _dataArrived.Release();
            }
            return Task.FromResult(buffer.Length);
        }

        /// <summary>
        /// Waits for data; Partial returns what has arrived (up to count), otherwise it waits for
        /// count bytes. A closed link returns what is left, possibly nothing.
        /// </summary>
        public async Task<IBuffer> ReadAsync(IBuffer buffer, uint count, InputStreamOptions options)
        {
            while (true)
            {
                lock (_received)
                {
                    if (_closed || _received.Count >= count || (options == InputStreamOptions.Partial && _received.Count > 0))
                    {
                        var data = _received.Take((int)count).ToArray();
                        _received.RemoveRange(0, data.Length);
                        return data.AsBuffer();
                    }
                }
                await _dataArrived.WaitAsync();
            }
        }

        public void Close()
        {
            _closed = true;
            _dataArrived.Release();
        }
    }
}
