namespace TELRELOR_CONSOLE_SCHEMA.DeviceCommunication.DataLink
{
    /// <summary>
    /// Reply to "readframe" (Data is the frame) and "frames" (Data is the count).
    /// </summary>
    public class DataLinkReadResult<T> : OperationResult
    {
        public T Data { get; set; }
    }
}
