namespace TELRELOR_CONSOLE_SCHEMA.DeviceCommunication.Discovery
{
    /// <summary>
    /// Error codes of the discovery results.
    /// </summary>
    public enum ErrorCode
    {
        Error = 1,
        NoAvailableAdapter = 2,
        Unsupported = 3,
    }
}
