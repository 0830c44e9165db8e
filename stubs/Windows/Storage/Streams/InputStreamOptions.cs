// Stand-in for Windows.Storage.Streams.InputStreamOptions of the Windows Runtime.
namespace Windows.Storage.Streams
{
    public enum InputStreamOptions
    {
        None = 0,
        Partial = 1,
    }
}
