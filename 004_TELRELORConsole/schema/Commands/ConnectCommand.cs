namespace TELRELOR_CONSOLE_SCHEMA.Commands
{
    /// <summary>
    /// "connect" with DeviceID and ConnectionType.
    /// </summary>
    public class ConnectCommand : DeviceConnectionCommand
    {
    }
}
