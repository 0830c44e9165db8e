namespace TELRELOR_CONSOLE_SCHEMA.Commands
{
    /// <summary>
    /// "unpair" with DeviceID and ConnectionType.
    /// </summary>
    public class UnPairCommand : DeviceConnectionCommand
    {
    }
}
