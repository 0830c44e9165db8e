namespace TELRELOR_CONSOLE_SCHEMA.Commands
{
    /// <summary>
    /// A reply to the command with the same ReceiptNumber.
    /// </summary>
    public class CommandResponseWithPayload<T>
    {
        public int ReceiptNumber { get; set; }
        public T Payload { get; set; }
    }
}
