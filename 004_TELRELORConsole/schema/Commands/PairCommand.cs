namespace TELRELOR_CONSOLE_SCHEMA.Commands
{
    /// <summary>
    /// "pair" with DeviceID and ConnectionType.
    /// </summary>
    public class PairCommand : DeviceConnectionCommand
    {
    }
}
