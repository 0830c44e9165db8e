namespace TELRELOR_CONSOLE_SCHEMA.Commands
{
    /// <summary>
    /// "sendframe": Data travels as a base64 string in JSON.
    /// </summary>
    public class SendFrameCommand : DeviceCommand
    {
        public byte[] Data { get; set; }
    }
}
