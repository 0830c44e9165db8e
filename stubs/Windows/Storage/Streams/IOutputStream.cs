// Stand-in for Windows.Storage.Streams.IOutputStream of the Windows Runtime.
using System.Threading.Tasks;

namespace Windows.Storage.Streams
{
    public interface IOutputStream
    {
        Task<uint> WriteAsync(IBuffer buffer);
    }
}
