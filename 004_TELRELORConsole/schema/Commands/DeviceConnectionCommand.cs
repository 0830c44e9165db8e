namespace TELRELOR_CONSOLE_SCHEMA.Commands
{
    /// <summary>
    /// A device command that also names the link: 1 for classic, 2 for low energy.
    /// </summary>
    public class DeviceConnectionCommand : DeviceCommand
    {
        public int ConnectionType { get; set; }
    }
}
