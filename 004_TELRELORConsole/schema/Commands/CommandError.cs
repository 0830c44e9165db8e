namespace TELRELOR_CONSOLE_SCHEMA.Commands
{
    /// <summary>
    /// Written instead of a reply when a line cannot be run: 1 for malformed JSON, 2 for an unknown
    /// command name.
    /// </summary>
    public class CommandError
    {
        public int ErrorCode { get; set; }
        public string ErrorMessage { get; set; }
    }
}
