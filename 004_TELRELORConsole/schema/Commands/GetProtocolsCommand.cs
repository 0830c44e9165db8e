namespace TELRELOR_CONSOLE_SCHEMA.Commands
{
    /// <summary>
    /// "protocols" with DeviceID and ConnectionType.
    /// </summary>
    public class GetProtocolsCommand : DeviceConnectionCommand
    {
    }
}
