namespace TELRELOR_CONSOLE_SCHEMA.Commands
{
    /// <summary>
    /// "frames" with DeviceID.
    /// </summary>
    public class GetFramesAvailableCommand : DeviceCommand
    {
    }
}
