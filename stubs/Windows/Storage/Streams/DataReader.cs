// Stand-in for Windows.Storage.Streams.DataReader of the Windows Runtime: loads bytes from an input
// stream into its buffer and hands them out.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;

namespace Windows.Storage.Streams
{
    public class DataReader : IDisposable
    {
        private readonly IInputStream _stream;
        private readonly List<byte> _loaded = new List<byte>();

        public DataReader(IInputStream inputStream)
        {
            _stream = inputStream;
        }

        public InputStreamOptions InputStreamOptions { get; set; }

        public uint UnconsumedBufferLength => (uint)_loaded.Count;

        /// <summary>
        /// Returns the number of bytes loaded by this call.
        /// </summary>
        public async Task<uint> LoadAsync(uint count)
        {
            var data = (await _stream.ReadAsync(new ArrayBuffer(new byte[count]), count, InputStreamOptions)).ToArray();
            _loaded.AddRange(data);
            return (uint)data.Length;
        }

        public IBuffer ReadBuffer(uint length)
        {
            var data = _loaded.Take((int)length).ToArray();
            _loaded.RemoveRange(0, data.Length);
            return data.AsBuffer();
        }

        public void Dispose()
        {
            _loaded.Clear();
        }
    }
}
