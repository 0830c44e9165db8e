namespace TELRELOR_CONSOLE_SCHEMA.Commands
{
    /// <summary>
    /// "pin": answers the pending pairing request.
    /// </summary>
    public class PinCommand : Command
    {
        public string Pin { get; set; }
    }
}
