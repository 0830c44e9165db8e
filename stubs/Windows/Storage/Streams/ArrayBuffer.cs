// Stand-in for the Windows Runtime's buffer object behind IBuffer: a byte array.
namespace Windows.Storage.Streams
{
    internal class ArrayBuffer : IBuffer
    {
        public ArrayBuffer(byte[] bytes)
        {
            Bytes = bytes;
        }

        public byte[] Bytes { get; }
        public uint Length => (uint)Bytes.Length;
    }
}
