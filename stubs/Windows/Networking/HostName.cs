// Stand-in for Windows.Networking.HostName of the Windows Runtime.
namespace Windows.Networking
{
    public class HostName
    {
        public HostName(string hostName)
        {
            RawName = hostName;
        }

        public string RawName { get; }
    }
}
