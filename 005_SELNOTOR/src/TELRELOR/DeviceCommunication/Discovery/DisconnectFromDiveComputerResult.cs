using TELRELOR_CONSOLE_SCHEMA;

namespace TELRELOR.DeviceCommunication.Discovery
{
    /// <summary>
    /// Reply to "disconnect".
    /// </summary>
    public class DisconnectFromDiveComputerResult : OperationResult
    {
    }
}
