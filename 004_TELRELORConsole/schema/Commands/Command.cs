namespace TELRELOR_CONSOLE_SCHEMA.Commands
{
    /// <summary>
    /// One JSON line sent to the console: the command name and the receipt number that its reply
    /// carries.
    /// </summary>
    public class Command
    {
        public string CommandName { get; set; }
        public int ReceiptNumber { get; set; }
    }
}
