// Stand-in for Windows.Networking.Sockets.SocketProtectionLevel of the Windows Runtime.
namespace Windows.Networking.Sockets
{
    public enum SocketProtectionLevel
    {
        PlainSocket = 0,
    }
}
