// Stand-in for the AsBuffer/ToArray extensions of System.Runtime.InteropServices.WindowsRuntime.
using Windows.Storage.Streams;

namespace System.Runtime.InteropServices.WindowsRuntime
{
    public static class WindowsRuntimeBufferExtensions
    {
        public static IBuffer AsBuffer(this byte[] source)
        {
            return new ArrayBuffer(source);
        }

        public static byte[] ToArray(this IBuffer source)
        {
            // Only an ArrayBuffer converts here: any other IBuffer throws InvalidCastException in
            // this stub, whereas the library's ToArray copies the bytes of any IBuffer.
            return (byte[])((ArrayBuffer)source).Bytes.Clone();
        }
    }
}
