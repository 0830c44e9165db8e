namespace TELRELOR_CONSOLE_SCHEMA.Commands
{
    /// <summary>
    /// "disconnect" with DeviceID.
    /// </summary>
    public class DisconnectCommand : DeviceCommand
    {
    }
}
