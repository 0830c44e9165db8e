// Stand-in for Windows.Storage.Streams.DataWriter of the Windows Runtime: collects bytes and
// writes them to the output stream on StoreAsync.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;

namespace Windows.Storage.Streams
{
    public class DataWriter : IDisposable
    {
        private readonly IOutputStream _stream;
        private readonly List<byte> _pending = new List<byte>();

        public DataWriter(IOutputStream outputStream)
        {
            _stream = outputStream;
        }

        public void WriteBytes(byte[] value)
        {
            _pending.AddRange(value);
        }

        /// <summary>
        /// Returns the number of bytes written.
        /// </summary>
        public async Task<uint> StoreAsync()
        {
            var data = _pending.ToArray();
            _pending.Clear();
            return await _stream.WriteAsync(data.AsBuffer());
        }

        public void Dispose()
        {
            _pending.Clear();
        }
    }
}
