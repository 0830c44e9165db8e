namespace TELRELOR_CONSOLE_SCHEMA.Commands
{
    /// <summary>
    /// "scan": ConnectionType holds the scan type (see ScanType).
    /// </summary>
    public class ScanCommand : Command
    {
        public int ConnectionType { get; set; }
    }
}
