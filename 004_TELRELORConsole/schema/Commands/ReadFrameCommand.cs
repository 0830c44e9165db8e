namespace TELRELOR_CONSOLE_SCHEMA.Commands
{
    /// <summary>
    /// "readframe": waits up to Timeout milliseconds for the next frame of DeviceID.
    /// </summary>
    public class ReadFrameCommand : DeviceCommand
    {
        public int Timeout { get; set; }
    }
}
