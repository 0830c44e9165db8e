// Stand-in for Windows.Storage.Streams.IInputStream of the Windows Runtime.
using System.Threading.Tasks;

namespace Windows.Storage.Streams
{
    public interface IInputStream
    {
        Task<IBuffer> ReadAsync(IBuffer buffer, uint count, InputStreamOptions options);
    }
}
