namespace TELRELOR_CONSOLE_SCHEMA.DeviceCommunication.Connection
{
    /// <summary>
    /// Reply to "pair" and "unpair".
    /// </summary>
    public class PairingResult : OperationResult
    {
    }
}
