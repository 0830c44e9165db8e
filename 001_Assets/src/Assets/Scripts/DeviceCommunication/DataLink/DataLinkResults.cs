using Assets.Scripts.DeviceCommunication.Helpers;
using TELRELOR_CONSOLE_SCHEMA;

namespace Assets.Scripts.DeviceCommunication.DataLink
{
    /// <summary>
    /// Reply to "sendframe".
    /// </summary>
    public class DataLinkSendResult : TELRELOR_CONSOLE_SCHEMA.DeviceCommunication.DataLink.DataLinkSendResult, IResponseDTO
    {
    }

    /// <summary>
    /// Reply to "readframe" (Data is the frame) and "frames" (Data is the count).
    /// </summary>
    public class DataLinkReadResult<T> : TELRELOR_CONSOLE_SCHEMA.DeviceCommunication.DataLink.DataLinkReadResult<T>, IResponseDTO
    {
    }

    /// <summary>
    /// Reply to "disconnect".
    /// </summary>
    public class DisconnectFromDiveComputerResult : OperationResult, IResponseDTO
    {
    }
}
