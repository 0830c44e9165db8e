namespace TELRELOR_CONSOLE_SCHEMA.DeviceCommunication.DataLink
{
    /// <summary>
    /// Reply to "sendframe".
    /// </summary>
    public class DataLinkSendResult : OperationResult
    {
    }
}
